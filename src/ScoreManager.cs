/*
 * Counts a score shown as "N M" in this object's Text, adding at most one point per frame at about
 * pointTime points per second. Each time score reaches a multiple of 500, it shows panelPb and
 * sets the Animator's "changefly" flag. Two seconds later it sets "back", and one second after
 * that it hides the panel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ScoreManager : MonoBehaviour
{
    Text txtScore;
    public GameObject panelPb;
    private float timer;
    public static float score;
    public static float timeCheck;
    public static float pointTime=0;
    // Start is called before the first frame update
    void Start()
    {
        pointTime = 10;
        txtScore = GetComponent<Text>();
    }

    // Update is called once per frame
    void Update()
    {
        // With pointTime 10 at 60 fps, each frame adds about 0.167, so a point lands roughly every
        // six frames.
        timer += Time.deltaTime*pointTime;
        if(timer > 1){
        score ++;
        timer --;
        }
        txtScore.text=score+" M";
        // The activeSelf check stops score from retriggering the popup while it holds at 500
        // across several frames.
        if(score % 500 == 0 && score >0 && !panelPb.activeSelf)
        {
            timeCheck = score;
            panelPb.SetActive(true);
            panelPb.GetComponent<Animator>().SetBool("changefly" , true); 
            StartCoroutine(ChangeBack(2));
        }
        
    }
    IEnumerator ChangeBack(float t)
    {
         yield return new WaitForSeconds(t);
            panelPb.GetComponent<Animator>().SetBool("back" , true);
            StartCoroutine(endText(1));
    }
    IEnumerator endText(float t)
    {
         yield return new WaitForSeconds(t);
         panelPb.SetActive(false);
    }

}
