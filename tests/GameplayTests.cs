/*
 * Combat tests on a scene that already holds a PlayManager with an AudioSource. They cover gun
 * fire and its sound, which tags bullets can damage, bullet expiry, the timed death sequence, a
 * ship and its mirror dying together, removal of shootables out of bounds, and the grace period on
 * player contact damage. Most targets come from Target, and a test sets only the fields its checks
 * need.
 */
using UnityEngine;
using Xunit;

public class GameplayTests : EngineTest
{
    readonly PlayManager playManager;

    public GameplayTests()
    {
        GameObject manager = Go("PlayManager");
        manager.AddComponent<AudioSource>();
        playManager = manager.AddComponent<PlayManager>();
    }

    /// <summary>
    /// Builds a shootable that points its renderer and collider fields at its own object, so the
    /// asserts can read the Renderer and Collider components added here.
    /// </summary>
    static Shootable Target(string name, GameObject parent, string tag = "Shootable")
    {
        GameObject go = Go(name, parent, tag);
        go.AddComponent<Collider>();
        go.AddComponent<Renderer>();
        Shootable shootable = go.AddComponent<Shootable>();
        shootable.objectRenderer = shootable.objectCollider = go;
        return shootable;
    }

    [Fact]
    public void GunFiresOnePerFireRateAheadAlongForwardWhileFlying()
    {
        GameObject player = Go("Player", tag: "Player");
        GameObject gun = Go("Gun", player);
        // A yaw of 90 degrees turns the gun's forward to +x, so the first bullet is expected one
        // unit ahead at (6,2,0) and moving at 20 along x.
        gun.transform.position = new Vector3(5, 2, 0);
        gun.transform.eulerAngles = new Vector3(0, 90, 0);
        AudioSource shot = gun.AddComponent<AudioSource>();
        FireProjectile fire = gun.AddComponent<FireProjectile>();
        fire.bullet = Host.Prefab(Go("Bullet", tag: "Projectile"));
        fire.bullet.AddComponent<Rigidbody>();
        playManager.playerFlying = true;

        Host.Step();
        GameObject first = Named("Bullet(Clone)")[0];
        Near(new Vector3(6, 2, 0), first.transform.position);
        Near(new Vector3(20, 0, 0), first.GetComponent<Rigidbody>().velocity);
        Assert.True(shot.isPlaying);
        // After the first shot and about one more second, four bullets exist in all, the first
        // included.
        Host.Run(0.98f);
        Assert.Equal(4, Named("Bullet(Clone)").Length);

        // Turning flying off stops the shot sound within one step.
        playManager.playerFlying = false;
        Host.Step();
        Assert.False(shot.isPlaying);

        playManager.playerFlying = true;
        // An inactive player stops firing even while flying, so a further second adds no bullets
        // and the count stays 4.
        player.SetActive(false);
        Host.Run(1f);
        Assert.Equal(4, Named("Bullet(Clone)").Length);
    }

    [Fact]
    public void BulletDamagesShootableTagsOnlyAndExpires()
    {
        GameObject group = Go("Enemies");
        // Each Shootable tag loses 3 of its 10 health, leaving 7, and Untagged keeps 10. The
        // bullet is gone after contact in all four cases.
        foreach (string tag in new[] { "Shootable", "Shootable.init", "Shootable.mirror", "Untagged" })
        {
            Shootable target = Target("Target", group, tag);
            target.currentHealth = 10;
            GameObject bullet = Go("Bullet", tag: "Projectile");
            bullet.AddComponent<Collider>();
            bullet.AddComponent<BulletObject>().bulletDamage = 3;
            Host.Step();
            Host.Meet(bullet, target.gameObject);
            Host.Step();
            Assert.Equal(tag == "Untagged" ? 10 : 7, target.currentHealth);
            // The shootable removes a projectile that touches it.
            Assert.True(bullet == null);
        }

        // With lifeTime 0.7 the bullet is still alive at 0.6 s and gone by 0.8 s. The second
        // bullet instead goes one step after it becomes invisible.
        GameObject timed = Go("Bullet");
        timed.AddComponent<BulletObject>().lifeTime = 0.7f;
        GameObject seen = Go("Bullet");
        seen.AddComponent<BulletObject>();
        Host.Run(0.6f);
        Assert.False(timed == null);
        Host.BecameInvisible(seen);
        Host.Step();
        Assert.True(seen == null);
        Host.Run(0.2f);
        Assert.True(timed == null);
    }

    [Fact]
    public void DeathTimelineRunsOnceFromDeclareDeath()
    {
        Shootable enemy = Target("Enemy", Go("Enemies"));
        Rigidbody body = enemy.gameObject.AddComponent<Rigidbody>();
        body.velocity = new Vector3(-5, 0, 0);
        GameObject particles = Go("Particles", enemy.gameObject);
        GameObject vfx = Go("Vfx", enemy.gameObject);
        AudioSource audio = Go("Audio").AddComponent<AudioSource>();
        enemy.objectParticleSystem = particles;
        enemy.objectRigidBody = enemy.gameObject;
        enemy.playSound = true;
        enemy.audioSourceObject = audio.gameObject;
        enemy.audioClip = new AudioClip("boom", 1f);
        enemy.soundDelay = 0.1f;
        enemy.playVfx = true;
        enemy.vfx = vfx;
        enemy.vfxDelay = 0.2f;
        enemy.disappearDelay = 0.5f;
        enemy.shouldBlink = true;
        enemy.timeBlinking = 0.3f;
        enemy.destroyDelay = 0.4f;
        enemy.spawnPrize = true;
        enemy.prizePrefab = Host.Prefab(Go("Prize"));
        Host.Step();
        Assert.False(vfx.activeSelf);

        // Two points of damage leave the enemy alive and a third kills it, and one step later the
        // death has zeroed its velocity and removed the particle child.
        enemy.Damage(2);
        Assert.False(enemy.ded);
        enemy.Damage(1);
        Host.Step();
        Assert.Equal(new Vector3(0, 0, 0), body.velocity);
        Assert.True(particles == null);
        // At 0.3 s both delayed effects have started, the sound at 0.1 and the vfx at 0.2, while
        // the renderer is still on.
        Host.Run(0.3f);
        Assert.True(audio.isPlaying);
        Assert.True(vfx.activeSelf);
        Assert.True(enemy.GetComponent<Renderer>().enabled);

        // From disappearDelay the object flips on every 0.03 s tick until timeBlinking is over.
        string flips = "";
        // The 20 ticks of 0.03 s run from about 0.3 s to 0.9 s after death. Flipping starts near
        // disappearDelay 0.5, and timeBlinking 0.3 / 0.03 gives 10 flips, or 11 when a boundary
        // falls on a tick.
        for (int i = 0; i < 20; i++)
        {
            bool was = enemy.gameObject.activeSelf;
            Host.Step(0.03f);
            flips += was != enemy.gameObject.activeSelf ? "x" : ".";
        }
        Assert.Matches(@"^\.+x{10,11}\.+$", flips);
        // More damage after death does not restart the sequence. The checks still see the original
        // timeline finish.
        enemy.Damage(5);
        Host.Run(0.1f);
        Assert.False(enemy.GetComponent<Renderer>().enabled);
        Assert.False(enemy.GetComponent<Collider>().enabled);
        // The prize is spawned at the dead enemy's position.
        Near(enemy.transform.position, Named("Prize(Clone)")[0].transform.position);
        Host.Run(0.3f);
        Assert.True(enemy == null);
    }

    [Fact]
    public void MirrorChildAndInitParentDieTogether()
    {
        foreach (bool hitMirror in new[] { true, false })
        {
            // Each pass resets the scene so the two cases don't share objects.
            Host.Reset(dataPath);
            GameObject group = Go("Enemies", Go("EnemySpawn"));
            Shootable ship = Target("Ship", group);
            Go("Model", ship.gameObject);
            Shootable mirror = Target("Mirror", ship.gameObject, "Shootable.mirror");
            Host.Step();
            // After one step the parent of a Shootable.mirror child carries the Shootable.init
            // tag.
            Assert.Equal("Shootable.init", ship.gameObject.tag);

            (hitMirror ? mirror : ship).Damage(3);
            Host.Run(0.1f);
            Assert.True(ship.ded && mirror.ded);
            // While dying, the mirror has been moved out from under the ship to sit directly under
            // the group.
            Assert.Equal(group.transform, mirror.transform.parent);
            Host.Run(0.1f);
            Assert.True(ship == null && mirror == null);
        }
    }

    [Fact]
    public void OutOfBoundsShootablesAreRemovedUnlessDead()
    {
        GameObject group = Go("Enemies");
        // Of the two live objects near the left edge, x = -125 stays and x = -126 is removed, and
        // x = 195 is removed on the right. The dead one at x = 300 stays because its delays hold
        // it for 10 s.
        Shootable left = Target("Left", group), right = Target("Right", group), inside = Target("Inside", group), dead = Target("Dead", group);
        left.transform.position = new Vector3(-126, 0, 0);
        right.transform.position = new Vector3(195, 0, 0);
        inside.transform.position = new Vector3(-125, 0, 0);
        dead.transform.position = new Vector3(300, 0, 0);
        dead.disappearDelay = dead.destroyDelay = 10f;
        dead.Damage(3);
        Host.Run(0.1f);
        Assert.True(left == null && right == null);
        Assert.False(inside == null || dead == null);
    }

    [Fact]
    public void ContactCostsOneHealthOncePerGracePeriodEvenWhenTheEnemyDies()
    {
        GameObject player = Go("Player", tag: "Player");
        player.AddComponent<Collider>();
        PlayerStats stats = player.AddComponent<PlayerStats>();
        GameObject group = Go("Enemies");
        Shootable first = Target("First", group), second = Target("Second", group);
        Host.Step();

        // The first contact costs one point, to 4. Destroying that enemy does not end the grace
        // period, so a contact 1 s later costs nothing, while one at 1.6 s costs a point, to 3.
        Host.Meet(player, first.gameObject);
        Assert.Equal(4, stats.Health);
        Object.Destroy(first.gameObject);
        Host.Run(1f);
        Host.Meet(player, second.gameObject);
        Assert.Equal(4, stats.Health);
        Host.Run(0.6f);
        Host.Meet(player, second.gameObject);
        Assert.Equal(3, stats.Health);
    }
}
