using UnityEngine;

public class ShootingMore : MonoBehaviour
{
    public GameObject bulletPrefab;
    public Transform thePlayer;


    // Start is called before the first frame update
    void Start()
    {
        thePlayer = GameObject.Find("MainCharacter").transform;
        // The first shot comes after 1.3 seconds, then one every 2.3 seconds after that.
        InvokeRepeating ("Fire",1.3f,2.3f);


    }

    public void Fire(){
        Instantiate(bulletPrefab, transform.position, transform.rotation);

    }
}
