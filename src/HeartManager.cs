/*
 * Holds the shared life count, reset to 3 when this component starts, and writes it to its Text
 * every frame, showing 0 for negative values.
 */
using UnityEngine;
using UnityEngine.UI;

public class HeartManager : MonoBehaviour
{
    public static int life;
    Text txtlife;
    public CharController theplayer;

    void Start()
    {
        life = 3;
        txtlife = GetComponent<Text>();
        theplayer = GetComponent<CharController>();
    }

    void Update()
    {        
        txtlife.text = life.ToString();
        if(life <= 0)
        {
            txtlife.text = "0";
        }
    }
}
