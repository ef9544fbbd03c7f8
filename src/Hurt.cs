/*
 * Watches PlayerStats health each frame. A drop plays a hurt sound and flashes hurtUI, and
 * reaching zero runs the game-over sequence once. That sequence hides the player and HUD and stops
 * the music. It then calls SaveScoreAnon, which inserts the current credits as an ANON entry into
 * a ten-slot high-score table kept in FBPP keys score01–score10 and name01–name10. Only after that
 * does DisplaySaveHighScore fill the table UI and look for the slot holding the current score. A
 * matching slot opens its name field; otherwise the standard game-over panel shows.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;


public class Hurt : MonoBehaviour
{
    /// <summary>
    /// health holds this frame's PlayerStats value; currentHealth holds the last value seen and is
    /// compared against it to detect hits and healing.
    /// </summary>
    private float health, currentHealth;
    /// <summary>
    /// Set once health reaches zero, so the game-over sequence runs a single time even though
    /// Update keeps seeing zero afterwards.
    /// </summary>
    private bool gameOver;
    /// <summary>
    /// Name carried down the table by SaveScoreAnon; it starts as ANON and becomes each displaced
    /// entry's name.
    /// </summary>
    private string scoreName;
    /// <summary>
    /// score is shared: SaveScoreAnon overwrites it with each displaced entry, so
    /// DisplaySaveHighScore rereads the credits before comparing. scoreInt01 to scoreInt10 hold the
    /// stored slot scores that are read for display and matching.
    /// </summary>
    private int score, scoreInt01, scoreInt02, scoreInt03, scoreInt04, scoreInt05, scoreInt06, scoreInt07, scoreInt08, scoreInt09, scoreInt10;
    /// <summary>
    /// nameInputField01 to nameInputField10 pair with slots 1 to 10; only the field for the slot
    /// that holds the new score is activated.
    /// </summary>
    public GameObject player, hurtUI, healthUI, gameOverUI, newHighScoreUI, standardGameOverUI, creditsUI, 
        nameInputField01, nameInputField02, nameInputField03, nameInputField04, nameInputField05, 
        nameInputField06, nameInputField07, nameInputField08, nameInputField09, nameInputField10, 
        score01Score, score01Name,
        score02Score, score02Name,
        score03Score, score03Name,
        score04Score, score04Name,
        score05Score, score05Name,
        score06Score, score06Name,
        score07Score, score07Name,
        score08Score, score08Name,
        score09Score, score09Name,
        score10Score, score10Name,
        defaultStandardGameOverButton;
    /// <summary>
    /// audioSource comes from the PlayManager object and is reused for the hurt, game-over and
    /// high-score clips, so each Play replaces the sound already playing on it; gameMusic comes
    /// from the Camera object.
    /// </summary>
    private AudioSource audioSource, gameMusic;
    public AudioClip hurtSFX, gameOverSFX, newHighScoreSFX;
    

    void Start()
    {
        // Both sources are found by exact object name, so renaming PlayManager or Camera in the
        // scene makes these lookups fail.
        GameObject playManagerObject = GameObject.Find("PlayManager");
        audioSource = playManagerObject.GetComponent<AudioSource>();
        GameObject camera = GameObject.Find("Camera");
        gameMusic = camera.GetComponent<AudioSource>();
    }

    //give feedback to player when hit
    void Update()
    {
        // Polled every frame; the checks below detect hits and game over by comparing it with
        // currentHealth and gameOver.
        health = PlayerStats.Instance.Health;
       

        //remove from play
        if (health == 0 && !gameOver)
        {
            // Set first, so later frames with health still at zero take the else branch.
            gameOver = true;

            PlayManager.Instance.SetGameOver(true);

            // GetComponent in the calls below still finds ManageCredits on the now inactive
            // player.
            player.SetActive(false);
            creditsUI.SetActive(false);
            healthUI.SetActive(false);
            hurtUI.SetActive(false);
            gameOverUI.SetActive(true);
            
            gameMusic.Stop();

            // GameStart hides the cursor at scene load; it is shown again so the game-over panels
            // can be used with the mouse.
            Cursor.visible = true;

            //save default scores if none exist
            SaveScoreAnon();

            //now check for name entry
            DisplaySaveHighScore();
        }       
        else
        {
            // A drop since the last frame counts as a hit; currentHealth is synced right away so
            // the same drop is not handled again next frame.
            if (currentHealth > health)
            {
                currentHealth = PlayerStats.Instance.Health;

                // Health can only be zero here after game over, so the final drop syncs
                // currentHealth without playing a hurt sound.
                if (health != 0)
                {
                    audioSource.clip = hurtSFX;
                    audioSource.Play();
                    StartCoroutine(showHurt());
                }

            }
            else if (currentHealth < health)
            {
                // Healing only resyncs, with no feedback; this also covers the first frame, when
                // currentHealth still holds its default 0.
                currentHealth = PlayerStats.Instance.Health;                
            }
        }
    }

    /// <summary>
    /// Shows hurtUI for 1.5 seconds of scaled time; each hit starts its own copy of this coroutine.
    /// </summary>
    IEnumerator showHurt()
    {
        hurtUI.SetActive(true);
        yield return new WaitForSeconds(1.5f);
        hurtUI.SetActive(false);
    }

    /// <summary>
    /// The time scale is zeroed only at the end, because WaitForSeconds counts scaled time and
    /// would never finish once time is frozen.
    /// </summary>
    IEnumerator PlayGameOverSFX(bool newHighScore)
    {
        audioSource.clip = gameOverSFX;
        audioSource.Play();
        if(newHighScore)
        {
            // Waits for the full game-over clip before switching clips, so the high-score clip
            // does not cut it off.
            yield return new WaitForSeconds(audioSource.clip.length);
            audioSource.clip = newHighScoreSFX;
            audioSource.Play();            
        }
        // Freezes gameplay; GameStart's Awake sets the scale back to 1 when a scene loads.
        Time.timeScale = 0f;
    }

    /// <summary>
    /// Must run after SaveScoreAnon: it only shows the stored table and finds the new entry by
    /// comparing scores, so the current score has to be in the table already.
    /// </summary>
    void DisplaySaveHighScore()
    {
        // check for saved high scores to display
        bool foundHighScore01 = FBPP.HasKeyForInt("score01");
        // A slot counts as present only if its score key exists; names are read only for present
        // slots.
        bool foundHighScore02 = FBPP.HasKeyForInt("score02");
        bool foundHighScore03 = FBPP.HasKeyForInt("score03");
        bool foundHighScore04 = FBPP.HasKeyForInt("score04");
        bool foundHighScore05 = FBPP.HasKeyForInt("score05");
        bool foundHighScore06 = FBPP.HasKeyForInt("score06");
        bool foundHighScore07 = FBPP.HasKeyForInt("score07");
        bool foundHighScore08 = FBPP.HasKeyForInt("score08");
        bool foundHighScore09 = FBPP.HasKeyForInt("score09");
        bool foundHighScore10 = FBPP.HasKeyForInt("score10");
        if (foundHighScore01)
        {
            TMP_Text highScore = score01Score.GetComponent<TMP_Text>();
            // The default 0 goes unused because the key exists; for a missing slot scoreInt01
            // stays 0, and the found flag keeps that value out of the match below.
            scoreInt01 = FBPP.GetInt("score01", 0);
            highScore.text = System.Convert.ToString(scoreInt01);

            // A missing name key shows as a blank label.
            score01Name.GetComponent<TMP_Text>().text = FBPP.GetString("name01", "");
        }
        if (foundHighScore02)
        {
            TMP_Text highScore = score02Score.GetComponent<TMP_Text>();
            scoreInt02 = FBPP.GetInt("score02", 0);
            highScore.text = System.Convert.ToString(scoreInt02);

            score02Name.GetComponent<TMP_Text>().text = FBPP.GetString("name02", "");
        }
        if (foundHighScore03)
        {
            TMP_Text highScore = score03Score.GetComponent<TMP_Text>();
            scoreInt03 = FBPP.GetInt("score03", 0);
            highScore.text = System.Convert.ToString(scoreInt03);

            score03Name.GetComponent<TMP_Text>().text = FBPP.GetString("name03", "");
        }
        if (foundHighScore04)
        {
            TMP_Text highScore = score04Score.GetComponent<TMP_Text>();
            scoreInt04 = FBPP.GetInt("score04", 0);
            highScore.text = System.Convert.ToString(scoreInt04);

            score04Name.GetComponent<TMP_Text>().text = FBPP.GetString("name04", "");
        }
        if (foundHighScore05)
        {
            TMP_Text highScore = score05Score.GetComponent<TMP_Text>();
            scoreInt05 = FBPP.GetInt("score05", 0);
            highScore.text = System.Convert.ToString(scoreInt05);

            score05Name.GetComponent<TMP_Text>().text = FBPP.GetString("name05", "");
        }
        if (foundHighScore06)
        {
            TMP_Text highScore = score06Score.GetComponent<TMP_Text>();
            scoreInt06 = FBPP.GetInt("score06", 0);
            highScore.text = System.Convert.ToString(scoreInt06);

            score06Name.GetComponent<TMP_Text>().text = FBPP.GetString("name06", "");
        }
        if (foundHighScore07)
        {
            TMP_Text highScore = score07Score.GetComponent<TMP_Text>();
            scoreInt07 = FBPP.GetInt("score07", 0);
            highScore.text = System.Convert.ToString(scoreInt07);

            score07Name.GetComponent<TMP_Text>().text = FBPP.GetString("name07", "");
        }

        if (foundHighScore08)
        {
            TMP_Text highScore = score08Score.GetComponent<TMP_Text>();
            scoreInt08 = FBPP.GetInt("score08", 0);
            highScore.text = System.Convert.ToString(scoreInt08);

            score08Name.GetComponent<TMP_Text>().text = FBPP.GetString("name08", "");
        }
        if (foundHighScore09)
        {
            TMP_Text highScore = score09Score.GetComponent<TMP_Text>();
            scoreInt09 = FBPP.GetInt("score09", 0);
            highScore.text = System.Convert.ToString(scoreInt09);

            score09Name.GetComponent<TMP_Text>().text = FBPP.GetString("name09", "");
        }
        if (foundHighScore10)
        {
            TMP_Text highScore = score10Score.GetComponent<TMP_Text>();
            scoreInt10 = FBPP.GetInt("score10", 0);
            highScore.text = System.Convert.ToString(scoreInt10);

            score10Name.GetComponent<TMP_Text>().text = FBPP.GetString("name10", "");
        }


        //check for high scores tables
        //is current credits high score?
        ManageCredits credits = player.gameObject.GetComponent<ManageCredits>();
        // Reread here because SaveScoreAnon leaves score holding the last displaced entry, not the
        // player's credits.
        score = credits.GetCurrentCredits();
        // Slots are checked top down and the first equal score wins. SaveScoreAnon writes a new
        // score above any equal stored score, so the first match is the new entry. Example: table
        // 50, 40 with score 40 becomes 50, 40 ANON, 40, and slot 2 matches. If the score is below
        // every slot of a full table, nothing matches and the standard panel is used.
        if( foundHighScore01 && score == scoreInt01)
        {
            newHighScoreUI.SetActive(true);
            nameInputField01.SetActive(true);
            // Focusing the field lets the player type a name at once, without clicking.
            EventSystem.current.SetSelectedGameObject(nameInputField01);
            // true makes the coroutine play the high-score clip after the game-over clip.
            StartCoroutine(PlayGameOverSFX(true));
            return;
        }
        else if (foundHighScore02 && score == scoreInt02)
        {            
            newHighScoreUI.SetActive(true);
            nameInputField02.SetActive(true);
            EventSystem.current.SetSelectedGameObject(nameInputField02);
            StartCoroutine(PlayGameOverSFX(true));
            return;
        }
        else if (foundHighScore03 && score == scoreInt03)
        {
            newHighScoreUI.SetActive(true);
            nameInputField03.SetActive(true);
            EventSystem.current.SetSelectedGameObject(nameInputField03);
            StartCoroutine(PlayGameOverSFX(true));
            return;
        }
        else if (foundHighScore04 && score == scoreInt04)
        {
            newHighScoreUI.SetActive(true);
            nameInputField04.SetActive(true);
            EventSystem.current.SetSelectedGameObject(nameInputField04);
            StartCoroutine(PlayGameOverSFX(true));
            return;
        }
        else if (foundHighScore05 && score == scoreInt05)
        {
            newHighScoreUI.SetActive(true);
            nameInputField05.SetActive(true);
            EventSystem.current.SetSelectedGameObject(nameInputField05);
            StartCoroutine(PlayGameOverSFX(true));
            return;
        }
        else if (foundHighScore06 && score == scoreInt06)
        {
            newHighScoreUI.SetActive(true);
            nameInputField06.SetActive(true);
            EventSystem.current.SetSelectedGameObject(nameInputField06);
            StartCoroutine(PlayGameOverSFX(true));
            return;
        }
        else if (foundHighScore07 && score == scoreInt07)
        {
            newHighScoreUI.SetActive(true);
            nameInputField07.SetActive(true);
            EventSystem.current.SetSelectedGameObject(nameInputField07);
            StartCoroutine(PlayGameOverSFX(true));
            return;
        }
        else if (foundHighScore08 && score == scoreInt08)
        {
            newHighScoreUI.SetActive(true);
            nameInputField08.SetActive(true);
            EventSystem.current.SetSelectedGameObject(nameInputField08);
            StartCoroutine(PlayGameOverSFX(true));
            return;
        }
        else if (foundHighScore09 && score == scoreInt09)
        {
            newHighScoreUI.SetActive(true);
            nameInputField09.SetActive(true);
            EventSystem.current.SetSelectedGameObject(nameInputField09);
            StartCoroutine(PlayGameOverSFX(true));
            return;
        }
        else if (foundHighScore10 && score == scoreInt10)
        {
            newHighScoreUI.SetActive(true);
            nameInputField10.SetActive(true);
            EventSystem.current.SetSelectedGameObject(nameInputField10);
            StartCoroutine(PlayGameOverSFX(true));
            return;
        }
        else
        {
            //this is not a high score - standard gameover panel            
            standardGameOverUI.SetActive(true);
            newHighScoreUI.SetActive(false);
            // Selecting the default button gives keyboard or gamepad navigation a starting point
            // on this panel.
            EventSystem.current.SetSelectedGameObject(defaultStandardGameOverButton);
            StartCoroutine(PlayGameOverSFX(false));
        }

    }



    /// <summary>
    /// Inserts the current credits under the name ANON by walking slots 1 to 10 with a carried
    /// entry. An empty slot takes the carried entry and ends the walk. A filled slot whose score is
    /// at most the carried score takes the carried entry and passes its old entry down. Example:
    /// table 50, 30 with credits 40 keeps slot 1, writes 40 ANON to slot 2 and carries 30, then
    /// writes 30 to slot 3. In a full table, the entry pushed past slot 10 is dropped.
    /// </summary>
    public void SaveScoreAnon()
    {
        ManageCredits credits = player.gameObject.GetComponent<ManageCredits>();
        
        scoreName = "ANON";
        score = credits.GetCurrentCredits();

        // The walk stops at the first missing slot, so entries written here fill the slots in
        // order without gaps.
        if (!FBPP.HasKeyForInt("score01"))
        {
            FBPP.SetInt("score01", score);
            FBPP.SetString("name01", scoreName);                     
            return;
        }
        else
        {
            //get the prior high score            
            int highScore = FBPP.GetInt("score01", 0);
            string highName = FBPP.GetString("name01", "");
            //if new score is higher replace it
            if (score >= highScore)
            {
                // Using >= puts a new score ahead of equal older scores, which lets
                // DisplaySaveHighScore find the new entry first.
                FBPP.SetInt("score01", score);
                FBPP.SetString("name01", scoreName);
                //now set replaced high score and name to be compared later
                score = highScore;
                // The displaced entry becomes the carried one and is compared against the next
                // slot; when nothing is replaced, the carried entry passes on unchanged.
                scoreName = highName;
            }

        }

        // Slots 2 to 10 repeat the slot 1 step with their own keys.
        if (!FBPP.HasKeyForInt("score02"))
        {
            FBPP.SetInt("score02", score);
            FBPP.SetString("name02", scoreName);
            return;
        }
        else
        {
            //get the prior high score            
            int highScore = FBPP.GetInt("score02", 0);
            string highName = FBPP.GetString("name02", "");
            //if new score is higher replace it
            if (score >= highScore)
            {
                FBPP.SetInt("score02", score);
                FBPP.SetString("name02", scoreName);
                //now set replaced high score and name to be compared later
                score = highScore;
                scoreName = highName;
            }

        }

        if (!FBPP.HasKeyForInt("score03"))
        {
            FBPP.SetInt("score03", score);
            FBPP.SetString("name03", scoreName);          
            return;
        }
        else
        {
            //get the prior high score            
            int highScore = FBPP.GetInt("score03", 0);
            string highName = FBPP.GetString("name03", "");
            //if new score is higher replace it
            if (score >= highScore)
            {
                FBPP.SetInt("score03", score);
                FBPP.SetString("name03", scoreName);
                //now set replaced high score and name to be compared later
                score = highScore;
                scoreName = highName;
            }

        }

        if (!FBPP.HasKeyForInt("score04"))
        {
            FBPP.SetInt("score04", score);
            FBPP.SetString("name04", scoreName);
            return;
        }
        else
        {
            //get the prior high score            
            int highScore = FBPP.GetInt("score04", 0);
            string highName = FBPP.GetString("name04", "");
            //if new score is higher replace it
            if (score >= highScore)
            {
                FBPP.SetInt("score04", score);
                FBPP.SetString("name04", scoreName);
                //now set replaced high score and name to be compared later
                score = highScore;
                scoreName = highName;
            }

        }

        if (!FBPP.HasKeyForInt("score05"))
        {
            FBPP.SetInt("score05", score);
            FBPP.SetString("name05", scoreName);
            return;
        }
        else
        {
            //get the prior high score            
            int highScore = FBPP.GetInt("score05", 0);
            string highName = FBPP.GetString("name05", "");
            //if new score is higher replace it
            if (score >= highScore)
            {
                FBPP.SetInt("score05", score);
                FBPP.SetString("name05", scoreName);
                //now set replaced high score and name to be compared later
                score = highScore;
                scoreName = highName;
            }

        }

        if (!FBPP.HasKeyForInt("score06"))
        {
            FBPP.SetInt("score06", score);
            FBPP.SetString("name06", scoreName);
            return;
        }
        else
        {
            //get the prior high score            
            int highScore = FBPP.GetInt("score06", 0);
            string highName = FBPP.GetString("name06", "");
            //if new score is higher replace it
            if (score >= highScore)
            {
                FBPP.SetInt("score06", score);
                FBPP.SetString("name06", scoreName);
                //now set replaced high score and name to be compared later
                score = highScore;
                scoreName = highName;
            }

        }

        if (!FBPP.HasKeyForInt("score07"))
        {
            FBPP.SetInt("score07", score);
            FBPP.SetString("name07", scoreName);
            return;
        }
        else
        {
            //get the prior high score            
            int highScore = FBPP.GetInt("score07", 0);
            string highName = FBPP.GetString("name07", "");
            //if new score is higher replace it
            if (score >= highScore)
            {
                FBPP.SetInt("score07", score);
                FBPP.SetString("name07", scoreName);
                //now set replaced high score and name to be compared later
                score = highScore;
                scoreName = highName;
            }

        }

        if (!FBPP.HasKeyForInt("score08"))
        {
            FBPP.SetInt("score08", score);
            FBPP.SetString("name08", scoreName);
            return;
        }
        else
        {
            //get the prior high score            
            int highScore = FBPP.GetInt("score08", 0);
            string highName = FBPP.GetString("name08", "");
            //if new score is higher replace it
            if (score >= highScore)
            {
                FBPP.SetInt("score08", score);
                FBPP.SetString("name08", scoreName);
                //now set replaced high score and name to be compared later
                score = highScore;
                scoreName = highName;
            }

        }

        if (!FBPP.HasKeyForInt("score09"))
        {
            FBPP.SetInt("score09", score);
            FBPP.SetString("name09", scoreName);
            return;
        }
        else
        {
            //get the prior high score            
            int highScore = FBPP.GetInt("score09", 0);
            string highName = FBPP.GetString("name09", "");
            //if new score is higher replace it
            if (score >= highScore)
            {
                FBPP.SetInt("score09", score);
                FBPP.SetString("name09", scoreName);
                //now set replaced high score and name to be compared later
                score = highScore;
                scoreName = highName;
            }

        }

        if (!FBPP.HasKeyForInt("score10"))
        {
            FBPP.SetInt("score10", score);
            FBPP.SetString("name10", scoreName);        
            return;
        }
        else
        {
            //get the prior high score            
            int highScore = FBPP.GetInt("score10", 0);
            string highName = FBPP.GetString("name10", "");
            //if new score is higher replace it
            if (score >= highScore)
            {
                // Last slot: its previous entry is overwritten and not carried further, so it
                // drops out of the table.
                FBPP.SetInt("score10", score);
                FBPP.SetString("name10", scoreName);           
            }

        }


    }

}
