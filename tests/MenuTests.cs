using System.Linq;
using Scoreoid;
using UnityEngine;
using Xunit;

public class MenuTests : HostTest {
    static Vector3 Camera => Position("Camera");
    static string Selected => UICamera.selectedObject.name;

    static void Slide(string slider, float value, string handler) {
        Get<UISlider>(slider).sliderValue = value;
        Act(handler);
    }

    [Fact]
    public void Each_screen_moves_the_camera_and_selects_its_first_control() {
        Load("Main_Menu");
        Act("GoToConf");
        Assert.Equal((new Vector3(-0.85f, 19.8f, -14.65f), "BACK"), (Camera, Selected));
        Act("GoToCredits");
        Assert.Equal((new Vector3(-15.82f, 13.3f, -12.95f), "CREDITSBACK"), (Camera, Selected));
        Act("GoToLevelSelection");
        Assert.Equal((new Vector3(-0.85f, 4.5f, -14.65f), "START"), (Camera, Selected));
        Assert.Equal((-4.45f, 4.45f), (Position("LeftTrapdoor").x, Position("RightTrapdoor").x));
        Act("GoToStart");
        Assert.Equal((new Vector3(-0.85f, 12.4f, -14.65f), "PLAY"), (Camera, Selected));
        AssertScrolls("Hello! - Welcome to the demo version", Text("NotificationText"));
    }

    [Fact]
    public void Escape_goes_back_by_the_selected_control_and_quits_at_the_start_screen() {
        Load("Main_Menu");
        Act("GoToLevelSelection");
        UICamera.selectedObject = GameObject.Find("lock_02");
        Act("Escape");
        Assert.Equal("BACK_LS", Selected);
        Act("Escape");
        Assert.Equal((new Vector3(-0.85f, 12.4f, -14.65f), "PLAY"), (Camera, Selected));

        Act("GoToConf");
        UICamera.selectedObject = GameObject.Find("SFX_Slider");
        Act("Escape");
        Assert.Equal("BACK", Selected);
        Slide("SFX_Slider", 0.3f, "OnSfxSliderChange");
        Act("Escape");
        Assert.Equal((new Vector3(-0.85f, 12.4f, -14.65f), "PLAY"), (Camera, Selected));

        PlayerPrefs.SetString("unsaved", "kept on quit");
        Act("Escape");
        Assert.True(Engine.quit);
        Engine.Reset();
        Assert.Equal((0.3f, "kept on quit"), (PlayerPrefs.GetFloat("sfxLevel"), PlayerPrefs.GetString("unsaved")));

        Load("Main_Menu");
        Act("GoToExit");
        Assert.True(Engine.quit);
    }

    [Fact]
    public void Credits_scroll_every_0_2_s_until_the_screen_is_left() {
        Load("Main_Menu");
        Act("GoToCredits", 1);
        var first = Text("CreditsText");
        Host.Run(1);
        var second = Text("CreditsText");
        Assert.StartsWith(second, "'2012-09-19 Steam 09' by sfx_author_01");
        Assert.Equal(first.Length + 5, second.Length);
        Act("GoToStart");
        Assert.Equal(second, Text("CreditsText"));
    }

    [Fact]
    public void The_option_sliders_change_the_settings_BACK_saves_them_and_the_next_load_restores_them() {
        Load("Main_Menu");
        Assert.Equal((2, 4, 2f), (QualitySettings.pixelLightCount, QualitySettings.antiAliasing, QualitySettings.lodBias));
        Act("GoToConf");
        Slide("Graphic_Slider", 0, "OnGraphicSliderChange");
        Act("SaveOptionsAndGoToStart");
        Assert.Equal((0, 1, BlendWeights.OneBone, AnisotropicFiltering.Disable),
            (QualitySettings.pixelLightCount, QualitySettings.masterTextureLimit, QualitySettings.blendWeights, QualitySettings.anisotropicFiltering));

        Act("GoToConf");
        Slide("Graphic_Slider", 0.5f, "OnGraphicSliderChange");
        Slide("Brightness_Slider", 1, "OnBrightnessSliderChange");
        Slide("SFX_Slider", 0.25f, "OnSfxSliderChange");
        Slide("TV_Slider", 0.5f, "OnTvSliderChange");
        Assert.Equal(new Color(0.97f, 0.9f, 0.6f, 1), RenderSettings.ambientLight);
        Assert.Equal(new Color(0.675f, 0.675f, 0.675f, 1), Get<Renderer>("LeftTrapdoor").sharedMaterial.color);
        Assert.Equal(0.25f, AudioListener.volume);
        Assert.Equal(new Rect(0.05f, 0.05f, 0.9f, 0.9f), Get<Camera>("Camera").rect);
        Act("SaveOptionsAndGoToStart");
        Assert.Equal((1, 0.7f), (QualitySettings.pixelLightCount, QualitySettings.lodBias));

        AudioListener.volume = 1;
        Load("Main_Menu");
        Assert.Equal((0.5f, 1f, 0.25f), (Get<UISlider>("Graphic_Slider").sliderValue, Get<UISlider>("Brightness_Slider").sliderValue, AudioListener.volume));
        Assert.Equal(0.5f, Get<UISlider>("TV_Slider").sliderValue, 4);
        Assert.Equal(1, QualitySettings.pixelLightCount);

        Act("DeletePrefs");
        Assert.False(PlayerPrefs.HasKey("sfxLevel"));
    }

    [Fact]
    public void The_demo_unlocks_levels_up_to_03_and_selects_the_current_one() {
        PlayerPrefs.SetInt("currentLevel", 5);
        Load("Main_Menu");
        Assert.Equal(new[] { false, false, false, true }, new[] { "01", "02", "03", "04" }.Select(l => Get<Renderer>("lock_" + l).enabled));
        Assert.Equal(Position("lock_03"), Position("LevelSelector"));
    }

    [Fact]
    public void Confirming_another_lock_selects_its_level_and_the_selected_one_moves_to_START() {
        PlayerPrefs.SetInt("currentLevel", 3);
        Load("Main_Menu");
        Act("GoToLevelSelection");
        Act("ConfirmLevelSelection:lock_02");
        Assert.Equal((Position("lock_02"), "lock_02"), (Position("LevelSelector"), Selected));
        Act("ConfirmLevelSelection:lock_02");
        Assert.Equal("START", Selected);
    }

    [Fact]
    public void SwitchMultiplayer_toggles_the_players_and_reloads_the_scores() {
        Serve(new Notification[0], S("ann", 70, "11"), S("duo", 80, "21"));
        Load("Main_Menu");
        Act("SwitchMultiplayer");
        Assert.Equal(("2 PLAYERS", true, 2, "01:20 - DUO"), (Text("NumOfPlayers_text"), GameObject.Find("TopScoresPlayer2Icon").activeSelf,
            PlayerPrefs.GetInt("numPlayers"), Text("topScore1")));
        Act("SwitchMultiplayer");
        Assert.Equal(("1 PLAYER", false, 1, "01:10 - ANN"), (Text("NumOfPlayers_text"), GameObject.Find("TopScoresPlayer2Icon").activeSelf,
            PlayerPrefs.GetInt("numPlayers"), Text("topScore1")));
    }

    [Fact]
    public void LoadLevel_opens_Controls_for_level_01_and_the_level_scene_for_the_others() {
        Load("Main_Menu");
        Act("SwitchMultiplayer");
        Act("LoadLevel");
        Assert.Equal(("Controls", 1), (Application.loadedLevelName, PlayerPrefs.GetInt("numPlayers")));

        PlayerPrefs.SetInt("currentLevel", 2);
        Input.joystickNames = new[] { "pad 1", "pad 2" };
        Load("Main_Menu");
        Act("SwitchMultiplayer");
        Act("LoadLevel");
        Assert.Equal(("Level_02", 2), (Application.loadedLevelName, PlayerPrefs.GetInt("numPlayers")));
    }

    [Fact]
    public void The_menu_robot_falls_lands_and_only_then_fades_into_idle() {
        Host.Start("Main_Menu");
        var robot = GameObject.Find("Robot").transform;
        var animation = Get<Animation>("Robot_model");
        Host.Run(0.2f);
        Assert.True(robot.position.y is > 0 and < 2);
        Assert.True(animation["freeFall"].weight > 0);
        for (int i = 0; i < 100 && robot.position.y > 0; i++) Engine.Frame();
        Assert.True(animation["jumpLand"].weight > 0);
        Host.Run(0.2f);
        Assert.True(animation["jumpLand"].weight > 0);
        Assert.Equal((0f, 0f), (animation["idle"].weight, animation["freeFall"].weight));
        Host.Run(0.1f);
        Assert.Equal(0f, animation["jumpLand"].weight);
        Assert.True(animation["idle"].weight > 0);
    }
}
