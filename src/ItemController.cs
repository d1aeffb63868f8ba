/*
 * Moves a pickup left at a shared static speed, 2 normally and 4 while CharController runs a
 * boost, and removes it past x -10.55; touching the Player spawns an Eff effect kept for two
 * seconds.
 */
using UnityEngine;


public class ItemController : MonoBehaviour
{
    public static float speed = 2;
    float maxX = -10.55f;
    public GameObject Eff;

    void Start()
    {
    }

    void Update()
    {
        transform.Translate(Vector3.left * speed * Time.deltaTime);       
        if (this.transform.position.x <= maxX)
        {
            Destroy(this.gameObject);
        }
    }

    void OnCollisionEnter2D(Collision2D coll)
    {
        if (coll.gameObject.tag == "Player")
        {
            GameObject clone = Instantiate(Eff, transform.position, Quaternion.identity);
            Destroy(clone, 2f);
        }
    }
}
