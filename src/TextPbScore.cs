using UnityEngine;
using UnityEngine.UI;

public class TextPbScore : MonoBehaviour {

	private Text text;
	
	// Use this for initialization
	void Start () {
		text=GetComponent<Text>();
	}
	
	// Update is called once per frame
	void Update () {
		// Rewritten every frame so the label follows ScoreManager.timeCheck, e.g. 120 shows "120
		// M".
		text.text = ScoreManager.timeCheck+ " M";
	}
}
