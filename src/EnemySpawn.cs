/*
 * Spawns copies of enemyPrefab just beyond the left or right side of the camera, then reschedules
 * itself with Invoke after a random interval. Plain enemies get one push toward the far side.
 * Chests and power-ups stay where they spawn and go to blinkAndDestroy, which waits 40 or 30
 * seconds, flashes them, then destroys them. While the child count has reached maxQuantity, a pass
 * spawns nothing but still reschedules.
 */
using System.Collections;
using UnityEngine;

public class EnemySpawn : MonoBehaviour
{
    public GameObject enemyPrefab;
    public GameObject parentObject;
    public GameObject mainCamera;

    public int speed = 300;
    /// <summary>
    /// Random.Range with ints excludes the upper bound, so the defaults 1 and 3 give a gap of 1 or
    /// 2 seconds.
    /// </summary>
    public int intervalStart = 1;
    public int intervalEnd = 3;
    public int maxQuantity = 1000;
    public int startingRotation;
    public bool chest;
    public bool powerUp;
    private GameObject spawnedEnemy;
    private Vector3 rotate;
    
    int qtySpawned;
    int rand;

    void Start()
    {
        // Chests and power-ups wait one random interval before their first spawn; other spawners
        // spawn at once.
        if (chest || powerUp)
            Invoke("SpawnEnemy", Random.Range(intervalStart, intervalEnd));
        else
            SpawnEnemy();
    }

    void SpawnEnemy()
    {
        // Counts this object's children, not parentObject's, against maxQuantity.
        qtySpawned = transform.childCount;
        if (qtySpawned < maxQuantity)
        {
            // Range(1, 4) returns 1 to 3, so chests and power-ups appear on the left two times in
            // three; Range(1, 5) below returns 1 to 4, an even split.
            if( chest || powerUp ) {
                rand = Random.Range(1, 4);
            }
            else {
                //else for all other spawns spawn from both sides
                rand = Random.Range(1, 5);
            }
            
            if (rand == 1 || rand == 2)
            {
                if (chest)
                {
                    // Offsets are measured from the camera's x only; the height is a whole number,
                    // 8 to 15 here.
                    spawnedEnemy = Instantiate(enemyPrefab, new Vector3(mainCamera.transform.position.x - 28, Random.Range(8, 16), 0), Quaternion.identity);
                    // Blinking starts 40 s after this spawn, or 30 s for power-ups, and acts on this
                    // spawn alone.
                    StartCoroutine(blinkAndDestroy(spawnedEnemy, 40f));
                }
                else if (powerUp)
                {
                    spawnedEnemy = Instantiate(enemyPrefab, new Vector3(mainCamera.transform.position.x - 25, Random.Range(6, 18), 0), Quaternion.identity);
                    StartCoroutine(blinkAndDestroy(spawnedEnemy, 30f));
                }
                else
                {
                    spawnedEnemy = Instantiate(enemyPrefab, new Vector3(mainCamera.transform.position.x - 26, Random.Range(4, 17), 0), Quaternion.identity);
                }

                spawnedEnemy.transform.SetParent(parentObject.transform);
                
                // Enemies spawned on the left get an extra 180 degrees, so they face the opposite
                // way from right-side ones.
                if (chest || powerUp)
                    rotate = new Vector3(0, startingRotation, 0);
                else
                    rotate = new Vector3(0, 180 + startingRotation, 0);
                
                spawnedEnemy.transform.eulerAngles = rotate;

                // One AddForce at spawn sets the enemy moving; left spawns are pushed along this
                // spawner's right axis, right spawns against it.
                if (!chest && !powerUp)
                    spawnedEnemy.GetComponent<Rigidbody>().AddForce(transform.right * speed);
            }
            else
            {
                if (chest)
                {
                    spawnedEnemy = Instantiate(enemyPrefab, new Vector3(mainCamera.transform.position.x + 28, Random.Range(8, 12), 0), Quaternion.identity);
                    StartCoroutine(blinkAndDestroy(spawnedEnemy, 40f));
                }
                else if (powerUp)
                {
                    spawnedEnemy = Instantiate(enemyPrefab, new Vector3(mainCamera.transform.position.x + 25, Random.Range(6, 18), 0), Quaternion.identity);
                    StartCoroutine(blinkAndDestroy(spawnedEnemy, 30f));
                }
                else
                {
                    spawnedEnemy = Instantiate(enemyPrefab, new Vector3(mainCamera.transform.position.x + 26, Random.Range(4, 17), 0), Quaternion.identity);
                }                
                
                spawnedEnemy.transform.SetParent(parentObject.transform);

                rotate = new Vector3(0, startingRotation, 0);

                spawnedEnemy.transform.eulerAngles = rotate;

                if (!chest && !powerUp)
                    spawnedEnemy.GetComponent<Rigidbody>().AddForce(-transform.right * speed);
            }
        }

        // Rescheduled even when the cap blocks spawning, so spawns resume once the child count
        // falls.
        Invoke("SpawnEnemy", Random.Range(intervalStart, intervalEnd));
    }

    //BLINK 50x then kill
    IEnumerator blinkAndDestroy(GameObject spawned, float delay)
    {
        yield return new WaitForSeconds(delay);
        // Each pass toggles visibility and then waits 0.06 s; the 50th toggle destroys the object,
        // so blinking lasts 49 waits, about 2.94 s.
        for (int blinkCount = 1; ; blinkCount++)
        {
            // The object may already be gone; stop instead of toggling nothing.
            if (spawned == null)
                yield break;

            if (spawned.activeSelf)
            {
                spawned.SetActive(false);
            }
            else
            {
                spawned.SetActive(true);
            }
            if (blinkCount >= 50)
            {
                Destroy(spawned);
                yield break;
            }
            yield return new WaitForSeconds(0.06f);
        }
    }
}
