using System.Linq;
using UnityEngine;
using Xunit;

public class StoreTests : HostTest {
    /// <summary>Loads the menu (its Update asks the store for the price once) and puts the unlock product
    /// that GetPrice names in the store's catalogue.</summary>
    static string LoadWithPrice(int cents) {
        Load("Main_Menu");
        var unlock = OuyaSDK.asked.Single();
        OuyaSDK.catalogue[unlock] = cents;
        Act("GetPrice");
        return unlock;
    }

    [Fact]
    public void The_buy_button_shows_the_price_asked_once_and_plain_BUY_on_failure_or_cancel() {
        LoadWithPrice(499);
        Assert.Equal("BUY ($4.99)", Text("BUY_text"));
        OuyaSDK.answer = "failure";
        Act("GetPrice");
        Assert.Equal("BUY", Text("BUY_text"));
        OuyaSDK.answer = null;
        Act("GetPrice");
        OuyaSDK.answer = "cancel";
        Act("GetPrice");
        Assert.Equal("BUY", Text("BUY_text"));
    }

    [Fact]
    public void GoToBuy_opens_the_download_page() {
        Load("Main_Menu");
        Act("GoToBuy");
        Assert.Contains("OpenURL: http://www.game-studio.example/games/", log.ToString());
    }

    [Fact]
    public void An_unpaid_or_cancelled_purchase_shows_its_notice_and_the_game_stays_a_demo() {
        var unlock = LoadWithPrice(499);
        OuyaSDK.requestPurchase(new OuyaSDK.Purchasable(unlock));
        Host.Run(2);
        AssertScrolls("There's been a problem while attempting to purchase", Text("NotificationText"));
        Assert.NotEqual("FULL", PlayerPrefs.GetString("gameVersion"));
        Assert.True(GameObject.Find("BUY").activeSelf);
        OuyaSDK.answer = "cancel";
        OuyaSDK.requestPurchase(new OuyaSDK.Purchasable(unlock));
        Host.Run(2);
        AssertScrolls("Purchase has been cancelled", Text("NotificationText"));
        Assert.NotEqual("FULL", PlayerPrefs.GetString("gameVersion"));
    }

    [Fact]
    public void A_paid_purchase_unlocks_the_full_game_now_and_at_the_next_start() {
        PlayerPrefs.SetInt("currentLevel", 3);
        var unlock = LoadWithPrice(499);
        OuyaSDK.answer = "paid";
        OuyaSDK.requestPurchase(new OuyaSDK.Purchasable(unlock));
        Host.Run(2);
        Assert.Equal("FULL", PlayerPrefs.GetString("gameVersion"));
        Assert.False(GameObject.Find("BUY").activeSelf);
        Assert.Equal(-1.2f, Position("PLAY").y, 4);
        Assert.Equal(0.1f, Position("CONF").y, 4);
        Assert.False(Get<Renderer>("lock_04").enabled);
        Assert.Equal((Position("lock_04"), "PLAY"), (Position("LevelSelector"), UICamera.selectedObject.name));
        AssertScrolls("Thank you very much for your purchase!!", Text("NotificationText"));
        Assert.Contains("GA business event PURCHASE:BUY_FULL_GAME USD 499", log.ToString());

        PlayerPrefs.SetInt("currentLevel", 6);
        Load("Main_Menu");
        AssertScrolls("Welcome back to", Text("NotificationText"));
        Assert.False(GameObject.Find("BUY").activeSelf);
        Assert.Equal(Position("lock_06"), Position("LevelSelector"));
    }
}
