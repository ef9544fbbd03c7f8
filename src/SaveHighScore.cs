/*
 * Writes the player's name against a high-score entry when the new-high-score screen is confirmed.
 * Start caches the TMP_InputField from each of ten assigned objects. saveScore is run by releasing
 * Return or called from outside; it takes the text of the first non-empty field, reads the score
 * from the player's ManageCredits, and stores the name under the first "nameNN" key whose
 * "scoreNN" equals that score. It then swaps the high-score panel for the standard game-over panel
 * and selects the retry button. Start must run before saveScore, because saveScore reads the
 * cached fields.
 */
using UnityEngine;
using UnityEngine.EventSystems; // Required when using Event data.
using TMPro;
using UnityEngine.UI;

public class SaveHighScore : MonoBehaviour {

    /// <summary>
    /// Must carry a ManageCredits component; saveScore reads the score from it on every call.
    /// </summary>
    public GameObject player;
    public GameObject newHighScoreUI, standardGameOverUI, retryButton;
    /// <summary>
    /// Ten objects, each holding a TMP_InputField. Field 01 has the highest priority when the name
    /// is chosen.
    /// </summary>
    public GameObject playerInputField01, playerInputField02, playerInputField03, playerInputField04, playerInputField05, playerInputField06, playerInputField07, playerInputField08, playerInputField09, playerInputField10;
    /// <summary>
    /// Filled once in Start. Each stays null if its object has no TMP_InputField, and saveScore
    /// then throws when it reads the text.
    /// </summary>
    private TMP_InputField inputFieldName01, inputFieldName02, inputFieldName03, inputFieldName04, inputFieldName05, inputFieldName06, inputFieldName07, inputFieldName08, inputFieldName09, inputFieldName10;

    private int score;
    /// <summary>
    /// Keeps its value between calls. If every field is empty, saveScore writes whatever name was
    /// chosen on the last call, or null on the first call.
    /// </summary>
    private string scoreName;

    /// <summary>
    /// Each GetComponent looks only on the assigned object itself, not on its children.
    /// </summary>
    public void Start () {
        // Get the input field
        inputFieldName01 = playerInputField01.gameObject.GetComponent<TMP_InputField>();
        inputFieldName02 = playerInputField02.gameObject.GetComponent<TMP_InputField>();
        inputFieldName03 = playerInputField03.gameObject.GetComponent<TMP_InputField>();
        inputFieldName04 = playerInputField04.gameObject.GetComponent<TMP_InputField>();
        inputFieldName05 = playerInputField05.gameObject.GetComponent<TMP_InputField>();
        inputFieldName06 = playerInputField06.gameObject.GetComponent<TMP_InputField>();
        inputFieldName07 = playerInputField07.gameObject.GetComponent<TMP_InputField>();
        inputFieldName08 = playerInputField08.gameObject.GetComponent<TMP_InputField>();
        inputFieldName09 = playerInputField09.gameObject.GetComponent<TMP_InputField>();
        inputFieldName10 = playerInputField10.gameObject.GetComponent<TMP_InputField>();
    }

    public void Update() {
        // If the enter key is pressed, save the score.
        if (Input.GetKeyUp(KeyCode.Return)) {
            saveScore();
        }
    }

    public void saveScore() {

        ManageCredits aScore = player.gameObject.GetComponent<ManageCredits>();

        // Get the text that was entered
        string inputText01 = inputFieldName01.text;
        string inputText02 = inputFieldName02.text;
        string inputText03 = inputFieldName03.text;
        string inputText04 = inputFieldName04.text;
        string inputText05 = inputFieldName05.text;
        string inputText06 = inputFieldName06.text;
        string inputText07 = inputFieldName07.text;
        string inputText08 = inputFieldName08.text;
        string inputText09 = inputFieldName09.text;
        string inputText10 = inputFieldName10.text;

        // If the input field is not empty, 
        if (!string.IsNullOrEmpty(inputText01)) {
            // It takes the name from the first input field.
            scoreName = inputFieldName01.text;
        } else if (!string.IsNullOrEmpty(inputText02)) {
            // Or the second input field
            scoreName = inputFieldName02.text;
        } else if (!string.IsNullOrEmpty(inputText03)) {
            // Or the third input field
            scoreName = inputFieldName03.text;
        } else if (!string.IsNullOrEmpty(inputText04)) {
            // Or the fourth input field
            scoreName = inputFieldName04.text;
        } else if (!string.IsNullOrEmpty(inputText05)) {
            // Or the fifth input field
            scoreName = inputFieldName05.text;
        } else if (!string.IsNullOrEmpty(inputText06)) {
            // Or the sixth input field
            scoreName = inputFieldName06.text;
        } else if (!string.IsNullOrEmpty(inputText07)) {
            // Or the seventh input field
            scoreName = inputFieldName07.text;
        } else if (!string.IsNullOrEmpty(inputText08)) {
            // Or the eigth input field
            scoreName = inputFieldName08.text;
        } else if (!string.IsNullOrEmpty(inputText09)) {
            // Or the ninth input field
            scoreName = inputFieldName09.text;
        } else if (!string.IsNullOrEmpty(inputText10)) {
            // Or the tenth input field
            scoreName = inputFieldName10.text;

        }
        // The score is read after the name is chosen and just before the search, so it is the
        // credit total at the moment of saving.
        score = aScore.GetCurrentCredits();

        // Walks the scoreNN keys from 01 upwards and names only the first slot whose stored score
        // equals this score. The walk stops at the first missing score key, and no score value is
        // written here. For example, with score01 = 500, score02 = 300 and a score of 300, only
        // name02 changes; with a score of 250 and no score03, nothing is written.
        if (FBPP.HasKeyForInt("score01")) {
            if (FBPP.GetInt("score01") == score) {
                FBPP.SetString("name01", scoreName);
            } else if (FBPP.HasKeyForInt("score02")) {
                if (FBPP.GetInt("score02") == score) {
                    FBPP.SetString("name02", scoreName);
                } else if (FBPP.HasKeyForInt("score03")) {
                    if (FBPP.GetInt("score03") == score) {
                        FBPP.SetString("name03", scoreName);
                    } else if (FBPP.HasKeyForInt("score04")) {
                        if (FBPP.GetInt("score04") == score) {
                            FBPP.SetString("name04", scoreName);
                        } else if (FBPP.HasKeyForInt("score05")) {
                            if (FBPP.GetInt("score05") == score) {
                                FBPP.SetString("name05", scoreName);
                            } else if (FBPP.HasKeyForInt("score06")) {
                                if (FBPP.GetInt("score06") == score) {
                                    FBPP.SetString("name06", scoreName);
                                } else if (FBPP.HasKeyForInt("score07")) {
                                    if (FBPP.GetInt("score07") == score) {
                                        FBPP.SetString("name07", scoreName);
                                    } else if (FBPP.HasKeyForInt("score08")) {
                                        if (FBPP.GetInt("score08") == score) {
                                            FBPP.SetString("name08", scoreName);
                                        } else if (FBPP.HasKeyForInt("score09")) {
                                            if (FBPP.GetInt("score09") == score) {
                                                FBPP.SetString("name09", scoreName);
                                            } else if (FBPP.HasKeyForInt("score10")) {
                                                if (FBPP.GetInt("score10") == score) {
                                                    FBPP.SetString("name10", scoreName);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        // The panels are swapped even when no slot matched. Focus moves to the retry button so
        // keyboard or gamepad navigation continues from there.
        newHighScoreUI.SetActive(false);
        standardGameOverUI.SetActive(true);
        EventSystem.current.SetSelectedGameObject(retryButton.gameObject);
    }
}
