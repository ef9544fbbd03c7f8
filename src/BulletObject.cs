using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Deals bulletDamage to Shootable targets it touches and is removed either on leaving view or
/// after lifeTime seconds, whichever comes first.
/// </summary>
public class BulletObject : MonoBehaviour
{
        
    // how much damage does it deal
    public int bulletDamage = 3;
    //set life time of bullet
    public float lifeTime = 0.7f;
        
    private void OnBecameInvisible()
    {
        //destroy bullet when it leaves field of view
        Destroy(this.gameObject);
        Destroy(transform.root.gameObject);      
    }

    void Start()
    {
        //destroy bullet after a certain time to save resources
        StartCoroutine(SelfDestruct());
    }

    private void OnTriggerEnter(Collider other)
    {
        // Only the three Shootable tags take damage; other objects are ignored even if they carry
        // a Shootable component.
        if(other.gameObject.tag == "Shootable" || other.gameObject.tag == "Shootable.init"|| other.gameObject.tag == "Shootable.mirror")
        {
            Shootable target = other.gameObject.GetComponent<Shootable>();
            if (target != null)
            {
                target.Damage(bulletDamage);
            }
        }
            
    }

    /// <summary>
    /// Timed fallback that removes the bullet after lifeTime seconds, 0.7 by default, even while it
    /// is still on screen.
    /// </summary>
    IEnumerator SelfDestruct()
    {       
        yield return new WaitForSeconds(lifeTime);
        Destroy(this.gameObject);               
    }
}
