/*
 * Moves an enemy left at a shared static speed and removes it past x -10.55; a trigger from a
 * "dan"-tagged object destroys it.
 */
using UnityEngine;


public class EnemyController : MonoBehaviour
{
    public static float speed = 3.8f;
    float maxX = -10.55f;
    public GameObject Enemy1Die;
    private Vector3 v3;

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
    private void OnTriggerEnter2D(Collider2D coll)
    {
        if(coll.gameObject.tag == "dan")
        {
            Destroy(this.gameObject);
            // Destroy is deferred to the end of the frame, so transform.position still holds here
            // for the one-second Enemy1Die effect.
            GameObject clone = Instantiate(Enemy1Die, transform.position, Quaternion.identity);
            Destroy(clone, 1f);
        }
    }
}
