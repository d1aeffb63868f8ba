using UnityEngine;

public class ControllCamera : MonoBehaviour {
    float width = 1280f;
    float height = 800f;

	// Use this for initialization
	void Start () {
        // This forces a 16:10 aspect, 1280 / 800 = 1.6, whatever the screen is.
        Camera.main.aspect = width / height;
	}
}
