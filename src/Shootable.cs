/*
 * Drives an object that can be shot, from damage through a timed death sequence to destruction.
 * Damage lowers health and calls DeclareDeath once health reaches zero, which stamps the death
 * time and sets ded. Update then measures every delay against that stamp to play an animation, a
 * sound and a VFX, hide the renderer and collider (optionally after blinking), spawn a prize and
 * finally destroy the object. Start tags objects under an EnemySpawn root as Shootable.init, and
 * Update uses the init and mirror tags to pass death between a parent and its children. Living
 * objects are destroyed once they pass fixed x bounds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class Shootable : MonoBehaviour
{
    AudioSource audioSource;
    Animator m_Animator;


    public int currentHealth = 3;
    /// <summary>
    /// Time.time when DeclareDeath ran; all delays in Update count from it.
    /// </summary>
    float timeDied;
    public bool ded;
    float currentTime;
    bool audioPlayed;
    /// <summary>
    /// Set once the renderer and collider are turned off; gates destruction and the prize.
    /// </summary>
    bool plsKillMe;
    bool initVfx;
    public float prizeDelay = 0.5f;
    bool prizeSpawned;
    GameObject hitDisplay;

    public GameObject objectParticleSystem;


    public float disappearDelay;

    public bool playSound;
    public GameObject audioSourceObject;
    public AudioClip audioClip;
    public float soundDelay;

    public bool playAnimation;
    public string animTriggerName;
    public float animationDelay;

    public bool shouldBlink;
    public float timeBlinking;

    public bool playVfx;
    public GameObject vfx;
    public float vfxDelay;

    public GameObject objectRenderer;
    public GameObject objectCollider;
    public GameObject objectRigidBody;

    public float destroyDelay;

    public bool spawnPrize;
    public GameObject prizePrefab;


    private void Start()
    {
        // The tags set here drive the death hand-off in Update; objects already tagged
        // Shootable.mirror keep their tag.
        string parentName = transform.root.name;

        if (gameObject.tag != "Shootable.mirror" && parentName == "EnemySpawn")
        {
            gameObject.tag = "Shootable.init";
        }

        // Components are fetched only for the features switched on here, and the matching steps in
        // Update use them.
        if (playAnimation)
        {
            m_Animator = gameObject.GetComponent<Animator>();
        }
        if (playVfx)
        {
            // The VFX stays hidden until vfxDelay has passed after death.
            vfx.SetActive(false);
        }
        if (playSound)
        {
            audioSource = audioSourceObject.GetComponent<AudioSource>();
        }

    }

    private void OnTriggerEnter(Collider other)
    {
        // Projectiles are destroyed on contact; no damage is applied in this method.
        if (other.gameObject.tag == "Projectile")
        {


            Destroy(other.gameObject);
            return;

        }
        if (other.gameObject.tag == "Player" && !PlayManager.Instance.damageGracePeriod) // check in "player" script to see if player is immune to player contact
        {
            PlayerStats.Instance.TakeDamage(1);
            PlayManager.Instance.SetDamageGrace(true);
            // Runs on PlayManager, which outlives this object, so the flag is cleared even when
            // this shootable is destroyed within the grace period.
            PlayManager.Instance.StartCoroutine(grace());
        }

    }

    /// <summary>
    /// Clears the shared grace flag 1.5 seconds after contact.
    /// </summary>
    IEnumerator grace()
    {

        yield return new WaitForSeconds(1.5f);
        PlayManager.Instance.SetDamageGrace(false);

    }

    /// <summary>
    /// Flips the object's active state on each call; the InvokeRepeating in Update calls it every
    /// 0.03 seconds.
    /// </summary>
    void blink()
    {
        if (gameObject.activeSelf)
        {
            gameObject.SetActive(false);
            return;
        }
        gameObject.SetActive(true);
    }

    // Update is called once per frame
    void Update()
    {
        if (ded)
        {
            GameObject parentObject = transform.parent.gameObject; // defines the parent gameObject

            //mirror objects script transfer to parent and passing changeability to child
            if (gameObject.tag == "Shootable.mirror" && parentObject.tag == "Shootable.init")
            {

                // The parent's DeclareDeath restarts its own timers, and moving this object up to
                // the grandparent detaches it from the dying parent.
                GameObject grandParent = transform.parent.parent.gameObject;

                parentObject.gameObject.GetComponent<Shootable>().DeclareDeath(); // declares parent death giving it all the shootable script properties & passing the changeability "ded" == true
                gameObject.transform.SetParent(grandParent.transform); // Sets mirrorObject off of "Projectile_Home" parent object
            }

            //passing on changeability
            else if (gameObject.tag == "Shootable.init" && transform.childCount > 1)
            {
                // Child index 1 receives death and is moved to this object's parent; the child
                // count then drops, so with several children one leaves per frame while childCount
                // stays above 1.
                GameObject childObject = transform.GetChild(1).gameObject;

                childObject.gameObject.GetComponent<Shootable>().DeclareDeath();
                childObject.transform.SetParent(parentObject.transform);
            }


            //overall death management & check timings via timestamp

            currentTime = Time.time;

            if (playAnimation && (currentTime - timeDied >= animationDelay))
            {
                m_Animator.SetTrigger(animTriggerName);

            }


            if (playSound && !audioPlayed && (currentTime - timeDied >= soundDelay))
            {
                audioSource.PlayOneShot(audioClip);
                audioPlayed = true;

            }

            if (playVfx && !initVfx && (currentTime - timeDied >= vfxDelay))
            {
                vfx.SetActive(true);

            }

            // Example: disappearDelay 1, timeBlinking 0.5, destroyDelay 0.2. Blinking runs from 1
            // s to 1.5 s after death, then the renderer and collider go off, and the object is
            // destroyed at 1.7 s. Without blinking it hides at 1 s but is still destroyed at 1.7
            // s, because timeBlinking is part of the sum below.
            if (!plsKillMe && (currentTime - timeDied >= disappearDelay))
            {
                if (shouldBlink)
                {
                    // Started once; this window is checked every frame.
                    if (!IsInvoking("blink"))
                        InvokeRepeating("blink", 0f, .03f);   // start blinking after disappearDelay

                    if ((currentTime - timeDied >= disappearDelay + timeBlinking))
                    {
                        CancelInvoke("blink");      // stop blinking after timeBlinking
                        objectRenderer.GetComponent<Renderer>().enabled = false;
                        objectCollider.GetComponent<Collider>().enabled = false;
                        plsKillMe = true;
                    }
                }
                else
                {
                    objectRenderer.GetComponent<Renderer>().enabled = false;
                    objectCollider.GetComponent<Collider>().enabled = false;
                    plsKillMe = true;
                }


            }

            if (plsKillMe && (currentTime - timeDied >= disappearDelay + timeBlinking + destroyDelay))
            {

                Destroy(gameObject);


            }

            // The prize also needs plsKillMe, so it never appears before the object is hidden,
            // whatever prizeDelay is; prizeSpawned limits it to one.
            if (spawnPrize && plsKillMe && !prizeSpawned && (currentTime - timeDied >= prizeDelay))
            {
                prizeSpawned = true;
                Instantiate(prizePrefab, new Vector3(transform.position.x, transform.position.y), Quaternion.identity);
                return;
            }
        }

        else // player didn't destroy plane
        {
            //out of bounds objects
            if ((transform.position.x <= -126 || transform.position.x >= 195))
            {
                Destroy(gameObject);
            }

        }

    }
    public void DeclareDeath()
    {
        // Zeroes velocity when a rigidbody object is assigned; otherwise movement is left as it
        // is.
        if (objectRigidBody != null)
        {
            objectRigidBody.GetComponent<Rigidbody>().velocity = new Vector3(0.0f, 0.0f, 0.0f);
        }



        // Calling this again restarts every timer from the new time.
        timeDied = Time.time;
        ded = true;

        Destroy(objectParticleSystem);


    }

    public void Damage(int damageAmount)
    {
        currentHealth -= damageAmount;

        // Health keeps dropping after death, but ded stops a second DeclareDeath. Example: health
        // 3, Damage(2) leaves 1, and another Damage(2) gives -1 and declares death.
        if (!ded && currentHealth <= 0)
        {
            DeclareDeath();
        }
    }
}
