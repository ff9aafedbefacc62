using UnityEngine;
using Xunit;

public class StartTests : HostTest {
    [Fact]
    public void Launcher_without_saved_settings_preselects_the_last_resolution() {
        Load("Launcher");
        Assert.Equal("1920 x 1080", Get<UIPopupList>("ResolutionList").selection);
    }

    [Fact]
    public void Launcher_with_saved_settings_selects_that_entry_and_the_full_screen_box() {
        PlayerPrefs.SetInt("WindowWidth", 1280);
        PlayerPrefs.SetInt("WindowHeight", 720);
        PlayerPrefs.SetInt("UseFullScreen", 1);
        Load("Launcher");
        Assert.Equal("1280 x 720", Get<UIPopupList>("ResolutionList").selection);
        Assert.True(Get<UICheckbox>("FullScreen_ON").isChecked);
        Assert.False(Get<UICheckbox>("FullScreen_OFF").isChecked);
    }

    [Fact]
    public void StartGame_sets_the_resolution_saves_the_choices_and_the_next_start_skips_the_launcher() {
        Host.Start(null);
        Assert.Equal("Launcher", Application.loadedLevelName);
        Host.Run(1);
        Get<UIPopupList>("ResolutionList").selection = "800 x 600";
        Get<UICheckbox>("FullScreen_ON").isChecked = true;
        Get<UICheckbox>("FullScreen_OFF").isChecked = false;
        Act("SwitchFullScreen");
        Get<UICheckbox>("ShowAtLaunch_ON").isChecked = false;
        Get<UICheckbox>("ShowAtLaunch_OFF").isChecked = true;
        Act("SwitchShowAtLaunch");
        Act("StartGame");

        Assert.Equal((800, 450, true), (Screen.width, Screen.height, Screen.fullScreen));
        Assert.Equal((800, 600, 1, 0), (PlayerPrefs.GetInt("WindowWidth"), PlayerPrefs.GetInt("WindowHeight"),
            PlayerPrefs.GetInt("UseFullScreen"), PlayerPrefs.GetInt("ShowAtLaunch")));
        Assert.Equal("Main_Menu", Application.loadedLevelName);

        Engine.Reset();
        Host.Start(null);
        Assert.Equal("Main_Menu", Application.loadedLevelName);
    }

    [Fact]
    public void A_fresh_menu_without_server_scrolls_the_built_in_demo_text_and_selects_level_01_with_no_scores() {
        Load("Main_Menu");
        AssertScrolls("Hello! - Welcome to the demo version", Text("NotificationText"));
        Assert.False(Get<Renderer>("lock_01").enabled);
        Assert.True(Get<Renderer>("lock_02").enabled);
        Assert.Equal(Position("lock_01"), Position("LevelSelector"));
        foreach (var name in new[] { "topScore1", "topScore2", "topScore3", "topScoreYOU" })
            Assert.Equal("NO DATA", Text(name));
    }
}
