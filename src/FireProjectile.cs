/*
 * While PlayManager reports the player flying, fires one bullet every fireRate seconds from one
 * unit ahead of this object, turned by startingRotation about z and pushed along forward by
 * bulletSpeed, playing the shot sound each time; when the player is not flying, it stops the
 * sound.
 */
using UnityEngine;

public class FireProjectile : MonoBehaviour
{

    public int gunDamage = 1;
    public float fireRate = 0.25f;
    public float hitForce = 100f;
    public float bulletSpeed = 1000f;
    public int startingRotation;

    public Transform gunEnd;
    public GameObject bullet;


    private float nextFire;
    private AudioSource audioSource;
   
    void Start()
    {
        audioSource = GetComponent<AudioSource>();
    }

    void Update()
    {
        bool isFlying = PlayManager.Instance.playerFlying;

        if (isFlying && Time.time > nextFire)
        {
            // Stores the earliest time of the next shot; with fireRate 0.25 that allows at most
            // four shots a second.
            nextFire = Time.time + fireRate;

            audioSource.Play();

            Vector3 origin = transform.position;

            Vector3 headingForward = transform.forward;
            // depending on which prefab bullet oriented to, may need to change forward distance up or back
            float forwardDistance = 1f;
            Vector3 bulletPos = origin + (headingForward * forwardDistance);
            GameObject bulletBuild = Instantiate(bullet, bulletPos, Quaternion.identity);
            Vector3 rotateBullet = new Vector3(0, 0, startingRotation);
            bulletBuild.transform.eulerAngles = rotateBullet;
            bulletBuild.GetComponent<Rigidbody>().AddForce(headingForward * bulletSpeed);
        }
        else if(!isFlying)
        {
            audioSource.Stop();
        }
    }
}
