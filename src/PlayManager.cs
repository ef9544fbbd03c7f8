using UnityEngine;

/// <summary>
/// Play state that the other scripts share: flight, the contact grace period, shop, pause and game
/// over. Sits on the scene object named "PlayManager", beside the AudioSource that Hurt plays through.
/// </summary>
public class PlayManager : MonoBehaviour
{
    // Set by the player's flight controls; FireProjectile fires only while it is on.
    public bool playerFlying;
    public bool damageGracePeriod;
    public bool inShop;
    public bool paused;
    public bool gameOver;

    public static PlayManager Instance { get; private set; }

    private void Awake()
    {
        // Last Awake wins; no duplicate check.
        Instance = this;
    }

    public void SetDamageGrace(bool state)
    {
        damageGracePeriod = state;
    }

    public void SetShopState(bool state)
    {
        inShop = state;
    }

    public void SetGameOver(bool state)
    {
        gameOver = state;
    }

    /// <summary>
    /// Pausing stops scaled time and sound; unpausing lets both run again, which is what brings
    /// time back after a game over froze it.
    /// </summary>
    public void SetPausedState(bool state)
    {
        paused = state;
        if (state)
        {
            Time.timeScale = 0f;
        }
        else
        {
            Time.timeScale = 1f;
        }
        AudioListener.pause = state;
    }
}
