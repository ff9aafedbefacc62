using System.Linq;
using Scoreoid;
using UnityEngine;
using Xunit;

public class ScoresTests : HostTest {
    static readonly Notification[] none = new Notification[0];

    [Fact]
    public void The_menu_scrolls_the_servers_Start_Demo_notification() {
        Serve(new[] { new Notification("Start_Demo", "News from the server - new levels soon") });
        Load("Main_Menu");
        AssertScrolls("News from the server - new levels soon", Text("NotificationText"));
    }

    [Fact]
    public void Without_that_title_on_the_server_the_notification_bar_is_hidden() {
        Serve(new[] { new Notification("Other", "Not for the start") });
        Load("Main_Menu");
        Assert.False(GameObject.Find("NotificationBar").activeSelf);
    }

    [Fact]
    public void The_selected_level_shows_its_three_lowest_scores_and_the_own_best_and_is_asked_once() {
        Serve(none, S("ann", 200, "13"), S("ben", 95, "13"), S("cat", 130, "13"), S("dan", 61, "13"), S("eve", 10, "23"));
        PlayerPrefs.SetInt("currentLevel", 3);
        PlayerPrefs.SetInt("Level_03_bestScore1P", 125);
        PlayerPrefs.SetString("Level_03_bestScoreName1P", "ME");
        Load("Main_Menu");
        Assert.Equal(new[] { "01:01 - DAN", "01:35 - BEN", "02:10 - CAT", "02:05 - ME" },
            new[] { Text("topScore1"), Text("topScore2"), Text("topScore3"), Text("topScoreYOU") });

        StopServer();
        Act("ConfirmLevelSelection:lock_02");
        Assert.Equal("NO DATA", Text("topScore1"));
        Act("ConfirmLevelSelection:lock_03");
        Assert.Equal("01:01 - DAN", Text("topScore1"));
    }

    [Fact]
    public void A_level_with_fewer_than_three_scores_shows_NO_DATA_for_the_missing_ranks() {
        Serve(none, S("ann", 42, "11"));
        Load("Main_Menu");
        Assert.Equal(new[] { "00:42 - ANN", "NO DATA", "NO DATA" }, new[] { Text("topScore1"), Text("topScore2"), Text("topScore3") });
    }

    [Fact]
    public void An_offline_score_stays_while_the_server_is_down_and_is_sent_once_it_is_up() {
        PlayerPrefs.SetInt("currentLevel", 2);
        PlayerPrefs.SetInt("Level_02_offlineScore1P", 50);
        PlayerPrefs.SetString("Level_02_bestScoreName1P", "ZED");
        Load("Main_Menu");
        Assert.True(PlayerPrefs.HasKey("Level_02_offlineScore1P"));

        Serve(none);
        Load("Main_Menu");
        Assert.False(PlayerPrefs.HasKey("Level_02_offlineScore1P"));
        Assert.Equal("00:50 - ZED", Text("topScore1"));
    }

    [Fact]
    public void ScoresCleanup_logs_levels_11_to_128_then_21_to_228_and_stops() {
        Serve(none, S("ann", 30, "11"), S("ben", 20, "11"), S("cat", 99, "228"));
        Load("ScoresCleanup");
        Host.Run(2);
        var levels = log.ToString().Split('\n').Where(l => l.StartsWith("Level ")).Select(l => l.Trim()).ToList();
        Assert.Equal(56, levels.Count);
        Assert.Equal(new[] { "Level 11", "Level 12" }, levels.Take(2));
        Assert.Equal(new[] { "Level 128", "Level 21" }, levels.Skip(27).Take(2));
        Assert.Equal("Level 228", levels.Last());
        Assert.Contains("Level 11\n      1- BEN[20]\n      2- ANN[30]\nLevel 12\n", log.ToString().Replace("\r", ""));
        Assert.Contains("Level 228\n      1- CAT[99]\n", log.ToString().Replace("\r", ""));
    }

    [Fact]
    public void DeletePlayer_removes_the_player_and_a_failed_delete_logs_nothing() {
        Serve(none, S("ann", 30, "11"));
        Load("ScoresCleanup");
        Act("DeletePlayer:ann");
        Assert.Contains("Player (ann) successfully deleted from SCOREOID server", log.ToString());
        Act("DeletePlayer:ann");
        Assert.Single(log.ToString().Split('\n'), l => l.StartsWith("Player (ann)"));
    }
}
