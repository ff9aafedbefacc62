using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class LevelTests : HostTest {
    static string Counter => Text("PluginPoint_numbers");
    static bool PlugShown => Get<Renderer>("plug_B").enabled;
    static int Energy => int.Parse(Counter.Substring(0, 3));

    [Fact]
    public void The_bot_charges_the_plugin_point_after_0_5_s_and_a_full_point_opens_the_exit_once() {
        Load("Level_01");
        Assert.Equal(("000 / 100", false), (Counter, PlugShown));
        Act("OnTriggerEnter:PluginPoint", 0.46f);
        Assert.Equal(("000 / 100", false), (Counter, PlugShown));
        Host.Run(1);
        Assert.Matches(new Regex("^0[0-9][1-9] / 100$"), Counter);
        Assert.True(PlugShown);

        Act("OnTriggerExit:PluginPoint", 1);
        var charged = Counter;
        Host.Run(1);
        Assert.Equal((charged, false), (Counter, PlugShown));
        Act("OnTriggerEnter:PluginPoint", 0.46f);
        Assert.Equal(charged, Counter);
        Host.Run(0.2f);
        Assert.True(Energy > int.Parse(charged.Substring(0, 3)));

        Host.Run(10);
        var numbers = GameObject.Find("PluginPoint_numbers");
        Assert.Equal("100 / 100", Counter);
        Assert.Equal(2.6f, GameObject.Find("ExitDoor").transform.localPosition.y);
        Assert.True(GameObject.Find("ExitLight").activeSelf);
        Assert.Equal(1f, GameObject.Find("ExitLight").transform.localScale.y);
        Assert.True(Get<AudioSource>("ExitLight").isPlaying && Get<ParticleSystem>("ExitParticles").isPlaying);
        var shown = numbers.activeSelf;
        Host.Run(0.5f);
        Assert.NotEqual(shown, numbers.activeSelf);
        Host.Run(0.5f);
        Assert.Equal(shown, numbers.activeSelf);
    }

    [Fact]
    public void The_ragdoll_is_kept_on_the_plane() {
        Load("Level_01");
        Assert.Equal(new Vector3(1, 2, 0), Position("Ragdoll"));
    }

    [Fact]
    public void A_footstep_plays_the_step_sound_on_the_ground_and_only_stops_it_in_the_air() {
        Load("Level_01");
        var bot = GameObject.Find("Bot").GetComponent<CharacterController>();
        var sound = Get<AudioSource>("Bot");
        bot.Move(new Vector3(0, -1, 0));
        Act("PlayFootstep");
        Assert.True(sound.isPlaying);
        bot.Move(new Vector3(0, 1, 0));
        Act("PlayFootstep");
        Assert.False(sound.isPlaying);
    }
}
