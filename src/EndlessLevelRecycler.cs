/*
 * Destroys this object ten seconds after anything but the player or a projectile enters its
 * trigger.
 */
using UnityEngine;

public class EndlessLevelRecycler : MonoBehaviour
{
    public GameObject recyclerBoundary;

    void OnTriggerEnter(Collider other)
    {
        if(other.name != "Player" && other.gameObject.tag != "Projectile")
        {
            Destroy(this.gameObject, 10f);
        }
    }
}
