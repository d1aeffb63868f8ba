// Stand-in for Spine's SkeletonAnimation renderer: nothing is drawn; it keeps the animation that each
// track was last set to, so the screen can show it.
using System.Collections.Generic;
using UnityEngine;

public class SkeletonAnimation : MonoBehaviour
{
    public Spine.AnimationState state = new Spine.AnimationState();
}

namespace Spine
{
    public class AnimationState
    {
        public readonly Dictionary<int, string> tracks = new Dictionary<int, string>();
        public void SetAnimation(int trackIndex, string animationName, bool loop) => tracks[trackIndex] = animationName;
    }
}
