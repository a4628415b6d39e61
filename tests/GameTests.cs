/*
 * Drives the shop and game scenes built by Scenes through the same public methods the host's
 * commands call, stepping frames with Engine.Frame and Scenes.Run and reading the results back
 * from the UI objects, animator values, PlayerPrefs and the bot's health. All engine, prefs, ad
 * and input state is static, so the constructor resets it before each test and tests run one at a
 * time. Time checks bracket an event between two waits, for example a weapon mesh still hidden
 * after 0.6 s and shown after 0.8 s.
 */
using System.Linq;
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The shop and game driven through the scenes the example builds, by the methods its commands call.
/// </summary>
public class GameTests {
    /// <summary>
    /// Resets every static store the scenes read: engine objects and coroutines, saved ints, the ad
    /// outcome and the vertical stick axis.
    /// </summary>
    public GameTests() {
        Engine.Unload();
        PlayerPrefs.DeleteAll();
        Ads.Instance.rewarded = true;
        CrossPlatformInputManager.SetAxis("Vertical", 0);
    }

    static Shop OpenShop() {
        var shop = Scenes.BuildShop();
        // One frame runs Start, which fills the coin and ammo texts.
        Engine.Frame(Scenes.Frame);
        return shop;
    }

    // The game once the first weapon is drawn and ready; the bot fires only if asked.
    static Scenes.Game Play(bool botFires = false) {
        var game = Scenes.BuildGame();
        // A disabled bot gets neither Start nor Update in this engine, so it never fires.
        game.bot.enabled = botFires;
        // 1.8 s is 108 frames, enough for the first weapon to be drawn and ready.
        Scenes.Run(1.8f);
        return game;
    }

    static GameObject Mesh(Player p, int id) => ((Weapon)p.weaponC.weapons[id]).mesh;

    /// <summary>
    /// Active objects with this name, for counting trail and flash copies.
    /// </summary>
    static GameObject[] Live(string name) => Engine.objects.Where(o => o.activeSelf && o.name == name).ToArray();

    [Fact]
    public void ShopShowsCoinsAndSavedAmmoAndTopsUpWeapon0() {
        PlayerPrefs.SetInt("coins", 70);
        PlayerPrefs.SetInt("bullets2", 5);
        var shop = OpenShop();
        Assert.Equal("70", shop.coinTxt.text);
        // The saved five for weapon 2 shows; weapon 0 shows 16 though nothing was saved for it.
        Assert.Equal("16 0 5 0", Scenes.Texts(shop.txtBullets));
    }

    [Fact]
    public void AdGivesCoinsOnlyWhenRewarded() {
        var shop = OpenShop();
        shop.AddCoins();
        Assert.Equal("100", shop.coinTxt.text);
        Ads.Instance.rewarded = false;
        // A second ad that is not watched to the end leaves the coins at 100.
        shop.AddCoins();
        Assert.Equal("100", shop.coinTxt.text);
    }

    [Fact]
    public void PacksCost50AndSaveTheirAmmoAndNeed50Coins() {
        PlayerPrefs.SetInt("coins", 240);
        var shop = OpenShop();
        for (int i = 0; i < 4; i++) {
            shop.Buyweapon(i);
        }
        // Four packs at 50 each take 240 down to 40.
        Assert.Equal("40", shop.coinTxt.text);
        Assert.Equal("28 24 6 4", Scenes.Texts(shop.txtBullets));
        Assert.Equal(24, PlayerPrefs.GetInt("bullets1", 0));
        // 40 coins are below the price, so nothing changes.
        shop.Buyweapon(1);
        Assert.Equal("40", shop.coinTxt.text);
        Assert.Equal("28 24 6 4", Scenes.Texts(shop.txtBullets));
    }

    [Fact]
    public void MeshesWrapAtBothEnds() {
        var shop = OpenShop();
        // Back from mesh 0 wraps to 2, then next from 2 wraps to 0.
        shop.BackMesh();
        Assert.Equal(new[] { 2 }, Scenes.Shown(shop));
        shop.NextMesh();
        Assert.Equal(new[] { 0 }, Scenes.Shown(shop));
        shop.BackMesh();
        Assert.Equal(new[] { 2 }, Scenes.Shown(shop));
    }

    [Fact]
    public void StartAddsSavedAmmoAndDrawsWeapon0AfterTheDelay() {
        PlayerPrefs.SetInt("bullets1", 24);
        var p = Scenes.BuildGame().player;
        Scenes.Run(0.6f);
        // Weapon 1 shows 84: the saved 24 plus the 60 it starts with.
        Assert.Equal("30 84 5 4", Scenes.Texts(p.bulletText));
        Assert.Equal(0, p.anim.values["weapon_id"]);
        // At 0.6 s the mesh is still hidden; by 0.8 s it is shown.
        Assert.False(Mesh(p, 0).activeSelf);
        Scenes.Run(0.2f);
        Assert.True(Mesh(p, 0).activeSelf);
    }

    [Fact]
    public void FireHitsTheBotWithAnimationSoundTrailAndFlash() {
        var game = Play();
        var p = game.player;
        var w = (Weapon)p.weaponC.curweapon;
        p.IsFire(true);
        Engine.Frame(Scenes.Frame);
        Assert.Equal("29", p.bulletText[0].text);
        // The bot loses 10, the force of weapon 0.
        Assert.Equal(190, game.bot.health);
        Assert.True(game.bot.killPlayer);
        Assert.Equal(1, p.anim.values["Fire"]);
        Assert.Equal(1, w.fireSource.plays);
        var trail = Live("Trail").Single();
        Assert.Single(Live("Flash"));
        Scenes.Run(0.05f);
        // After three frames the trail copy has moved past the muzzle toward the bot.
        Assert.True(trail.transform.position.z > w.pointFire.position.z);
        Scenes.Run(0.95f);
        p.IsFire(false);
        Scenes.Run(0.3f);
        // About one second of holding fire leaves 25 of 30 bullets; after release the trail and
        // flash copies are gone.
        Assert.Equal("25", p.bulletText[0].text);
        Assert.Empty(Live("Trail"));
        Assert.Empty(Live("Flash"));
    }

    [Fact]
    public void NoAmmoNoShot() {
        var game = Play();
        var w = (Weapon)game.player.weaponC.curweapon;
        // With an empty magazine, holding fire for 0.5 s neither damages the bot nor plays a
        // sound.
        w.bullets = 0;
        game.player.IsFire(true);
        Scenes.Run(0.5f);
        Assert.Equal(200, game.bot.health);
        Assert.Equal(0, w.fireSource.plays);
    }

    [Fact]
    public void Weapon1ShakesTheHandsInsteadOfFire() {
        var p = Play().player;
        p.SetWeaponPlayer(1);
        // The full wait lets the switch to weapon 1 finish before firing.
        Scenes.Run(1.8f);
        var hands = p.hands.position;
        p.IsFire(true);
        Engine.Frame(Scenes.Frame);
        Assert.NotEqual(hands, p.hands.position);
        Assert.False(p.anim.values.ContainsKey("Fire"));
    }

    [Fact]
    public void SwitchSwapsAfterDelayBlocksFiringAndIgnoresTaps() {
        var game = Play();
        var p = game.player;
        p.Scope();
        Scenes.Run(0.5f);
        p.SetWeaponPlayer(2);
        // The second tap comes during the switch and is ignored, so weapon 2 stays selected.
        p.SetWeaponPlayer(3);
        Assert.Equal(2, p.anim.values["weapon_id"]);
        Assert.True(p.weaponsOutline[2].enabled);
        Assert.False(p.weaponsOutline[0].enabled);
        Assert.True(p.scopeBtn.activeSelf);
        p.IsFire(true);
        // The mesh of weapon 2 appears between 0.65 s and 0.75 s after the tap, and the scope is
        // undone by then.
        Scenes.Run(0.65f);
        Assert.False(Mesh(p, 2).activeSelf);
        Scenes.Run(0.1f);
        Assert.True(Mesh(p, 2).activeSelf);
        Assert.False(Mesh(p, 0).activeSelf);
        Assert.True(p.cam.fieldOfView > 55);
        Scenes.Run(0.8f);
        Assert.Equal(200, game.bot.health);
        Scenes.Run(0.2f);
        // Held fire hits for 50, the force of weapon 2, once its one-second delay has passed.
        Assert.Equal(150, game.bot.health);
        p.SetWeaponPlayer(0);
        Assert.False(p.scopeBtn.activeSelf);
    }

    [Fact]
    public void ScopeZoomsFrom60To20AndBack() {
        var p = Play().player;
        p.Scope();
        Scenes.Run(0.5f);
        // The zoom eases the field of view from 60 toward 20; after 0.5 s it lies within 4 of the
        // target.
        Assert.InRange(p.cam.fieldOfView, 20, 24);
        p.Scope();
        Scenes.Run(0.5f);
        Assert.InRange(p.cam.fieldOfView, 56, 60);
    }

    [Fact]
    public void BotShotsLowerHealthFlashRedAndShowReward() {
        var p = Scenes.BuildGame().player;
        // With the bot enabled it fires within two frames.
        Scenes.Run(2 * Scenes.Frame);
        Assert.True(p.imgHealth.fillAmount < 1);
        Assert.True(p.redScreen.color.a > 0);
        Assert.False(p.btnReward.activeSelf);
        Scenes.Run(3.5f);
        // 3.5 s of bot hits at 5 each take health below 70, which shows the reward button.
        Assert.True(p.btnReward.activeSelf);
    }

    [Fact]
    public void RewardButtonShowsOnlyBelow70Percent() {
        var p = Play().player;
        p.TakeDamage(30);
        // 30 damage leaves exactly 70 of 100, which does not show the button; one more does.
        Assert.False(p.btnReward.activeSelf);
        p.TakeDamage(1);
        Assert.True(p.btnReward.activeSelf);
    }

    [Fact]
    public void DeathShowsLosePanelHalfASecondLaterAndPopsItsButtons() {
        var game = Play();
        var buttons = game.manager.buttons;
        game.player.TakeDamage(99.95f);
        Scenes.Run(0.45f);
        // The lose panel is still hidden at 0.45 s and shown by 0.55 s.
        Assert.False(game.manager.losePanel.activeSelf);
        Scenes.Run(0.1f);
        Assert.True(game.manager.losePanel.activeSelf);
        // The hidden button gets no Update, so its tween stalls at 0.1 while the other two reach
        // 1.
        buttons[1].gameObject.SetActive(false);
        Scenes.Run(0.25f);
        // Button 0 is larger than button 2 at 0.25 s because the buttons pop in one after another.
        Assert.True(buttons[0].transform.localScale.x > buttons[2].transform.localScale.x);
        buttons[1].gameObject.SetActive(true);
        Scenes.Run(1);
        Assert.Equal(new[] { 1f, 0.1f, 1f }, buttons.Select(b => (float)System.Math.Round(b.transform.localScale.x, 3)));
    }

    [Fact]
    public void RewardHealsFullyAndKeepsTheButtonHiddenFor15Seconds() {
        var p = Play().player;
        p.TakeDamage(40);
        Ads.Instance.rewarded = false;
        // An ad not watched to the end neither heals nor hides the button.
        p.HealthReward();
        Assert.True(p.btnReward.activeSelf);
        Ads.Instance.rewarded = true;
        p.HealthReward();
        Assert.Equal(1, p.imgHealth.fillAmount);
        Assert.False(p.btnReward.activeSelf);
        p.TakeDamage(40);
        Assert.False(p.btnReward.activeSelf);
        p.IsFire(true);
        // Firing across the 15 s keeps frames running; at 14.8 s damage still does not show the
        // button, by 15.1 s it does.
        Scenes.Run(14.8f);
        p.TakeDamage(1);
        Assert.False(p.btnReward.activeSelf);
        Scenes.Run(0.3f);
        p.TakeDamage(1);
        Assert.True(p.btnReward.activeSelf);
    }

    [Fact]
    public void StickInputSetsWalk() {
        var p = Play().player;
        // A negative vertical value also counts as walking.
        CrossPlatformInputManager.SetAxis("Vertical", -0.3f);
        Engine.Frame(Scenes.Frame);
        Assert.Equal(true, p.anim.values["Walk"]);
        CrossPlatformInputManager.SetAxis("Vertical", 0);
        Engine.Frame(Scenes.Frame);
        Assert.Equal(false, p.anim.values["Walk"]);
    }
}
