/*
 * Switches between the main menu and the settings screen, and commits pending video changes.
 * ShowSettings and HideSettings toggle the panels and move focus. Pressing Cancel in the MainMenu
 * scene runs checkUnsavedChanges, which reads the videoUnsavedChanges flag that SettingsVideo
 * keeps in PlayerPrefs; it then either opens the unsaved-changes dialog or closes the screen.
 * applyUnsavedChanges pushes each pending "...UnsavedPreference" key into the live screen, quality
 * and frame settings and into its saved key.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Settings : MonoBehaviour {

    public GameObject settingsScreen, mainMenu;
    public GameObject settingsVideo;
    public Button mainMenuSettingsButton, videoFirstSelected;
    public GameObject unsavedChangesDialog; 
    public Button defaultUnsavedChangesDialogButton;

    /// <summary>
    /// Filled from Screen.resolutions only when a pending resolution is applied.
    /// </summary>
    private Resolution[] resolutions;

    // Use this for initialization
    void Start () {
        // The menu starts with the settings screen hidden, whatever state the scene was saved in.
        mainMenu.SetActive(true);
        settingsScreen.SetActive(false);
    }

    public void ShowSettings() {
        mainMenu.SetActive(false);
        settingsScreen.SetActive(true);
        settingsVideo.SetActive(true);

        // Selecting a button here gives keyboard and gamepad navigation a starting point inside
        // the video panel.
        videoFirstSelected.Select();
    }

    public void HideSettings() {
        // The dialog is closed as well, in case checkUnsavedChanges opened it.
        unsavedChangesDialog.SetActive(false);
        settingsScreen.SetActive(false);
        mainMenu.SetActive(true);
        mainMenuSettingsButton.Select();
    }

    void Update() {
        // Cancel is handled only in the scene named MainMenu, and only while the settings screen
        // is active.
        if (SceneManager.GetActiveScene().name == "MainMenu") {
            if (Input.GetButtonDown("Cancel")) {
                if (settingsScreen.activeSelf) {
                    checkUnsavedChanges();
                }
            }
        }
    }

    public void checkUnsavedChanges() {
        // A missing flag reads as 0 and closes the screen directly. The video panel is hidden
        // while the dialog shows.
        if (PlayerPrefs.GetInt("videoUnsavedChanges") == 1) {
            settingsVideo.SetActive(false);
            unsavedChangesDialog.SetActive(true);
            defaultUnsavedChangesDialogButton.Select();
        } else {
            HideSettings();
        }
    }

    /// <summary>
    /// Each pending "...UnsavedPreference" key is copied into its saved key and then deleted, so
    /// running this twice does nothing more the second time.
    /// </summary>
    public void applyUnsavedChanges() {
        if (PlayerPrefs.HasKey("WindowModeUnsavedPreference")) {
            int WindowModeUnsavedPreference = PlayerPrefs.GetInt("WindowModeUnsavedPreference");
            // 0 is exclusive fullscreen, 1 is a borderless full-screen window and 2 is windowed;
            // any other value falls back to exclusive fullscreen.
            if (WindowModeUnsavedPreference == 0) {
                Screen.fullScreenMode = FullScreenMode.ExclusiveFullScreen;
            } else if (WindowModeUnsavedPreference == 1) {
                Screen.fullScreenMode = FullScreenMode.FullScreenWindow;
            } else if (WindowModeUnsavedPreference == 2) {
                Screen.fullScreenMode = FullScreenMode.Windowed;
            } else {
                Screen.fullScreenMode = FullScreenMode.ExclusiveFullScreen;
            }
            PlayerPrefs.SetInt("WindowModePreference", WindowModeUnsavedPreference);
            PlayerPrefs.DeleteKey("WindowModeUnsavedPreference");
        }
        // This runs after the window-mode block, so SetResolution passes the mode that was just
        // set. The stored index must lie within Screen.resolutions for the current display.
        if (PlayerPrefs.HasKey("ResolutionUnsavedPreference")) {
            int ResolutionUnsavedPreference = PlayerPrefs.GetInt("ResolutionUnsavedPreference");
            resolutions = Screen.resolutions;
            Resolution resolution = resolutions[ResolutionUnsavedPreference];
            Screen.SetResolution(resolution.width, resolution.height, Screen.fullScreenMode, resolution.refreshRate);
            PlayerPrefs.SetInt("ResolutionPreference", ResolutionUnsavedPreference);
            PlayerPrefs.DeleteKey("ResolutionUnsavedPreference");
        }
        if (PlayerPrefs.HasKey("QualityUnsavedPreference")) {
            int QualityUnsavedPreference = PlayerPrefs.GetInt("QualityUnsavedPreference");
            QualitySettings.SetQualityLevel(QualityUnsavedPreference, true);
            PlayerPrefs.SetInt("QualityPreference", QualityUnsavedPreference);
            PlayerPrefs.DeleteKey("QualityUnsavedPreference");
        }
        if (PlayerPrefs.HasKey("FrameLimitUnsavedPreference")) {
            string frameLimitOptControl = "Off|30|60|90|120|144|240";
            string[] frameLimitOptions = frameLimitOptControl.Split('|');
            int FrameLimitUnsavedPreference = PlayerPrefs.GetInt("FrameLimitUnsavedPreference");
            if (FrameLimitUnsavedPreference == 0) {
                Application.targetFrameRate = -1; //Set to a negative number...
            } else {
                // The stored value is an index into the option list, not a rate: index 3 gives
                // "90", which is parsed to 90.
                Application.targetFrameRate = int.Parse(frameLimitOptions[FrameLimitUnsavedPreference]);
            }
            PlayerPrefs.SetInt("FrameLimitPreference", FrameLimitUnsavedPreference);
            PlayerPrefs.DeleteKey("FrameLimitUnsavedPreference");
        }
        if (PlayerPrefs.HasKey("VsyncUnsavedPreference")) {
            int VsyncUnsavedPreference = PlayerPrefs.GetInt("VsyncUnsavedPreference");
            // Any nonzero pending value turns vsync on, syncing to every vertical blank.
            if (VsyncUnsavedPreference == 0) {
                QualitySettings.vSyncCount = 0;
            } else {
                QualitySettings.vSyncCount = 1;
            }
            PlayerPrefs.SetInt("VsyncPreference", VsyncUnsavedPreference);
            PlayerPrefs.DeleteKey("VsyncUnsavedPreference");
        }
        if (PlayerPrefs.HasKey("PostProcessingUnsavedPreference")) {
            // As in ApplyVideoSettings, there is no screen setting to switch for it.
            int PostProcessingUnsavedPreference = PlayerPrefs.GetInt("PostProcessingUnsavedPreference");
            PlayerPrefs.SetInt("PostProcessingPreference", PostProcessingUnsavedPreference);
            PlayerPrefs.DeleteKey("PostProcessingUnsavedPreference");
        }
        // The flag is cleared and everything is written to disk even when no pending key existed.
        PlayerPrefs.SetInt("videoUnsavedChanges", 0);
        PlayerPrefs.Save();
    }


}
