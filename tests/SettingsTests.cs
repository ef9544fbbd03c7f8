/*
 * Checks the main-menu settings screen and its video panel through a MainMenu scene assembled in
 * code. Each test calls Open, which registers BuildMainMenu with the host, loads the scene and
 * steps one frame so component startup runs before any assertion. Tests then drive the menu
 * through Settings and SettingsVideo methods, simulated buttons, axes and pointer events. They
 * read results back from label texts, the event system's selection, engine settings and
 * PlayerPrefs, where pending edits are expected under "UnsavedPreference" keys with a
 * "videoUnsavedChanges" flag and applied ones under "Preference" keys. The last test builds its
 * own scene to check SelectUI and DeselectUI alone.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class SettingsTests : EngineTest
{
    /// <summary>
    /// Set by BuildMainMenu, so these are only valid after Open has loaded the scene.
    /// </summary>
    Settings settings;
    SettingsVideo video;

    static Button NewButton(string name, GameObject parent) => Go(name, parent).AddComponent<Button>();

    static TMP_Text Label(GameObject parent) => Go("Label", parent).AddComponent<TMP_Text>();

    /// <summary>The "MainMenu" scene, with Settings and SettingsVideo on one object.</summary>
    void BuildMainMenu()
    {
        // Without an EventSystem, EventSystem.current is null and every selection assertion
        // through Selected would fail.
        Go("EventSystem").AddComponent<EventSystem>();
        GameObject menus = Go("Menus");
        settings = menus.AddComponent<Settings>();
        video = menus.AddComponent<SettingsVideo>();
        // Both components point at the same SettingsScreen object, so the screen one of them
        // activates is the one the other sees.
        settings.settingsScreen = video.settingsScreen = Go("SettingsScreen");
        settings.mainMenu = Go("MainMenu");
        settings.mainMenuSettingsButton = NewButton("Settings", settings.mainMenu);
        // The Video panel is a child of SettingsScreen, and its own activeSelf is checked apart
        // from the screen's, since the unsaved dialog hides the panel while the screen stays up.
        GameObject panel = settings.settingsVideo = Go("Video", settings.settingsScreen);
        settings.unsavedChangesDialog = Go("Unsaved", settings.settingsScreen);
        settings.defaultUnsavedChangesDialogButton = NewButton("Apply", settings.unsavedChangesDialog);
        // The resolution button doubles as videoFirstSelected, which the tests expect to hold the
        // selection right after ShowSettings.
        settings.videoFirstSelected = video.resolutionButton = NewButton("SettingDisplayButton_Resolution", panel);
        video.windowModeButton = NewButton("SettingDisplayButton_WindowMode", panel);
        video.qualityButton = NewButton("SettingDisplayButton_Quality", panel);
        video.frameLimitButton = NewButton("SettingDisplayButton_FrameLimit", panel);
        video.vsyncButton = NewButton("SettingDisplayButton_VSync", panel);
        video.postProcessingButton = NewButton("SettingDisplayButton_PostProcessing", panel);
        (video.resolutionText, video.windowModeText, video.qualityText) = (Label(panel), Label(panel), Label(panel));
        (video.frameLimitText, video.vsyncText, video.postProcessingText) = (Label(panel), Label(panel), Label(panel));
    }

    void Open()
    {
        Host.Scene("MainMenu", BuildMainMenu);
        Host.Load("MainMenu");
        Host.Step();
    }

    /// <summary>
    /// Label texts in this fixed order, so they line up with the expected arrays in the start-up
    /// test.
    /// </summary>
    string[] Labels => new[] { video.resolutionText, video.windowModeText, video.qualityText, video.frameLimitText, video.vsyncText, video.postProcessingText }
        .Select(t => t.text).ToArray();

    static GameObject Selected => EventSystem.current.currentSelectedGameObject;

    [Fact]
    public void CancelClosesSettingsOrAsksAboutUnsavedChangesWhichApplyPuts()
    {
        Open();
        Assert.True(settings.mainMenu.activeSelf);
        Assert.False(settings.settingsScreen.activeSelf);
        settings.ShowSettings();
        Assert.True(settings.settingsScreen.activeSelf && settings.settingsVideo.activeSelf);
        Assert.False(settings.mainMenu.activeSelf);
        Assert.Equal(video.resolutionButton.gameObject, Selected);
        // With nothing pending, Cancel is expected to close settings outright and hand the
        // selection back to the main menu's Settings button.
        Host.Button("Cancel");
        Host.Step();
        Assert.False(settings.settingsScreen.activeSelf);
        Assert.Equal(settings.mainMenuSettingsButton.gameObject, Selected);

        // Every cycle call below leaves a pending change, so the same Cancel now opens the
        // unsaved-changes dialog instead of closing.
        settings.ShowSettings();
        video.WindowModeCycle("next");
        video.ResolutionCycle("previous");
        video.QualityCycle("next");
        video.FrameLimitCycle("next");
        video.VsnycCycle("next");
        video.PostProcessingCycle("next");
        Host.Button("Cancel");
        Host.Step();
        Assert.True(settings.settingsScreen.activeSelf && settings.unsavedChangesDialog.activeSelf);
        Assert.False(settings.settingsVideo.activeSelf);
        Assert.Equal(settings.defaultUnsavedChangesDialogButton.gameObject, Selected);

        // Traced from the defaults: window mode 0 "next" gives 1 (FullScreenWindow), resolution 1
        // "previous" gives 0 (1280 wide), quality 2 gives 3, frame limit 0 gives 1 (30 fps), vsync
        // 0 gives 1, post-processing 1 gives 0.
        settings.applyUnsavedChanges();
        Assert.Equal(FullScreenMode.FullScreenWindow, Screen.fullScreenMode);
        Assert.Equal(1280, Host.ScreenResolution.width);
        Assert.Equal(3, Host.QualityLevel);
        Assert.Equal(30, Application.targetFrameRate);
        Assert.Equal(1, QualitySettings.vSyncCount);
        // Each applied option must be saved under its Preference key with its Unsaved key removed,
        // not just zeroed.
        foreach (var (key, value) in new[] { ("WindowMode", 1), ("Resolution", 0), ("Quality", 3), ("FrameLimit", 1), ("Vsync", 1), ("PostProcessing", 0) })
        {
            Assert.Equal(value, PlayerPrefs.GetInt(key + "Preference"));
            Assert.False(PlayerPrefs.HasKey(key + "UnsavedPreference"));
        }
        Assert.Equal(0, PlayerPrefs.GetInt("videoUnsavedChanges"));
        settings.HideSettings();
        Assert.False(settings.unsavedChangesDialog.activeSelf || settings.settingsScreen.activeSelf);
    }

    [Fact]
    public void StartLoadsSavedPreferencesOrDefaultsShowsAndAppliesThem()
    {
        Open();
        // With no saved preferences, the expected defaults are the display's last mode, exclusive
        // fullscreen, quality 2, no frame cap (-1) and vsync off.
        Assert.Equal(new[] { "1920 x 1080 @ 60Hz", "Fullscreen", "Medium", "Off", "Off", "On" }, Labels);
        Assert.Equal(FullScreenMode.ExclusiveFullScreen, Screen.fullScreenMode);
        Assert.Equal(1920, Host.ScreenResolution.width);
        Assert.Equal(2, Host.QualityLevel);
        Assert.Equal(-1, Application.targetFrameRate);
        // Post-processing's default of on is expected to be written to PlayerPrefs at start, not
        // only shown.
        Assert.Equal(1, PlayerPrefs.GetInt("PostProcessingPreference"));

        // Saved indices map as window mode 2 to Windowed, quality 5 to Ultra and frame limit 2 to
        // 60 fps.
        PlayerPrefs.SetInt("ResolutionPreference", 0);
        PlayerPrefs.SetInt("WindowModePreference", 2);
        PlayerPrefs.SetInt("QualityPreference", 5);
        PlayerPrefs.SetInt("FrameLimitPreference", 2);
        PlayerPrefs.SetInt("VsyncPreference", 1);
        PlayerPrefs.SetInt("PostProcessingPreference", 0);
        PlayerPrefs.Save();
        // After the reset and a fresh Open, startup is expected to read these saved values back
        // and apply them.
        Host.Reset(dataPath);
        Open();
        Assert.Equal(new[] { "1280 x 720 @ 60Hz", "Windowed", "Ultra", "60", "On", "Off" }, Labels);
        Assert.Equal(FullScreenMode.Windowed, Screen.fullScreenMode);
        Assert.Equal(5, Host.QualityLevel);
        Assert.Equal(60, Application.targetFrameRate);
        Assert.Equal(1, QualitySettings.vSyncCount);

        // A resolution saved on a display with more modes falls back to this display's last one.
        PlayerPrefs.SetInt("ResolutionPreference", 2);
        PlayerPrefs.Save();
        Host.Reset(dataPath);
        Open();
        // The display has two modes, so index 2 is out of range and index 1, 1920 x 1080, is used.
        Assert.Equal("1920 x 1080 @ 60Hz", video.resolutionText.text);
        Assert.Equal(1920, Host.ScreenResolution.width);
    }

    [Fact]
    public void OptionsWrapAndMarkOnlyRealChangesAsPending()
    {
        Open();
        settings.ShowSettings();
        // From Off (index 0), "previous" wraps to the last option, index 6, shown as "240".
        video.FrameLimitCycle("previous");
        Assert.Equal("240", video.frameLimitText.text);
        Assert.Equal(6, PlayerPrefs.GetInt("FrameLimitUnsavedPreference"));
        Assert.Equal(1, PlayerPrefs.GetInt("videoUnsavedChanges"));
        // Cycling an option keeps its own button selected.
        Assert.Equal(video.frameLimitButton.gameObject, Selected);
        // Stepping back to the saved value counts as no change: the Unsaved key is deleted and the
        // flag drops to 0.
        video.FrameLimitCycle("next");
        Assert.Equal("Off", video.frameLimitText.text);
        Assert.False(PlayerPrefs.HasKey("FrameLimitUnsavedPreference"));
        Assert.Equal(0, PlayerPrefs.GetInt("videoUnsavedChanges"));
        // Six steps from Medium (2) land on Medium again, so quality has six levels, 0 to 5.
        for (int i = 0; i < 6; i++) video.QualityCycle("next");
        Assert.Equal("Medium", video.qualityText.text);

        video.QualityCycle("next");
        // Apply is expected to apply and save the pending quality of 3, clear the flag and return
        // to the main menu.
        video.Apply();
        Assert.Equal(3, Host.QualityLevel);
        Assert.Equal(3, PlayerPrefs.GetInt("QualityPreference"));
        Assert.Equal(0, PlayerPrefs.GetInt("videoUnsavedChanges"));
        Assert.True(settings.mainMenu.activeSelf);
        Assert.False(settings.settingsScreen.activeSelf);
    }

    [Fact]
    public void StickAndDPadStepTheSelectedOptionOncePerPush()
    {
        Open();
        settings.ShowSettings();
        video.windowModeButton.Select();
        // A 0.05 deflection held for 0.1 s must not change the option.
        Host.Axis("Horizontal", 0.05f);
        Host.Run(0.1f);
        Assert.Equal("Fullscreen", video.windowModeText.text);
        // A 0.5 push held over several frames steps only once, Fullscreen to Borderless Windowed.
        Host.Axis("Horizontal", 0.5f);
        Host.Run(0.1f);
        Assert.Equal("Borderless Windowed", video.windowModeText.text);
        // Returning the stick to rest lets the next push count again.
        Host.Axis("Horizontal", 0f);
        Host.Step();
        // The D-pad steps the other way, back to Fullscreen, and quality stays unchanged because
        // only the selected option moves.
        Host.Axis("DPad X", -1f);
        Host.Run(0.1f);
        Assert.Equal("Fullscreen", video.windowModeText.text);
        Assert.Equal("Medium", video.qualityText.text);
    }

    [Fact]
    public void HoverAndNavigationSelectAlikeAndLostFocusReturnsToTheDefault()
    {
        Go("EventSystem").AddComponent<EventSystem>();
        GameObject first = Go("First"), second = Go("Second"), fallback = Go("Default");
        first.AddComponent<SelectUI>();
        second.AddComponent<SelectUI>();
        Go("Deselect").AddComponent<DeselectUI>().defaultButton = fallback;
        // With nothing selected after the first frame, DeselectUI is expected to select its
        // default button.
        Host.Step();
        Assert.Equal(fallback, Selected);

        // Pointer hover selects the object just as navigation does with SetSelectedGameObject
        // below.
        Host.PointerEnter(first);
        Assert.Equal(first, Selected);
        EventSystem.current.SetSelectedGameObject(second);
        Assert.Equal(second, Selected);
        // Object.Destroy is deferred to the end of the frame, so the test steps twice before
        // expecting the fallback to be selected again.
        Object.Destroy(second);
        Host.Step();
        Host.Step();
        Assert.Equal(fallback, Selected);
    }
}
