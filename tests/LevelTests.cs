/*
 * Level tests on a camera at x = 100 and a spawner that parents the enemy prefab's clones under
 * itself. They cover spawn timing, sides and push, the child cap, chest and power-up timers, the
 * wrap at the map boundaries, and the recycler's countdown.
 */
using UnityEngine;
using Xunit;

public class LevelTests : EngineTest
{
    readonly GameObject camera, spawner;
    readonly EnemySpawn spawn;

    public LevelTests()
    {
        camera = Go("Camera");
        spawner = Go("EnemySpawn");
        camera.transform.position = new Vector3(100, 10, -20);
        spawn = spawner.AddComponent<EnemySpawn>();
        spawn.enemyPrefab = Host.Prefab(Go("Enemy"));
        spawn.enemyPrefab.AddComponent<Rigidbody>();
        spawn.parentObject = spawner;
        spawn.mainCamera = camera;
    }

    [Fact]
    public void EnemiesSpawnOnBothSidesWithAPushAndRescheduleAfterOneToTwoSeconds()
    {
        int left = 0, right = 0;
        float last = 0;
        // A spawn is detected as a new child after a step. Past the first spawn, the gap to the
        // previous one must fall between 1 and 2 s, with a little slack for the step size.
        while (Time.time < 20f)
        {
            int before = spawner.transform.childCount;
            Host.Step();
            if (spawner.transform.childCount == before) continue;
            if (before > 0) Assert.InRange(Time.time - last, 0.99f, 2.05f);
            last = Time.time;
            Transform enemy = spawner.transform.GetChild(before);
            float push = enemy.GetComponent<Rigidbody>().velocity.x;
            // Pushed along the spawner's right from the left side, against it from the right.
            Assert.Equal(push > 0 ? 74 : 126, enemy.position.x, 0);
            Assert.Equal(6f, System.Math.Abs(push), 3);
            Assert.InRange(enemy.position.y, 4, 16);
            if (push > 0) left++; else right++;
        }
        Assert.True(left > 0 && right > 0);
    }

    [Fact]
    public void SpawningStopsAtMaxQuantityChildren()
    {
        spawn.maxQuantity = 3;
        // Twenty seconds is long enough to fill the cap of 3.
        Host.Run(20f);
        Assert.Equal(3, spawner.transform.childCount);
        // Removing one child and waiting 2.1 s, past the longest gap, puts the count back at the
        // cap and not above it.
        Object.Destroy(spawner.transform.GetChild(0).gameObject);
        Host.Run(2.1f);
        Assert.Equal(3, spawner.transform.childCount);
    }

    [Theory]
    [InlineData(true, 28, 40)]
    [InlineData(false, 25, 30)]
    public void ChestsAndPowerUpsWaitStayStillAndEachBlinksOutOnItsOwnTimer(bool chest, int offset, int blinkAfter)
    {
        spawn.chest = chest;
        spawn.powerUp = !chest;
        spawn.maxQuantity = 2;
        // Nothing appears on the first step, unlike a spawn with no delay.
        Host.Step();
        Assert.Equal(0, spawner.transform.childCount);
        GameObject[] items = new GameObject[2];
        float[] born = new float[2];
        // Steps until both items have appeared, noting each one's spawn time as its child index
        // grows.
        for (int n = 0; n < 2; Host.Step())
            if (spawner.transform.childCount > n) { items[n] = spawner.transform.GetChild(n).gameObject; born[n++] = Time.time; }
        Assert.InRange(born[0], 0.99f, 2.05f);
        foreach (GameObject item in items)
        {
            // Chests sit 28 and power-ups 25 from the camera's x on either side, with no push.
            Assert.Equal(offset, System.Math.Abs(item.transform.position.x - 100), 3);
            Assert.Equal(new Vector3(0, 0, 0), item.GetComponent<Rigidbody>().velocity);
        }

        // Each item starts blinking blinkAfter seconds after its own spawn and goes about 3 s later.
        int[] toggles = new int[2];
        bool[] shown = { true, true };
        float[] gone = new float[2];
        // Counts visibility toggles per item until both are destroyed. The first toggle must land
        // blinkAfter seconds after that item's own spawn, within 0.05 s.
        while (gone[0] == 0 || gone[1] == 0)
        {
            Host.Step();
            for (int i = 0; i < 2; i++)
            {
                if (gone[i] > 0) continue;
                if (items[i] == null) { gone[i] = Time.time; continue; }
                if (items[i].activeSelf == shown[i]) continue;
                if (toggles[i]++ == 0) Assert.Equal(born[i] + blinkAfter, Time.time, 0.05f);
                shown[i] = !shown[i];
            }
        }
        for (int i = 0; i < 2; i++)
        {
            // The 50th toggle comes in the frame that destroys it.
            Assert.Equal(49, toggles[i]);
            // Each item is gone between 2.9 and 3.1 s after its blinking starts.
            Assert.InRange(gone[i] - born[i], blinkAfter + 2.9f, blinkAfter + 3.1f);
        }
    }

    [Theory]
    [InlineData("MapEnd", -1, 204.8f)]
    [InlineData("MapStart", 1, -204.8f)]
    public void PlayerMovesToTheBoundaryAndGroupsShiftWithIt(string boundaryName, float padding, float shift)
    {
        GameObject player = Go("Player", tag: "Player");
        player.AddComponent<Collider>();
        player.transform.position = new Vector3(50, 5, 0);
        GameObject boundary = Go(boundaryName);
        boundary.transform.position = new Vector3(-10, 0, 0);
        GameObject trigger = Go("Trigger");
        trigger.AddComponent<Collider>();
        EndlessLevel level = trigger.AddComponent<EndlessLevel>();
        level.player = player;
        level.mapBoundary = boundary;
        // The five group objects all start at the origin, so after the wrap each should sit
        // exactly at the shift.
        GameObject[] groups = { level.enemies = Go("Enemies"), level.prizes = Go("Prizes"), level.chests = Go("Chests"), level.planets = Go("Planets"), level.powerUps = Go("PowerUps") };
        GameObject child = Go("Planet", level.planets);
        child.transform.position = new Vector3(7, 1, 0);
        Host.Step();

        Host.Meet(player, trigger);
        // MapEnd puts the player at -10 - 1 = -11 and moves the groups by +204.8, and MapStart
        // puts it at -9 and moves them by -204.8. The player's y of 5 is kept.
        Near(new Vector3(-10 + padding, 5, 0), player.transform.position);
        foreach (GameObject group in groups) Near(new Vector3(shift, 0, 0), group.transform.position);
        // The planet child moves with its group, from x = 7 to 7 + shift.
        Near(new Vector3(7 + shift, 1, 0), child.transform.position);

        GameObject bullet = Go("Bullet", tag: "Projectile");
        bullet.AddComponent<Collider>();
        bullet.AddComponent<Rigidbody>().velocity = new Vector3(20, 0, 0);
        bullet.transform.position = new Vector3(60, 3, 0);
        // A projectile that touches the trigger leaves a clone at the boundary plus padding, with
        // the same y and velocity. The original stays at (60,3,0).
        Host.Meet(bullet, trigger);
        GameObject copy = Named("Bullet(Clone)")[0];
        Near(new Vector3(-10 + padding, 3, 0), copy.transform.position);
        Near(new Vector3(20, 0, 0), copy.GetComponent<Rigidbody>().velocity);
        Near(new Vector3(60, 3, 0), bullet.transform.position);
    }

    [Fact]
    public void RecyclerGoesTenSecondsAfterAnythingButPlayerOrProjectile()
    {
        GameObject recycler = Go("Recycler");
        recycler.AddComponent<Collider>();
        recycler.AddComponent<EndlessLevelRecycler>();
        // This player has only the name Player and the Untagged tag, yet contact with it, like
        // contact with the projectile, starts no countdown.
        GameObject player = Go("Player"), bullet = Go("Bullet", tag: "Projectile"), planet = Go("Planet");
        foreach (GameObject other in new[] { player, bullet, planet }) other.AddComponent<Collider>();
        Host.Step();

        Host.Meet(recycler, player);
        Host.Meet(recycler, bullet);
        // After 11 s with no countdown running, the recycler still exists.
        Host.Run(11f);
        Assert.False(recycler == null);
        Host.Meet(recycler, planet);
        // Contact with the planet starts a 10 s countdown, so the recycler is alive at 9.9 s and
        // gone by 10.1 s.
        Host.Run(9.9f);
        Assert.False(recycler == null);
        Host.Run(0.2f);
        Assert.True(recycler == null);
    }
}
