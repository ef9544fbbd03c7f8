/*
 * Button handlers that load the Play or MainMenu scene and then clear PlayManager's paused and
 * game-over flags for the next session.
 */
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using UnityEngine;

public class GameOverOptions : MonoBehaviour
{
    

    public void Retry()
    {
        SceneManager.LoadScene("Play");
        PlayManager.Instance.SetPausedState(false);
        PlayManager.Instance.SetGameOver(false);
    }

    public void Quit()
    {
        SceneManager.LoadScene("MainMenu");
        PlayManager.Instance.SetPausedState(false);
        PlayManager.Instance.SetGameOver(false);
    }
}
