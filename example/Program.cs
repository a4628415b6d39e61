// Plays the engine's part: builds the shop and game scenes as the scenes would hold them, routes the
// player's taps, typed one per line, to the scripts' public methods, and runs the frames.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;

// Printed for any line that matches no case; that path also skips the frame step, so a mistyped
// command does not advance the game.
const string help = "shop: ad | buy N | next | back | play\n" +
    "game: fire | stop | weapon N | scope | reward | walk X Y | wait S";
Shop shop = Scenes.BuildShop();
Scenes.Game game = null;
// One frame before the first command runs Awake and Start on the shop, so the first printed line
// already shows what Start filled in.
Step();
for (string line; (line = Console.ReadLine()) != null; ) {
    var a = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    // The second word as an index from 0 to 3, or -1 otherwise; "buy 7" gives -1, its guarded case
    // fails and the help text is shown.
    int n = a.Length > 1 && int.TryParse(a[1], out int k) && k >= 0 && k < 4 ? k : -1;
    var p = game?.player;
    // Matches on scene, first word and word count together, so a game command typed in the shop
    // falls to the default, and an empty line (first word null) does too.
    switch ((shop != null, a.FirstOrDefault(), a.Length)) {
        case (true, "ad", 1): shop.AddCoins(); break;
        case (true, "buy", 2) when n >= 0: shop.Buyweapon(n); break;
        case (true, "next", 1): shop.NextMesh(); break;
        case (true, "back", 1): shop.BackMesh(); break;
        case (true, "play", 1):
            // Every shop object is removed first so that none of them gets Update during game
            // frames; clearing shop then routes later commands to the game cases.
            Engine.Unload();
            shop = null;
            game = Scenes.BuildGame();
            break;
        case (false, "fire", 1): p.IsFire(true); break;
        case (false, "stop", 1): p.IsFire(false); break;
        case (false, "weapon", 2) when n >= 0: p.SetWeaponPlayer(n); break;
        // Called only while the button object is active, as a hidden button cannot be tapped.
        case (false, "scope", 1): if (p.scopeBtn.activeSelf) p.Scope(); break;
        case (false, "reward", 1): if (p.btnReward.activeSelf) p.HealthReward(); break;
        case (false, "walk", 3) when float.TryParse(a[1], out float x) && float.TryParse(a[2], out float y):
            // The axes stay at these values until the next walk command, so the stick is held
            // across later frames.
            CrossPlatformInputManager.SetAxis("Horizontal", x);
            CrossPlatformInputManager.SetAxis("Vertical", y);
            break;
        // Runs the rounded number of frames for S seconds; the Step after the switch adds one
        // more.
        case (false, "wait", 2) when float.TryParse(a[1], out float s): Scenes.Run(s); break;
        default: Console.WriteLine(help); continue;
    }
    // Every accepted command advances exactly one frame and prints one screen line.
    Step();
}

void Step() {
    Engine.Frame(Scenes.Frame);
    Console.WriteLine(Scenes.Show(shop, game));
}

/// <summary>
/// The scenes, built as objects with plain values; art is an empty GameObject.
/// </summary>
public static class Scenes {
    public class Game {
        public Player player;
        public Bot bot;
        public GameManager manager;
    }

    public const float Frame = 1f / 60;

    public static void Run(float seconds) {
        // The count is Math.Round(seconds / Frame): 0.5 s gives 30 frames, 0.05 s gives 3; a
        // midpoint rounds to the even count.
        for (int i = 0; i < Math.Round(seconds / Frame); i++) {
            Engine.Frame(Frame);
        }
    }

    public static Shop BuildShop() {
        var shop = new GameObject("Shop").AddComponent<Shop>();
        shop.txtBullets = Ui<Text>(4);
        shop.coinTxt = Ui<Text>(1)[0];
        shop.mesh = new GameObject("Meshes");
        for (int i = 0; i < 3; i++) {
            var m = new GameObject("Mesh" + i);
            // Parenting keeps the meshes in order as children, which Shown reads by index.
            m.transform.parent = shop.mesh.transform;
            m.SetActive(i == 0);
        }
        return shop;
    }

    public static Game BuildGame() {
        var go = new GameObject("Player") { tag = "Player" };
        go.AddComponent<Collider>().radius = 1;
        var p = go.AddComponent<Player>();
        p.anim = go.AddComponent<Animator>();
        p.cam = new GameObject("Camera").AddComponent<Camera>();
        // The camera sits at y 0.5 on the player, level with the bot at (0, 0.5, 20).
        p.cam.transform.position = new Vector3(0, 0.5f, 0);
        p.hands = new GameObject("Hands").transform;
        p.dx = 0.5f;
        p.maxHealth = 100;
        p.imgHealth = Ui<Image>(1)[0];
        p.redScreen = Ui<Image>(1)[0];
        // Alpha 0 keeps the red overlay invisible until damage raises it.
        p.redScreen.color = new Color(1, 0, 0, 0);
        p.bulletText = Ui<Text>(4);
        p.weaponsOutline = Ui<Outline>(4);
        Array.ForEach(p.weaponsOutline, o => o.enabled = false);
        p.scopeBtn = new GameObject("Scope");
        p.btnReward = new GameObject("Reward");
        // Tuples are (delay, force, distance, bullets, distortion). The muzzle lies about 0.66
        // from the player's centre, inside its radius-1 sphere, and Physics.Raycast skips a
        // collider the ray starts inside.
        p.weaponC = Arm(go, true, new Vector3(0.3f, 0.3f, 0.5f),
            (0.2f, 10, 100, 30, 0.2f), (0.1f, 5, 60, 60, 0.5f), (1, 50, 200, 5, 0), (0.8f, 40, 30, 4, 0.5f));

        var gm = new GameObject("GameManager").AddComponent<GameManager>();
        gm.player = p;
        gm.losePanel = new GameObject("Lose");
        gm.losePanel.SetActive(false);
        gm.buttons = Enumerable.Range(0, 3).Select(i => {
            var b = new GameObject("Button" + i).AddComponent<TweenShowBtn>();
            b.index = i;
            return b;
        }).ToArray();

        var bo = new GameObject("Bot") { tag = "Bot" };
        bo.transform.position = new Vector3(0, 0.5f, 20);
        bo.AddComponent<Collider>().radius = 1;
        var bot = bo.AddComponent<Bot>();
        bot.health = 200;
        bot.player = go.transform;
        // The bot's muzzle is 1.5 ahead of its centre toward the player, outside its own radius-1
        // sphere.
        bot.weaponC = Arm(bo, false, new Vector3(0, 0.5f, 18.5f), (0.5f, 5, 100, 1000, 0.5f));
        return new Game { player = p, bot = bot, manager = gm };
    }

    static WeaponController Arm(GameObject owner, bool isPlayer, Vector3 muzzle,
            params (float delay, float force, float distance, int bullets, float distortion)[] specs) {
        var wc = owner.AddComponent<WeaponController>();
        wc.isPlayer = isPlayer;
        wc.weaponsPrefab = specs.Select(s => {
            var w = new GameObject("Weapon").AddComponent<Weapon>();
            (w.delayFire, w.force, w.distance, w.bullets, w.distortion) = s;
            w.mesh = new GameObject("Mesh");
            w.mesh.SetActive(false);
            w.pointFire = new GameObject("Muzzle").transform;
            w.pointFire.position = muzzle;
            w.fireSource = w.gameObject.AddComponent<AudioSource>();
            w.fireSource.clip = new AudioClip();
            w.trailPrefab = new GameObject("Trail");
            w.trailPrefab.AddComponent<Trail>();
            // The prefab is inactive, so it never gets Update and its collider-free trail is never
            // found; copies made by Instantiate start active.
            w.trailPrefab.SetActive(false);
            w.effectFire = new GameObject("Flash");
            w.effectFire.SetActive(false);
            return w.gameObject;
        }).ToArray();
        return wc;
    }

    /// <summary>
    /// Makes count new objects, each named after T and holding one T.
    /// </summary>
    static T[] Ui<T>(int count) where T : Component, new() =>
        Enumerable.Range(0, count).Select(i => new GameObject(typeof(T).Name).AddComponent<T>()).ToArray();

    /// <summary>
    /// One line of what the screen shows.
    /// </summary>
    public static string Show(Shop shop, Game game) {
        if (shop != null) {
            return $"coins {shop.coinTxt.text} | ammo {Texts(shop.txtBullets)} | mesh {string.Join(" ", Shown(shop))}";
        }
        var p = game.player;
        var v = p.anim.values;
        // While the lose panel is shown, each button's x scale is printed so its pop-in can be
        // followed.
        var lose = game.manager.losePanel.activeSelf
            ? "shown, buttons " + string.Join(" ", game.manager.buttons.Select(b => b.transform.localScale.x.ToString("0.00")))
            : "hidden";
        // An outline index of -1 means none is enabled; walk reads false until the animator has
        // been given a Walk value.
        return $"health {p.imgHealth.fillAmount:0.00} red {p.redScreen.color.a:0.00} | ammo {Texts(p.bulletText)}" +
            $" | weapon {v["weapon_id"]} outline {Array.FindIndex(p.weaponsOutline, o => o.enabled)} | fov {p.cam.fieldOfView:0.0}" +
            $" | scope {On(p.scopeBtn)} reward {On(p.btnReward)} | walk {v.GetValueOrDefault("Walk", false)}" +
            $" | bot {(game.bot ? game.bot.health.ToString() : "gone")} | lose {lose}";
    }

    /// <summary>
    /// Indices of the active children among the first three meshes, in order.
    /// </summary>
    public static int[] Shown(Shop shop) =>
        Enumerable.Range(0, 3).Where(i => shop.mesh.transform.GetChild(i).gameObject.activeSelf).ToArray();

    public static string Texts(Text[] texts) => string.Join(" ", texts.Select(t => t.text));

    static string On(GameObject button) => button.activeSelf ? "shown" : "hidden";
}
