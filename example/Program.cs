// Does Unity's part for one round of the Play scene: builds the scene's objects (blank placeholders
// where the scene has art or UI), steps frames with the ship flying, reports the contacts that
// physics would, types a name at game over, and prints what a player would see.
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

static class Program
{
    static GameObject Go(string name, GameObject parent = null, string tag = "Untagged")
    {
        GameObject go = new GameObject(name) { tag = tag };
        go.transform.SetParent(parent?.transform);
        return go;
    }

    static void Wire(object script, string field, object value) => script.GetType().GetField(field).SetValue(script, value);

    static GameObject player, enemies;
    static GameObject[] nameFields = new GameObject[10];

    static void BuildPlay()
    {
        Go("EventSystem").AddComponent<EventSystem>();
        GameObject manager = Go("PlayManager");
        manager.AddComponent<AudioSource>();
        manager.AddComponent<PlayManager>();

        player = Go("Player", tag: "Player");
        player.AddComponent<Collider>();
        player.AddComponent<PlayerStats>();
        player.AddComponent<ManageCredits>().startingCredits = 250;
        GameObject gun = Go("Gun", player);
        gun.transform.eulerAngles = new Vector3(0, 90, 0);
        gun.AddComponent<AudioSource>();
        GameObject bullet = Host.Prefab(Go("Bullet", tag: "Projectile"));
        bullet.AddComponent<BulletObject>();
        bullet.AddComponent<Rigidbody>();
        bullet.AddComponent<Collider>();
        gun.AddComponent<FireProjectile>().bullet = bullet;

        GameObject camera = Go("Camera");
        camera.transform.position = new Vector3(0, 10, -20);
        camera.AddComponent<CameraMove>().player = player;
        camera.AddComponent<AudioSource>().Play();

        // EnemySpawn caps the count of its own children, so its spawns are parented to it.
        enemies = Go("EnemySpawn");
        GameObject enemy = Host.Prefab(Go("Enemy", tag: "Shootable"));
        enemy.AddComponent<Rigidbody>();
        enemy.AddComponent<Collider>();
        enemy.AddComponent<Renderer>();
        Shootable shootable = enemy.AddComponent<Shootable>();
        shootable.objectRenderer = shootable.objectCollider = shootable.objectRigidBody = enemy;
        shootable.disappearDelay = 0.2f;
        shootable.destroyDelay = 0.3f;
        EnemySpawn spawn = enemies.AddComponent<EnemySpawn>();
        (spawn.enemyPrefab, spawn.parentObject, spawn.mainCamera, spawn.maxQuantity) = (enemy, enemies, camera, 8);

        GameObject ui = Go("UI");
        GameStart start = ui.AddComponent<GameStart>();
        Hurt hurt = ui.AddComponent<Hurt>();
        hurt.player = start.player = player;
        hurt.hurtUI = start.hurtUI = Go("HurtOverlay", ui);
        hurt.healthUI = start.playerStatsUI = Go("Health", ui);
        hurt.creditsUI = Go("Credits", ui);
        hurt.gameOverUI = start.gameOverUI = Go("GameOver", ui);
        hurt.newHighScoreUI = start.newHighScoreUI = Go("NewHighScore", hurt.gameOverUI);
        hurt.standardGameOverUI = start.standardGameOverUI = Go("StandardGameOver", hurt.gameOverUI);
        hurt.defaultStandardGameOverButton = Go("Retry", hurt.standardGameOverUI);
        start.shop = Go("ShopUI", ui);
        start.pauseUI = Go("Pause", ui);
        (hurt.hurtSFX, hurt.gameOverSFX, hurt.newHighScoreSFX) = (new AudioClip("hurt", 0.5f), new AudioClip("game over", 1f), new AudioClip("new high score", 1f));
        SaveHighScore save = hurt.newHighScoreUI.AddComponent<SaveHighScore>();
        (save.player, save.newHighScoreUI, save.standardGameOverUI, save.retryButton) = (player, hurt.newHighScoreUI, hurt.standardGameOverUI, hurt.defaultStandardGameOverButton);
        for (int i = 0; i < 10; i++)
        {
            string n = (i + 1).ToString("00");
            nameFields[i] = Go("NameField" + n, hurt.newHighScoreUI);
            nameFields[i].AddComponent<TMP_InputField>();
            nameFields[i].SetActive(false);
            Wire(hurt, "nameInputField" + n, nameFields[i]);
            Wire(save, "playerInputField" + n, nameFields[i]);
            Wire(hurt, "score" + n + "Score", Go("Score" + n, hurt.gameOverUI).AddComponent<TMP_Text>().gameObject);
            Wire(hurt, "score" + n + "Name", Go("Name" + n, hurt.gameOverUI).AddComponent<TMP_Text>().gameObject);
        }
    }

    static int shots;

    /// <summary>Steps frames, counting the shots fired.</summary>
    static void Run(float seconds)
    {
        for (int i = 0; i < seconds / 0.02f; i++)
        {
            int before = Host.Objects.Count(o => o.name == "Bullet(Clone)");
            Host.Step();
            shots += Math.Max(0, Host.Objects.Count(o => o.name == "Bullet(Clone)") - before);
        }
    }

    static GameObject LiveEnemy() => Enumerable.Range(0, enemies.transform.childCount)
        .Select(i => enemies.transform.GetChild(i).gameObject).FirstOrDefault(e => !e.GetComponent<Shootable>().ded);

    static void Main()
    {
        Host.Reset();
        Host.Scene("Play", BuildPlay);
        Host.Load("Play");
        Host.Step();
        PlayManager.Instance.playerFlying = true;
        ManageCredits credits = player.GetComponent<ManageCredits>();
        Console.WriteLine($"Round starts: health {PlayerStats.Instance.Health}, credits {credits.GetCurrentCredits()}");

        Run(3f);
        Console.WriteLine($"Flying: {shots} shots fired, {enemies.transform.childCount} enemies spawned");
        GameObject target = LiveEnemy();
        string targetName = target.name;
        GameObject bullet = Host.Objects.First(o => o.name == "Bullet(Clone)");
        Host.Meet(bullet, target);
        Run(1f);
        Console.WriteLine(target == null ? $"A bullet hits {targetName}: killed" : "The enemy survived");

        while (PlayerStats.Instance.Health > 0)
        {
            while (LiveEnemy() == null) Run(0.5f);
            Host.Meet(player, LiveEnemy());
            Console.WriteLine($"An enemy rams the ship: health {PlayerStats.Instance.Health}");
            Run(1.6f);
        }
        Console.WriteLine($"GAME OVER: {shots} shots fired in all; score {credits.GetCurrentCredits()}");

        GameObject field = nameFields.FirstOrDefault(f => f.activeSelf);
        if (field != null)
        {
            Console.WriteLine($"New high score! Typing ACE at row {Array.IndexOf(nameFields, field) + 1} and pressing Return");
            field.GetComponent<TMP_InputField>().text = "ACE";
            Host.KeyUp(KeyCode.Return);
            Host.Step();
        }
        Console.WriteLine("Top ten:");
        for (int i = 1; i <= 10 && FBPP.HasKeyForInt("score" + i.ToString("00")); i++)
            Console.WriteLine($"{i,3}. {FBPP.GetInt("score" + i.ToString("00")),6}  {FBPP.GetString("name" + i.ToString("00"), "")}");
    }
}
