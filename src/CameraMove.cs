/*
 * Each frame after movement, moves the camera to the player's x while keeping its own y and z.
 */
using UnityEngine;

public class CameraMove : MonoBehaviour
{
    public GameObject player;

    void LateUpdate()
    {
        Vector3 targetPos = new Vector3(player.transform.position.x, transform.position.y, transform.position.z);
        transform.position = Vector3.MoveTowards(transform.position, targetPos, 100000 * Time.deltaTime);
    }
}
