/*
 * Round and game-over tests on a Play scene built by BuildPlay, with the high-score table kept in
 * FBPP under two-digit score and name keys. SaveTable seeds the table and SavedTable reads it back
 * as one string, so a whole table is checked in one compare. When a test registers BuildPlay as
 * the Play scene, a load or retry runs it again, and the fields below then point at the new
 * objects.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class RoundTests : EngineTest
{
    /// <summary>
    /// A full table of ten rows, from 100 down to 10.
    /// </summary>
    const string Full = "100 A,90 B,80 C,70 D,60 E,50 F,40 G,30 H,20 I,10 J";
    /// <summary>
    /// Not readonly, because each run of BuildPlay replaces these objects.
    /// </summary>
    GameObject player, ui, shopUI, pauseUI, hurtUI, healthUI, creditsUI, gameOverUI, newHighScoreUI, standardUI, retry;
    readonly GameObject[] fields = new GameObject[10], scores = new GameObject[10], names = new GameObject[10];
    PlayerStats stats;
    AudioSource sfx, music;
    Hurt hurt;
    GameOverOptions options;

    /// <summary>
    /// Sets a public instance field by name with reflection. A misspelt name makes GetField return
    /// null, and the call then throws.
    /// </summary>
    static void Wire(object script, string field, object value) => script.GetType().GetField(field).SetValue(script, value);

    /// <summary>The Play scene's round and game-over parts, with the starting credits as the score.</summary>
    void BuildPlay(int credits)
    {
        // The EventSystem gives EventSystem.current, which the tests read for the selected field
        // or button.
        Go("EventSystem").AddComponent<EventSystem>();
        GameObject manager = Go("PlayManager");
        sfx = manager.AddComponent<AudioSource>();
        manager.AddComponent<PlayManager>();
        music = Go("Camera").AddComponent<AudioSource>();
        // Music is playing from the start, so the game-over check can see it stop.
        music.Play();
        player = Go("Player", tag: "Player");
        stats = player.AddComponent<PlayerStats>();
        // The starting credits are the run's score.
        player.AddComponent<ManageCredits>().startingCredits = credits;
        ui = Go("UI");
        hurt = ui.AddComponent<Hurt>();
        GameStart start = ui.AddComponent<GameStart>();
        options = ui.AddComponent<GameOverOptions>();
        hurt.player = start.player = player;
        hurt.hurtUI = start.hurtUI = hurtUI = Go("HurtOverlay", ui);
        hurt.healthUI = start.playerStatsUI = healthUI = Go("Health", ui);
        hurt.creditsUI = creditsUI = Go("Credits", ui);
        hurt.gameOverUI = start.gameOverUI = gameOverUI = Go("GameOver", ui);
        hurt.newHighScoreUI = start.newHighScoreUI = newHighScoreUI = Go("NewHighScore", gameOverUI);
        hurt.standardGameOverUI = start.standardGameOverUI = standardUI = Go("StandardGameOver", gameOverUI);
        hurt.defaultStandardGameOverButton = retry = Go("Retry", standardUI);
        start.shop = shopUI = Go("ShopUI", ui);
        start.pauseUI = pauseUI = Go("Pause", ui);
        hurt.hurtSFX = new AudioClip("hurt", 0.5f);
        hurt.gameOverSFX = new AudioClip("game over", 1f);
        hurt.newHighScoreSFX = new AudioClip("new high score", 1f);
        SaveHighScore save = newHighScoreUI.AddComponent<SaveHighScore>();
        save.player = player;
        save.newHighScoreUI = newHighScoreUI;
        save.standardGameOverUI = standardUI;
        save.retryButton = retry;
        // Ten slots with suffixes 01 to 10. Each name field starts inactive and is wired to both
        // Hurt and SaveHighScore, and each score and name text is wired to Hurt.
        for (int i = 0; i < 10; i++)
        {
            string n = (i + 1).ToString("00");
            fields[i] = Go("Name" + n, newHighScoreUI);
            fields[i].AddComponent<TMP_InputField>();
            fields[i].SetActive(false);
            Wire(hurt, "nameInputField" + n, fields[i]);
            Wire(save, "playerInputField" + n, fields[i]);
            scores[i] = Go("Score" + n, gameOverUI);
            names[i] = Go("ScoreName" + n, gameOverUI);
            Wire(hurt, "score" + n + "Score", scores[i]);
            Wire(hurt, "score" + n + "Name", names[i]);
            scores[i].AddComponent<TMP_Text>();
            names[i].AddComponent<TMP_Text>();
        }
    }

    static void SaveTable(string table)
    {
        // Each row is "score name". An empty table gives no rows, so no keys are written.
        string[] rows = table.Split(',', System.StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < rows.Length; i++)
        {
            FBPP.SetInt("score" + (i + 1).ToString("00"), int.Parse(rows[i].Split(' ')[0]));
            FBPP.SetString("name" + (i + 1).ToString("00"), rows[i].Split(' ')[1]);
        }
    }

    static string SavedTable()
    {
        string table = "";
        // Reads slots in order and stops at the first missing score key or after slot 10, joining
        // rows in the format SaveTable takes.
        for (int i = 1; i <= 10 && FBPP.HasKeyForInt("score" + i.ToString("00")); i++)
            table += (i > 1 ? "," : "") + FBPP.GetInt("score" + i.ToString("00")) + " " + FBPP.GetString("name" + i.ToString("00"), "");
        return table;
    }

    [Fact]
    public void PlaySceneLoadResetsPanelsCursorTimeAndAudio()
    {
        Host.Scene("Play", () => BuildPlay(0));
        Host.Load("Play");
        // The state is spoiled after the load but before the first step, so the asserts show the
        // scene's start-up undoing it.
        Cursor.visible = AudioListener.pause = true;
        Time.timeScale = 0;
        healthUI.SetActive(false);
        player.SetActive(false);
        Host.Step();

        foreach (GameObject panel in new[] { hurtUI, gameOverUI, newHighScoreUI, standardUI, shopUI, pauseUI })
            Assert.False(panel.activeSelf);
        Assert.True(healthUI.activeSelf && player.activeSelf);
        Assert.False(Cursor.visible || AudioListener.pause);
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void HealthDropPlaysHurtAndShowsOverlayForOneAndAHalfSeconds()
    {
        BuildPlay(0);
        Host.Step();
        // One point of damage plays the hurt clip and shows the overlay for 1.5 s, still on at 1.4
        // s and off by 1.6 s.
        stats.TakeDamage(1);
        Host.Step();
        Assert.Equal(hurt.hurtSFX, sfx.clip);
        Assert.True(sfx.isPlaying && hurtUI.activeSelf);
        Host.Run(1.4f);
        Assert.True(hurtUI.activeSelf);
        Host.Run(0.2f);
        Assert.False(hurtUI.activeSelf);

        sfx.Stop();
        // A rise in health plays no sound and shows no overlay.
        stats.Heal(1);
        Host.Step();
        Assert.False(sfx.isPlaying || hurtUI.activeSelf);
    }

    [Theory]
    [InlineData("ZED", "IGNORED", "ZED")]
    [InlineData("", "", "ANON")]
    public void GameOverSavesTheScoreShowsTheTableAndOpensItsNameField(string typed, string below, string name)
    {
        SaveTable("50 A,30 B,20 C");
        BuildPlay(30);
        Host.Step();
        stats.TakeDamage(5);
        Host.Step();

        Assert.True(PlayManager.Instance.gameOver && Cursor.visible && gameOverUI.activeSelf && newHighScoreUI.activeSelf);
        Assert.False(player.activeSelf || creditsUI.activeSelf || healthUI.activeSelf || music.isPlaying || standardUI.activeSelf);
        // The score of 30 ties the existing 30 and goes in above it as the second row, named ANON
        // until a name is entered.
        Assert.Equal("50 A,30 ANON,30 B,20 C", SavedTable());
        Assert.Equal("30", scores[1].GetComponent<TMP_Text>().text);
        Assert.Equal("ANON", names[1].GetComponent<TMP_Text>().text);
        Assert.Equal("20", scores[3].GetComponent<TMP_Text>().text);
        // Only the name field for that second slot opens, and it is selected.
        Assert.True(fields[1].activeSelf);
        Assert.False(fields[0].activeSelf || fields[2].activeSelf);
        Assert.Equal(fields[1], EventSystem.current.currentSelectedGameObject);
        Assert.Equal(hurt.gameOverSFX, sfx.clip);
        // The game-over clip plays first and the high-score clip about a second later, with time
        // frozen.
        Host.Run(1.1f);
        Assert.Equal(hurt.newHighScoreSFX, sfx.clip);
        Assert.Equal(0, Time.timeScale);

        // Name entry: the first non-empty field names the slot that holds this run's score; with
        // every field empty the row keeps ANON.
        fields[1].GetComponent<TMP_InputField>().text = typed;
        fields[2].GetComponent<TMP_InputField>().text = below;
        // Releasing Return submits the name, hides the entry panel and selects Retry on the
        // standard panel.
        Host.KeyUp(KeyCode.Return);
        Host.Step();
        Assert.False(newHighScoreUI.activeSelf);
        Assert.True(standardUI.activeSelf);
        Assert.Equal(retry, EventSystem.current.currentSelectedGameObject);

        // The table outlives a restart.
        Host.Reset(dataPath);
        Assert.Equal("50 A,30 " + name + ",30 B,20 C", SavedTable());
    }

    [Fact]
    public void ScoreBelowAFullTableShowsTheStandardPanelAndFreezesTime()
    {
        // A score of 5 is below the lowest row of a full table, so the table is left unchanged and
        // the standard panel shows instead of name entry.
        SaveTable(Full);
        BuildPlay(5);
        Host.Step();
        stats.TakeDamage(5);
        Host.Step();

        Assert.Equal(Full, SavedTable());
        Assert.True(standardUI.activeSelf);
        Assert.False(newHighScoreUI.activeSelf);
        Assert.Equal(retry, EventSystem.current.currentSelectedGameObject);
        Assert.Equal(hurt.gameOverSFX, sfx.clip);
        Assert.Equal(0, Time.timeScale);
    }

    /// <summary>
    /// Traced cases: an empty table takes the score as its only row. A tie goes above the equal
    /// score. In a full table, 55 pushes 10 J off the end and 10 replaces 10 J, while 5 stays out.
    /// </summary>
    [Theory]
    [InlineData("", 7, "7 ANON")]
    [InlineData("50 A", 60, "60 ANON,50 A")]
    [InlineData("50 A,30 B,20 C", 25, "50 A,30 B,25 ANON,20 C")]
    [InlineData("50 A,30 B,20 C", 30, "50 A,30 ANON,30 B,20 C")]
    [InlineData(Full, 55, "100 A,90 B,80 C,70 D,60 E,55 ANON,50 F,40 G,30 H,20 I")]
    [InlineData(Full, 10, "100 A,90 B,80 C,70 D,60 E,50 F,40 G,30 H,20 I,10 ANON")]
    [InlineData(Full, 5, Full)]
    public void SaveScoreAnonKeepsTheTopTenInOrder(string table, int score, string expected)
    {
        SaveTable(table);
        GameObject player = Go("Player");
        player.AddComponent<ManageCredits>().startingCredits = score;
        // The Hurt object is inactive, and its save is called directly with no game-over, so only
        // the player's credits feed the score.
        GameObject watcher = Go("Hurt");
        watcher.SetActive(false);
        Hurt hurt = watcher.AddComponent<Hurt>();
        hurt.player = player;
        Host.Step();

        hurt.SaveScoreAnon();
        Assert.Equal(expected, SavedTable());
    }

    [Fact]
    public void RetryRebuildsThePlaySceneAndQuitLoadsTheMainMenuWithTimeRunning()
    {
        Host.Scene("Play", () => BuildPlay(0));
        Host.Scene("MainMenu", () => Go("Menu"));
        Host.Load("Play");
        Host.Step();
        stats.TakeDamage(5);
        // Two seconds after the fatal damage, the game-over state has settled.
        Host.Run(2f);
        PlayManager oldManager = PlayManager.Instance;
        GameObject oldPlayer = player;

        // Retry clears the old manager's paused and gameOver flags at once. The rebuild follows on
        // the next step, which destroys the old player and creates a new PlayManager.
        options.Retry();
        Assert.False(oldManager.paused || oldManager.gameOver);
        Host.Step();
        Assert.True(oldPlayer == null);
        Assert.NotSame(oldManager, PlayManager.Instance);
        Assert.True(player.activeSelf && healthUI.activeSelf);
        Assert.False(gameOverUI.activeSelf);

        stats.TakeDamage(5);
        Host.Run(2f);
        Assert.Equal(0, Time.timeScale);
        // Quit clears the same flags on the current manager, and one step later the main menu is
        // active with time running again.
        options.Quit();
        Assert.False(PlayManager.Instance.paused || PlayManager.Instance.gameOver);
        Host.Step();
        Assert.Equal("MainMenu", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.Equal(1, Time.timeScale);
    }
}
