/*
 * Checks that one step moves the camera to the player's x while the camera keeps its own y and z,
 * whatever the player's y and z are.
 */
using UnityEngine;
using Xunit;

public class CameraTests : EngineTest
{
    [Fact]
    public void CameraFollowsPlayerOnXOnly()
    {
        GameObject player = Go("Player");
        GameObject camera = Go("Camera");
        camera.transform.position = new Vector3(0, 10, -20);
        camera.AddComponent<CameraMove>().player = player;

        player.transform.position = new Vector3(42, 3, 5);
        Host.Step();

        Assert.Equal(new Vector3(42, 10, -20), camera.transform.position);
    }
}
