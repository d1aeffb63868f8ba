using UnityEngine;

public class ScrollBackground : MonoBehaviour
{
    public static float timeScroll = 0.3f;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {

        MeshRenderer meshRenderer = GetComponent<MeshRenderer>();
        Material material = meshRenderer.material;
        // The offset follows total elapsed time. At 0.3 the texture moves 0.3 units per second,
        // and because timeScroll is static, changing it affects every background.
        Vector2 offset = new Vector2(Time.time * timeScroll , 0f);
        material.mainTextureOffset = offset;

    }
}
