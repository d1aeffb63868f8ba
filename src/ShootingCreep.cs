/*
 * Finds MainCharacter at start. 0.7 seconds later, it spawns one bullet 0.4 units left of this
 * object, using this object's rotation.
 */
using UnityEngine;

public class ShootingCreep : MonoBehaviour
{
    public GameObject bulletPrefab;
    public Transform thePlayer;


    // Start is called before the first frame update
    void Start()
    {
        thePlayer = GameObject.Find("MainCharacter").transform;
        Invoke ("Fire",0.7f);

    }

    public void Fire(){
        Instantiate(bulletPrefab, new Vector2(transform.position.x-0.4f, transform.position.y), transform.rotation);

    }
}
