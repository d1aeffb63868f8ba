/*
 * Moves a projectile right at 9 units per second and destroys it past x 8.65; touching an "enemy"
 * trigger slows it to 1, sets its Animator's change flag and removes it half a second later.
 */
using UnityEngine;

public class DanController : MonoBehaviour {

    float speedFire;
    Animator myAnimator;
    float maxX = 8.65f;
	// Use this for initialization
	void Start () {
        myAnimator = GetComponent<Animator>();
        speedFire = 9f;
	}
	
	// Update is called once per frame
	void Update () {
        transform.Translate(Vector2.right * speedFire * Time.deltaTime);
        if (transform.position.x >= maxX)
        {
            Destroy(gameObject);
        }
    }
    
    private void OnTriggerEnter2D(Collider2D coll)
    {
        if(coll.gameObject.tag == "enemy")
        {
            speedFire = 1;
            myAnimator.SetBool("change", true);
            Destroy(gameObject,0.5f);
        }
    }
}
