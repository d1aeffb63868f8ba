/*
 * Shows the best score saved under the PlayerPrefs key "Score", which is 0 when nothing is saved,
 * and saves a new best on every frame that ScoreManager.score exceeds it.
 */
using UnityEngine;
using UnityEngine.UI;

public class HighScore : MonoBehaviour
{
    Text text;
    float bestScore;

    void Start()
    {
        text = GetComponent<Text>();
        bestScore = PlayerPrefs.GetFloat("Score");
    }

    void Update()
    {
        if (ScoreManager.score > bestScore)
        {
            bestScore = ScoreManager.score;
            PlayerPrefs.SetFloat("Score", bestScore);
            PlayerPrefs.Save();
        }
        text.text = bestScore + " M";
    }
}
