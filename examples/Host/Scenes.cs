// The scene builders: the fewest objects, components and field values that each scene's scripts use,
// as an engine's scene file would hold them.
using System.Text.RegularExpressions;
using UnityEngine;

public static class Scenes {
    /// <summary>
    /// Accepts only these exact names, with levels as two digits from 01 to 28. "Level_1" or
    /// "Level_29" fails, and Host.Main then starts the default scene and treats that argument as an
    /// action.
    /// </summary>
    public static bool Exists(string name) =>
        Regex.IsMatch(name, "^(Launcher|Main_Menu|Controls|ScoresCleanup|Level_(0[1-9]|1[0-9]|2[0-8]))$");

    /// <summary>
    /// Host.Start installs this as Engine.loader, and Application.LoadLevel calls it after clearing
    /// the old scene and before broadcasting Awake. Any name not matched here, Controls and every
    /// Level_XX included, gets the same Level objects.
    /// </summary>
    public static void Build(string name) {
        if (name == "Launcher") Launcher();
        else if (name == "Main_Menu") MainMenu();
        else if (name == "ScoresCleanup") Obj("ScoresCleanup").AddComponent<ScoresCleanup>();
        else Level();
    }

    /// <summary>
    /// The GameObject constructor adds the object to Engine.scene. With no parent it is a root, and
    /// a child's world position is its parent's position plus its own.
    /// </summary>
    static GameObject Obj(string name, GameObject parent = null) {
        var o = new GameObject(name);
        o.transform.parent = parent?.transform;
        return o;
    }

    static TextMesh Text(string name, string text = "", GameObject parent = null) {
        var t = Obj(name, parent).AddComponent<TextMesh>();
        t.text = text;
        return t;
    }

    static UICheckbox Checkbox(string name, bool isChecked) {
        var c = Obj(name).AddComponent<UICheckbox>();
        c.isChecked = isChecked;
        return c;
    }

    static UISlider Slider(string name) {
        var o = Obj(name);
        o.AddComponent<UIButtonKeys>();
        return o.AddComponent<UISlider>();
    }

    static void Launcher() {
        // The pairs start opposite each other: fullscreen off and show-at-launch on.
        var c = Obj("ResolutionSelection").AddComponent<ResolutionSelectionControl>();
        c.resolutionList = Obj("ResolutionList").AddComponent<UIPopupList>();
        c.checkbox_fs_ON = Checkbox("FullScreen_ON", false);
        c.checkbox_fs_OFF = Checkbox("FullScreen_OFF", true);
        c.checkbox_sal_ON = Checkbox("ShowAtLaunch_ON", true);
        c.checkbox_sal_OFF = Checkbox("ShowAtLaunch_OFF", false);
    }

    static void MainMenu() {
        var cam = Obj("Camera");
        cam.transform.position = new Vector3(-0.85f, 12.4f, -14.65f);
        cam.AddComponent<Camera>();
        cam.AddComponent<UICamera>();
        foreach (var n in new[] { "GRAPHIC_LEVEL", "MultiplayerNotice", "TV_MARGIN", "GRAPHIC_bar", "BRIGHTNESS_bar", "SFX_bar", "TV_bar" }) Obj(n);
        foreach (var n in new[] { "PLAY", "BUY", "CONF", "CREDITS", "EXIT", "BACK", "BACK_LS", "START", "CREDITSBACK", "MENU_numPlayersPlate" })
            Obj(n).AddComponent<UIButtonKeys>();
        // Builds lock_01 to lock_28, each at an x equal to its number, so lock_05 stands at (5, 0,
        // 0).
        for (int i = 1; i <= 28; i++) {
            var l = Obj("lock_" + i.ToString("00"));
            l.transform.position = new Vector3(i, 0, 0);
            l.AddComponent<Renderer>();
            l.AddComponent<UIButtonKeys>();
        }
        foreach (var n in new[] { "topScore1", "topScore2", "topScore3", "topScoreYOU" }) Text(n);
        // BUY and MENU_numPlayersPlate must already exist here. Otherwise GameObject.Find gives
        // null and the text becomes a root object.
        Text("BUY_text", "BUY", GameObject.Find("BUY"));
        Text("NumOfPlayers_text", "1 PLAYER", GameObject.Find("MENU_numPlayersPlate"));

        // Fields set here are in place before any message reaches the script. LoadLevel broadcasts
        // Awake only after this builder returns, and Start runs in the first frame.
        var m = Obj("MainMenu").AddComponent<MainMenu_UiControl>();
        m.cam = cam;
        m.levelSelector = Obj("LevelSelector");
        m.leftTrapdoor = Obj("LeftTrapdoor");
        m.leftTrapdoor.AddComponent<Renderer>();
        m.rightTrapdoor = Obj("RightTrapdoor");
        m.graphicSlider = Slider("Graphic_Slider");
        m.brightnessSlider = Slider("Brightness_Slider");
        m.sfxSlider = Slider("SFX_Slider");
        m.tvSlider = Slider("TV_Slider");
        m.topScoresPlayer1Icon = Obj("TopScoresPlayer1Icon");
        m.topScoresPlayer2Icon = Obj("TopScoresPlayer2Icon");
        m.yourScorePlayer1Icon = Obj("YourScorePlayer1Icon");
        m.yourScorePlayer2Icon = Obj("YourScorePlayer2Icon");
        m.panelClosing = Obj("PanelClosing");
        m.creditsText = Text("CreditsText");
        m.notificationBar = Obj("NotificationBar");
        // As a child of NotificationBar, this text is printed by Host.Print only while both it and
        // the bar are active.
        m.notificationText = Text("NotificationText", "", m.notificationBar);

        // The menu robot starts above the ground and falls onto it.
        var robot = Obj("Robot");
        robot.transform.position = new Vector3(0, 2, 0);
        robot.AddComponent<CharacterController>();
        // Transform.Find looks only at direct children, so the plugs sit right under the model.
        var model = Obj("Robot_model", robot);
        model.AddComponent<Animation>();
        Obj("plug_A", model).AddComponent<Renderer>();
        Obj("plug_B", model).AddComponent<Renderer>();
        robot.AddComponent<PlayerControl_MainMenu>().player_3Dmodel = model.transform;
    }

    static void Level() {
        Obj("Global").AddComponent<Common>();

        var bot = Obj("Bot");
        var model = Obj("Bot_model", bot);
        // PlayerControl.Start finds plug_B as a direct child of player_3Dmodel and hides its
        // renderer, so both this child and its Renderer are needed.
        Obj("plug_B", model).AddComponent<Renderer>();
        bot.AddComponent<PlayerControl>().player_3Dmodel = model.transform;
        var sfx = bot.AddComponent<Player_SfxControl>();
        sfx.footStepsSFX = bot.AddComponent<AudioSource>();
        sfx.botController = bot.AddComponent<CharacterController>();

        var point = Obj("PluginPoint");
        // PlayerControl.OnTriggerEnter takes the PluginPoint from the entering collider's object,
        // so the Collider and the PluginPoint share this object.
        point.AddComponent<Collider>();
        var p = point.AddComponent<PluginPoint>();
        p.neededEnergy = 100;
        p.numbers = Text("PluginPoint_numbers", "", point);
        p.exitDoor = Obj("ExitDoor");
        p.exitLight = Obj("ExitLight");
        p.exitLight.AddComponent<AudioSource>();
        p.exitParticles = Obj("ExitParticles").AddComponent<ParticleSystem>();

        var ragdoll = Obj("Ragdoll");
        ragdoll.transform.position = new Vector3(1, 2, 3);
        // The model is a child of the ragdoll at (1, 2, 3), so with a zero local position its
        // world position is also (1, 2, 3).
        ragdoll.AddComponent<RagdollControl>().robot_3Dmodel = Obj("Ragdoll_model", ragdoll).transform;
    }
}
