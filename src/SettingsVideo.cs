/*
 * Drives the video settings panel. Each option holds an index into its option list; the index is
 * shown as text and moved left or right by gamepad or keyboard input. FixedUpdate finds the
 * focused option by the selected object's name and calls that option's Cycle method once per stick
 * push. Each Cycle wraps the index and refreshes the label; videoUnsavedChanges then compares
 * every index with its saved preference and writes the pending "...UnsavedPreference" keys and the
 * videoUnsavedChanges flag that Settings reads. Start builds the option lists and loads the saved
 * preferences, which are applied at once; Apply applies and saves every index and then closes the
 * screen through Settings.
 */
using System;
using UnityEngine;
using TMPro;
using UnityEngine.EventSystems; // Required when using Event data.
using UnityEngine.UI;

public class SettingsVideo : MonoBehaviour {

    public GameObject settingsScreen;

    public TMP_Text resolutionText;
    /// <summary>
    /// Static, so every SettingsVideo instance shares the current indices. All six are indices into
    /// their option lists, not raw values.
    /// </summary>
    public static int currentResolutionIndex;
    public Button resolutionButton;

    public TMP_Text windowModeText;
    public static int currentWindowModeIndex;
    public Button windowModeButton;

    public TMP_Text qualityText;
    public static int currentQualityIndex;
    public Button qualityButton;

    public TMP_Text frameLimitText;
    public static int currentFrameLimitIndex;
    public Button frameLimitButton;

    public TMP_Text vsyncText;
    public static int currentVsyncIndex;
    public Button vsyncButton;

    public TMP_Text postProcessingText;
    public static int currentPostProcessingIndex;
    public Button postProcessingButton;

    // Used to remember which selectable is highlighted after exiting that selectable
    private string currentSelectedItem; 
    /// <summary>
    /// Set after one cycle step and cleared only when both inputs return to rest, so a held stick
    /// moves the option by one step rather than one per physics tick.
    /// </summary>
    private bool cycled;

    // Arrays for each option
    private Resolution[] resolutions;
    private string[] qualityOptions;
    private string[] frameLimitOptions;
    private string[] vsyncOptions;
    private string[] postProcessingOptions;

    private bool windowModeUnsavedChanges;
    private bool resolutionUnsavedChanges;
    private bool qualityUnsavedChanges;
    private bool framelimitUnsavedChanges;
    private bool vsyncUnsavedChanges;
    private bool postProcessingUnsavedChanges;

    private void Start() {
        // Screen.resolutions lists the modes of the current display, so the same index can mean a
        // different mode on another display.
        resolutions = Screen.resolutions;  
        qualityOptions = QualitySettings.names;
        // Index 0 is "Off"; the other entries are parsed as frame rates when applied.
        string frameLimitOptControl = "Off|30|60|90|120|144|240";
        frameLimitOptions = frameLimitOptControl.Split('|');
        // Vsync and post-processing share the two labels: index 0 is Off and index 1 is On.
        string offOnControl = "Off|On";
        vsyncOptions = offOnControl.Split('|');
        postProcessingOptions = offOnControl.Split('|');

        // Loading comes last, after every list exists, because it looks up labels in those lists.
        LoadVideoPreferences();
    }

    /// <summary>
    /// An option's pending key exists only while its index differs from the saved one; a missing
    /// saved key reads as 0. For example, with WindowModePreference 0 and the index cycled to 2,
    /// WindowModeUnsavedPreference becomes 2 and the flag becomes 1. Cycling back to 0 deletes that
    /// key, and the flag drops to 0 if no other option differs.
    /// </summary>
    private void videoUnsavedChanges() {
        if (PlayerPrefs.GetInt("WindowModePreference") != currentWindowModeIndex) {
            windowModeUnsavedChanges = true;
            PlayerPrefs.SetInt("WindowModeUnsavedPreference", currentWindowModeIndex);
        } else {
            windowModeUnsavedChanges = false;
            PlayerPrefs.DeleteKey("WindowModeUnsavedPreference");
        }

        if (PlayerPrefs.GetInt("ResolutionPreference") != currentResolutionIndex) {
            resolutionUnsavedChanges = true;
            PlayerPrefs.SetInt("ResolutionUnsavedPreference", currentResolutionIndex);
        } else {
            resolutionUnsavedChanges = false;
            PlayerPrefs.DeleteKey("ResolutionUnsavedPreference");
        }

        if (PlayerPrefs.GetInt("QualityPreference") != currentQualityIndex) {
            qualityUnsavedChanges = true;
            PlayerPrefs.SetInt("QualityUnsavedPreference", currentQualityIndex);
        } else {
            qualityUnsavedChanges = false;
            PlayerPrefs.DeleteKey("QualityUnsavedPreference");
        }

        if (PlayerPrefs.GetInt("FrameLimitPreference") != currentFrameLimitIndex) {
            framelimitUnsavedChanges = true;
            PlayerPrefs.SetInt("FrameLimitUnsavedPreference", currentFrameLimitIndex);
        } else {
            framelimitUnsavedChanges = false;
            PlayerPrefs.DeleteKey("FrameLimitUnsavedPreference");
        }

        if (PlayerPrefs.GetInt("VsyncPreference") != currentVsyncIndex) {
            vsyncUnsavedChanges = true;
            PlayerPrefs.SetInt("VsyncUnsavedPreference", currentVsyncIndex);
        } else {
            vsyncUnsavedChanges = false;
            PlayerPrefs.DeleteKey("VsyncUnsavedPreference");
        }

        if (PlayerPrefs.GetInt("PostProcessingPreference") != currentPostProcessingIndex) {
            postProcessingUnsavedChanges = true;
            PlayerPrefs.SetInt("PostProcessingUnsavedPreference", currentPostProcessingIndex);
        } else {
            postProcessingUnsavedChanges = false;
            PlayerPrefs.DeleteKey("PostProcessingUnsavedPreference");
        }

        // The flag is 1 if any of the six options differs; Settings checks this flag on Cancel.
        if (windowModeUnsavedChanges || resolutionUnsavedChanges || qualityUnsavedChanges || framelimitUnsavedChanges || vsyncUnsavedChanges || postProcessingUnsavedChanges) {
            PlayerPrefs.SetInt("videoUnsavedChanges", 1);
        } else {
            PlayerPrefs.SetInt("videoUnsavedChanges", 0);
        }
        // Written to disk on every cycle step, not only on Apply.
        PlayerPrefs.Save();

}

    private void FixedUpdate() {
        // Runs only while the settings screen is open and something is selected. FixedUpdate runs
        // at the physics rate, so input is sampled at that rate.
        if (settingsScreen.activeSelf && EventSystem.current.currentSelectedGameObject != null) {
            // GameObject.ToString gives the object's name followed by " (UnityEngine.GameObject)",
            // so the checks below match by scene object name, and a renamed button no longer
            // matches.
            currentSelectedItem = EventSystem.current.currentSelectedGameObject.ToString();

            if (currentSelectedItem == "SettingDisplayButton_Resolution (UnityEngine.GameObject)") {
                // The stick needs more than 0.1 to count, while the D-pad counts at any nonzero
                // value; both axes must be defined in the Input Manager. Right is checked first,
                // so a right push sets cycled and the left check below is skipped that tick.
                if (Input.GetAxis("Horizontal") > 0.1 || Input.GetAxis("DPad X") > 0.0f) {
                    if (!cycled) {
                        ResolutionCycle("next");
                        cycled = true;
                    }
                }
                if (Input.GetAxis("Horizontal") < -0.1 || Input.GetAxis("DPad X") < 0.0f) {
                    if (!cycled) {
                        ResolutionCycle("previous");
                        cycled = true;
                    }
                }
            }
            if (currentSelectedItem == "SettingDisplayButton_WindowMode (UnityEngine.GameObject)") {
                if (Input.GetAxis("Horizontal") > 0.1 || Input.GetAxis("DPad X") > 0.0f) {
                    if (!cycled) {
                        WindowModeCycle("next");
                        cycled = true;
                    }
                }
                if (Input.GetAxis("Horizontal") < -0.1 || Input.GetAxis("DPad X") < 0.0f) {
                    if (!cycled) {
                        WindowModeCycle("previous");
                        cycled = true;
                    }
                }
            }
            if (currentSelectedItem == "SettingDisplayButton_Quality (UnityEngine.GameObject)") {
                if (Input.GetAxis("Horizontal") > 0.1 || Input.GetAxis("DPad X") > 0.0f) {
                    if (!cycled) {
                        QualityCycle("next");
                        cycled = true;
                    }
                }
                if (Input.GetAxis("Horizontal") < -0.1 || Input.GetAxis("DPad X") < 0.0f) {
                    if (!cycled) {
                        QualityCycle("previous");
                        cycled = true;
                    }
                }
            }
            if (currentSelectedItem == "SettingDisplayButton_FrameLimit (UnityEngine.GameObject)") {
                if (Input.GetAxis("Horizontal") > 0.1 || Input.GetAxis("DPad X") > 0.0f) {
                    if (!cycled) {
                        FrameLimitCycle("next");
                        cycled = true;
                    }
                }
                if (Input.GetAxis("Horizontal") < -0.1 || Input.GetAxis("DPad X") < 0.0f) {
                    if (!cycled) {
                        FrameLimitCycle("previous");
                        cycled = true;
                    }
                }
            }
            if (currentSelectedItem == "SettingDisplayButton_VSync (UnityEngine.GameObject)") {
                if (Input.GetAxis("Horizontal") > 0.1 || Input.GetAxis("DPad X") > 0.0f) {
                    if (!cycled) {
                        VsnycCycle("next");
                        cycled = true;
                    }
                }
                if (Input.GetAxis("Horizontal") < -0.1 || Input.GetAxis("DPad X") < 0.0f) {
                    if (!cycled) {
                        VsnycCycle("previous");
                        cycled = true;
                    }
                }
            }
            if (currentSelectedItem == "SettingDisplayButton_PostProcessing (UnityEngine.GameObject)") {
                if (Input.GetAxis("Horizontal") > 0.1 || Input.GetAxis("DPad X") > 0.0f) {
                    if (!cycled) {
                        PostProcessingCycle("next");
                        cycled = true;
                    }
                }
                if (Input.GetAxis("Horizontal") < -0.1 || Input.GetAxis("DPad X") < 0.0f) {
                    if (!cycled) {
                        PostProcessingCycle("previous");
                        cycled = true;
                    }
                }
            }
            // Resets only when Horizontal is inside (-0.1, 0.1) and DPad X is exactly 0, so the
            // next push can cycle again.
            if (Input.GetAxis("Horizontal") > -0.1 && Input.GetAxis("Horizontal") < 0.1 && Input.GetAxis("DPad X") == 0.0f) {
                if (cycled) {
                    cycled = false;
                }
            }
        }

    }

    /// <summary>
    /// Any direction other than "next" steps backwards. The index wraps both ways: with 5
    /// resolutions, "next" from 4 gives 0 and "previous" from 0 gives 4. Re-selecting the button
    /// keeps focus on this option after the update.
    /// </summary>
    public void ResolutionCycle(string direction) {
        if (direction == "next") {
            currentResolutionIndex++;
        } else {
            currentResolutionIndex--;
        }
        if (currentResolutionIndex > resolutions.Length - 1) {
            currentResolutionIndex = 0;
        } else if (currentResolutionIndex < 0) {
            currentResolutionIndex = resolutions.Length - 1;
        }
        UpdateSelectedResolution(currentResolutionIndex);
        videoUnsavedChanges();
        resolutionButton.Select();
    }

    /// <summary>
    /// Uses a fixed range of 0 to 2, matching the three window modes.
    /// </summary>
    public void WindowModeCycle(string direction) {
        if (direction == "next") {
            currentWindowModeIndex++;
        } else {
            currentWindowModeIndex--;
        }
        if (currentWindowModeIndex > 2) {
            currentWindowModeIndex = 0;
        } else if (currentWindowModeIndex < 0) {
            currentWindowModeIndex = 2;
        }

        UpdateSelectedWindowMode(currentWindowModeIndex);
        videoUnsavedChanges();
        windowModeButton.Select();
    }

    public void QualityCycle(string direction) {
        if (direction == "next") {
            currentQualityIndex++;
        } else {
            currentQualityIndex--;
        }
        if (currentQualityIndex > qualityOptions.Length - 1) {
            currentQualityIndex = 0;
        } else if (currentQualityIndex < 0) {
            currentQualityIndex = qualityOptions.Length - 1;
        }

        UpdateSelectedQuality(currentQualityIndex);
        videoUnsavedChanges();
        qualityButton.Select();
    }

    /// <summary>
    /// With seven frame-limit options, "previous" from 0 (Off) wraps to 6, the 240 entry.
    /// </summary>
    public void FrameLimitCycle(string direction) {
        if (direction == "next") {
            currentFrameLimitIndex++;
        } else {
            currentFrameLimitIndex--;
        }
        if (currentFrameLimitIndex > frameLimitOptions.Length - 1) {
            currentFrameLimitIndex = 0;
        } else if (currentFrameLimitIndex < 0) {
            currentFrameLimitIndex = frameLimitOptions.Length - 1;
        }

        UpdateSelectedFrameLimit(currentFrameLimitIndex);
        videoUnsavedChanges();
        frameLimitButton.Select();
    }

    /// <summary>
    /// There are two options, so either direction toggles between 0 and 1.
    /// </summary>
    public void VsnycCycle(string direction) {
        if (direction == "next") {
            currentVsyncIndex++;
        } else {
            currentVsyncIndex--;
        }
        if (currentVsyncIndex > vsyncOptions.Length - 1) {
            currentVsyncIndex = 0;
        } else if (currentVsyncIndex < 0) {
            currentVsyncIndex = vsyncOptions.Length - 1;
        }

        UpdateSelectedVsync(currentVsyncIndex);
        videoUnsavedChanges();
        vsyncButton.Select();
    }

    public void PostProcessingCycle(string direction) {
        if (direction == "next") {
            currentPostProcessingIndex++;
        } else {
            currentPostProcessingIndex--;
        }
        if (currentPostProcessingIndex > postProcessingOptions.Length - 1) {
            currentPostProcessingIndex = 0;
        } else if (currentPostProcessingIndex < 0) {
            currentPostProcessingIndex = postProcessingOptions.Length - 1;
        }

        UpdateSelectedPostProcessing(currentPostProcessingIndex);
        videoUnsavedChanges();
        postProcessingButton.Select();
    }

    private void UpdateSelectedResolution(int resolutionIndex) {
        // The label format is width x height @ rateHz; for example, 1920, 1080 and 60 give "1920 x
        // 1080 @ 60Hz".
        string cycledResolution = resolutions[resolutionIndex].width.ToString() + " x " + resolutions[resolutionIndex].height.ToString() + " @ " + resolutions[resolutionIndex].refreshRate.ToString() + "Hz";
        resolutionText.text = cycledResolution;
    }

    /// <summary>
    /// The parameter hides the static field of the same name, so only the passed value is read.
    /// Values outside 0 to 2 show as Fullscreen, matching ApplyVideoSettings.
    /// </summary>
    private void UpdateSelectedWindowMode(int currentWindowModeIndex) {
        string cycledWindowMode;
        if (currentWindowModeIndex == 0) {
            cycledWindowMode = "Fullscreen";
        } else if (currentWindowModeIndex == 1) {
            cycledWindowMode = "Borderless Windowed";
        } else if (currentWindowModeIndex == 2) {
            cycledWindowMode = "Windowed";
        } else {
            cycledWindowMode = "Fullscreen";
        }
        windowModeText.text = cycledWindowMode;
    }

    private void UpdateSelectedQuality(int currentQualityIndex) {
        qualityText.text = qualityOptions[currentQualityIndex];
    }

    private void UpdateSelectedFrameLimit(int currentFrameLimitIndex) {
        frameLimitText.text = frameLimitOptions[currentFrameLimitIndex];
    }

    private void UpdateSelectedVsync(int currentVsyncIndex) {
        vsyncText.text = vsyncOptions[currentVsyncIndex];
    }

    private void UpdateSelectedPostProcessing(int currentPostProcessingIndex) {
        postProcessingText.text = postProcessingOptions[currentPostProcessingIndex];
    }

    /// <summary>
    /// Needs a Settings component on the same GameObject to close the screen.
    /// </summary>
    public void Apply() {
        ApplyVideoSettings();
        gameObject.GetComponent<Settings>().HideSettings();
    }

    /// <summary>
    /// The resolution is set with the current Screen.fullScreenMode before the new mode is assigned
    /// below, so the resolution call uses the mode in force before this apply. Post-processing is
    /// only saved here; no rendering setting changes. Saving every index and clearing the flag
    /// makes the current state the new baseline for videoUnsavedChanges.
    /// </summary>
    public void ApplyVideoSettings() {
        Resolution resolution = resolutions[currentResolutionIndex];
        Screen.SetResolution(resolution.width, resolution.height, Screen.fullScreenMode, resolution.refreshRate);
        if (currentWindowModeIndex == 0) {
            Screen.fullScreenMode = FullScreenMode.ExclusiveFullScreen;
        } else if (currentWindowModeIndex == 1) {
            Screen.fullScreenMode = FullScreenMode.FullScreenWindow;
        } else if (currentWindowModeIndex == 2) {
            Screen.fullScreenMode = FullScreenMode.Windowed;
        } else {
            Screen.fullScreenMode = FullScreenMode.ExclusiveFullScreen;
        }

        // Passing true applies expensive changes such as anti-aliasing at once. The index must lie
        // within QualitySettings.names.
        QualitySettings.SetQualityLevel(currentQualityIndex, true);

        if (currentFrameLimitIndex == 0) {
            Application.targetFrameRate = -1; //Set to a negative number...
        } else {
            // For example, index 4 parses "120" to 120. Index 0 is handled above because "Off"
            // does not parse.
            Application.targetFrameRate = int.Parse(frameLimitOptions[currentFrameLimitIndex]);
        }

        if (currentVsyncIndex == 0) {
            // Any index other than 0 syncs to every vertical blank.
            QualitySettings.vSyncCount = 0;
        } else {
            QualitySettings.vSyncCount = 1;
        }

        PlayerPrefs.SetInt("WindowModePreference", currentWindowModeIndex);
        PlayerPrefs.SetInt("ResolutionPreference", currentResolutionIndex);
        PlayerPrefs.SetInt("QualityPreference", currentQualityIndex);
        PlayerPrefs.SetInt("FrameLimitPreference", currentFrameLimitIndex);
        PlayerPrefs.SetInt("VsyncPreference", currentVsyncIndex);
        PlayerPrefs.SetInt("PostProcessingPreference", currentPostProcessingIndex);
        // Only the flag is reset; pending "...UnsavedPreference" keys are left in place.
        PlayerPrefs.SetInt("videoUnsavedChanges", 0);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// A missing key falls back to a default: the last resolution in Screen.resolutions, exclusive
    /// fullscreen, quality 2, no frame cap, vsync off, post-processing on. A stored resolution
    /// index past this display's modes falls back too; the other stored indices are used without a
    /// range check.
    /// </summary>
    public void LoadVideoPreferences() {
        if (PlayerPrefs.HasKey("ResolutionPreference") && PlayerPrefs.GetInt("ResolutionPreference") < resolutions.Length) {
            currentResolutionIndex = PlayerPrefs.GetInt("ResolutionPreference");
        } else {
            currentResolutionIndex = resolutions.Length - 1;
        }
        UpdateSelectedResolution(currentResolutionIndex);

        if (PlayerPrefs.HasKey("WindowModePreference")) {
            currentWindowModeIndex = PlayerPrefs.GetInt("WindowModePreference");
        } else {
            currentWindowModeIndex = 0;
        }
        UpdateSelectedWindowMode(currentWindowModeIndex);

        if (PlayerPrefs.HasKey("QualityPreference")) {
            currentQualityIndex = PlayerPrefs.GetInt("QualityPreference");
        } else {
            currentQualityIndex = 2;
        }
        UpdateSelectedQuality(currentQualityIndex);

        if (PlayerPrefs.HasKey("FrameLimitPreference")) {
            currentFrameLimitIndex = PlayerPrefs.GetInt("FrameLimitPreference");
        } else {
            currentFrameLimitIndex = 0;
        }
        UpdateSelectedFrameLimit(currentFrameLimitIndex);

        if (PlayerPrefs.HasKey("VsyncPreference")) {
            currentVsyncIndex = PlayerPrefs.GetInt("VsyncPreference");
        } else {
            currentVsyncIndex = 0;
        }
        UpdateSelectedVsync(currentVsyncIndex);

        if (PlayerPrefs.HasKey("PostProcessingPreference")) {
            currentPostProcessingIndex = PlayerPrefs.GetInt("PostProcessingPreference");
        } else {
            currentPostProcessingIndex = 1;
        }
        UpdateSelectedPostProcessing(currentPostProcessingIndex);

        // Ends by applying and saving the loaded values, so on Start the screen settings match the
        // stored ones and the unsaved flag is reset to 0.
        ApplyVideoSettings();
    }
}
