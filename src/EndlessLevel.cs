using UnityEngine;

/// <summary>
/// Trigger at one end of the looping map. It moves the player to the boundary held in mapBoundary
/// and shifts the world groups with it, so they keep their place around the player.
/// </summary>
public class EndlessLevel : MonoBehaviour
{
    public GameObject player;
    public GameObject mapBoundary;
    public GameObject enemies;
    public GameObject prizes;
    public GameObject chests;
    public GameObject popUpScores;
    public GameObject planets;
    public GameObject powerUps;

    private float padding;
    private float otherObjectPadding;

    void OnTriggerEnter(Collider other)
    {
        //check if its the start or end boundary
        if (mapBoundary.name == "MapEnd")
        {
            // mapBoundary is the destination: arriving at MapEnd puts the player 1 unit before it
            // and shifts the other groups by +204.8, the same direction the player moved. The
            // start side mirrors both signs.
            padding = -1;
            otherObjectPadding = 204.8f;
        }
        else
        {
            padding = 1;
            otherObjectPadding = -204.8f;
        }
        //check for main player
        if (other.name == "Player")
        {                                    
            //move player to the other side of the map
            player.transform.position = new Vector3(mapBoundary.transform.position.x + padding, player.transform.position.y, player.transform.position.z);

            //move background objects
            planets.transform.position = new Vector3(planets.transform.position.x + otherObjectPadding, planets.transform.position.y, planets.transform.position.z);

            //move bad guys
            enemies.transform.position = new Vector3(enemies.transform.position.x + otherObjectPadding, enemies.transform.position.y, enemies.transform.position.z);

            //move prizes
            prizes.transform.position = new Vector3(prizes.transform.position.x + otherObjectPadding, prizes.transform.position.y, prizes.transform.position.z);

            //move chests
            chests.transform.position = new Vector3(chests.transform.position.x + otherObjectPadding, chests.transform.position.y, chests.transform.position.z);

            //move powerups
            powerUps.transform.position = new Vector3(powerUps.transform.position.x + otherObjectPadding, powerUps.transform.position.y, powerUps.transform.position.z);

            // Return so the player is not also handled as a projectile. A projectile is copied to
            // the destination boundary with its velocity, and the original is left to its own
            // lifetime.
            return;

        }
        //finally check for projectiles and send to new map location
        if (other.gameObject.tag == "Projectile")
        {
            //reference the velocity
            Rigidbody originalRigidbody = other.GetComponent<Rigidbody>();

            //instantiate a new copy of projectile
            GameObject newRocket = Instantiate(other.gameObject);


            //put in new position
            newRocket.transform.position = new Vector3(mapBoundary.transform.position.x + padding , other.transform.position.y, other.transform.position.z);

            //restore velocity
            newRocket.GetComponent<Rigidbody>().velocity = originalRigidbody.velocity;

        }
    }
}
