/*
 * Resets play state on scene load: unpauses audio, restores the time scale that Hurt sets to 0,
 * hides the cursor, hides the hurt, game-over, pause and shop panels, and shows the player and the
 * stats UI.
 */
using UnityEngine;

public class GameStart : MonoBehaviour
{
    public GameObject shop;
    public GameObject player;
    public GameObject pauseUI;
    public GameObject playerStatsUI;
    public GameObject gameOverUI;
    public GameObject newHighScoreUI;
    public GameObject standardGameOverUI;
    public GameObject hurtUI;

    private bool started;

    void Awake()
    {
        AudioListener.pause = false;
        hurtUI.SetActive(false);
        standardGameOverUI.SetActive(false);
        newHighScoreUI.SetActive(false);
        gameOverUI.SetActive(false);
        shop.SetActive(false);
        pauseUI.SetActive(false);
        Cursor.visible = false;
        Time.timeScale = 1;
        playerStatsUI.SetActive(true);
        player.SetActive(true);       
    }
}
