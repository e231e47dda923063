/*
 * Builds game scenes for xunit tests by creating GameObjects with their components and filling
 * their fields through chained Set calls by field name, then advances time by calling Host.Frame
 * with a fixed 0.02 s step. Reset should run before each scene is built, because Level and the
 * makers only add objects and the static player and camera fields keep pointing at the latest
 * ones. The assembly attribute turns off parallel test runs, since every test shares Host's static
 * state and these static fields. Play advances a set number of frames, while PlayUntil also lets
 * wall-clock time pass for delays the scripts await.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Builds scenes in code, as Unity loads them, and plays their frames on the engine stand-in.
/// </summary>
static class Scene
{
    /// <summary>
    /// Layers are used as bit positions, so 1 &lt;&lt; PlayerLayer is mask 8, 1 &lt;&lt;
    /// GroundLayer is 64 and 1 &lt;&lt; WallLayer is 128.
    /// </summary>
    public const int PlayerLayer = 3, GroundLayer = 6, WallLayer = 7;
    /// <summary>
    /// Two separate sprite instances, so Hearts can tell a full heart from an empty one by
    /// comparing with Full.
    /// </summary>
    public static readonly Sprite Full = new Sprite(), Empty = new Sprite();
    public static GameObject player, checkpointAnimation;
    public static Camera mainCamera, wallsCamera;

    public static void Reset()
    {
        Host.Reset();
        // A new Guid in "N" format gives 32 hex digits with no dashes, so each Reset points saving
        // at a folder no earlier test wrote to.
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "scripts-tests", Guid.NewGuid().ToString("N"));
    }

    public static GameObject Make(string name, float x, float y, params Type[] types)
    {
        var go = new GameObject(name, types);
        go.transform.position = new Vector3(x, y, 0);
        return go;
    }

    public static T Make<T>(float x, float y, params Type[] types) where T : Component
        => Make(typeof(T).Name, x, y, types.Prepend(typeof(T)).ToArray()).GetComponent<T>();

    public static BoxCollider2D Box(string name, float x, float y, float width, float height, bool trigger = false, int layer = 0)
    {
        // The box is centred on x, y with the given full width and height.
        var box = Make<BoxCollider2D>(x, y);
        box.name = name;
        box.size = new Vector2(width, height);
        box.isTrigger = trigger;
        box.gameObject.layer = layer;
        return box;
    }

    /// <summary>
    /// The player at x on wide ground whose top is y 0 (unless left out), the main and walls cameras
    /// following it, and the managers the scripts reach through their Instance, with what they copy.
    /// </summary>
    public static void Level(float x = 0, float y = 0.5f, bool ground = true)
    {
        // The player, main camera and checkpoint manager get the distinct SaveableTransform ids 1,
        // 2 and 3.
        player = Make("Player", x, y, typeof(PlayerController), typeof(Damageable), typeof(Rigidbody2D), typeof(CapsuleCollider2D), typeof(SaveableTransform));
        player.tag = "Player";
        player.layer = PlayerLayer;
        player.GetComponent<SaveableTransform>().Set("id", 1);
        // Centred at y -0.5 with height 1, the ground's top is y 0 and it spans x -50 to 50, so a
        // player at y 0.5 starts on it.
        if (ground) Box("Ground", 0, -0.5f, 100, 1, false, GroundLayer);

        wallsCamera = Make<Camera>(0, 0);
        mainCamera = Make<Camera>(0, 0, typeof(CameraController), typeof(SaveableTransform));
        mainCamera.gameObject.tag = "MainCamera";
        mainCamera.GetComponent<SaveableTransform>().Set("id", 2);
        // An offset of (0, 1, -10) keeps the camera one unit above its target and 10 units back
        // along z.
        mainCamera.GetComponent<CameraController>().Set("target", player.transform).Set("playerTarget", player.transform)
            .Set("renderWallsPixelatedCamera", wallsCamera).Set("speed", 5f).Set("offset", new Vector3(0, 1, -10));

        // These bars are handed to the managers as prefabs; the health bar lives 0.2 s and the
        // suspect bar 5 s.
        var healthBar = Make<HealthBar>(0, 0, typeof(Slider));
        healthBar.Set("slider", healthBar.GetComponent<Slider>()).Set("lifeDuration", 0.2f);
        var suspectBar = Make<SuspectBar>(0, 0, typeof(Slider));
        // The cast below needs this child's transform to be the RectTransform component it was
        // created with.
        var fill = new GameObject("Fill", typeof(RectTransform), typeof(Image));
        fill.transform.SetParent(suspectBar.transform);
        suspectBar.GetComponent<Slider>().fillRect = (RectTransform)fill.transform;
        suspectBar.Set("slider", suspectBar.GetComponent<Slider>()).Set("lifeDuration", 5f);
        var bubble = Make<DialogueUI>(0, 0, typeof(TMP_Text), typeof(TMP_Text));
        // The first TMP_Text becomes the title and the second the content.
        bubble.Set("title", bubble.GetComponents<TMP_Text>()[0]).Set("content", bubble.GetComponents<TMP_Text>()[1]);
        var hearts = Make<PlayerHealthBar>(0, 0).Set("fullHearth", Full).Set("emptyHearth", Empty);
        // Five heart images at x 0 to 4; Hearts counts those whose sprite is Full.
        for (int i = 0; i < 5; i++)
        {
            hearts.hearts.Add(Make<Image>(i, 0));
        }

        Make<HealthBarManager>(0, 0).Set("healthBarPrefab", healthBar.gameObject).Set("healthBarPlayer", hearts);
        Make<SuspectBarManager>(0, 0).suspectBarPrefab = suspectBar.gameObject;
        Make<DialogueManager>(0, 0).Set("dialoguePrefab", bubble).dialogueSound = new AudioClip { name = "blip" };
        Make<SavingSystem>(0, 0);
        Make<HitstopManager>(0, 0);
        checkpointAnimation = Make("Checkpoint animation", 0, 0);
        // Starts inactive and is handed to the CheckpointManager as its checkPointAnim.
        checkpointAnimation.SetActive(false);
        Make<CheckpointManager>(0, 0, typeof(SaveableTransform)).Set("checkPointAnim", checkpointAnimation)
            .GetComponent<SaveableTransform>().Set("id", 3);
    }

    public static void Play(int frames)
    {
        for (int i = 0; i < frames; i++)
        {
            // Each frame is 0.02 s of game time, so Play(50) advances one second.
            Host.Frame(0.02f);
        }
    }

    /// <summary>
    /// Plays frames until done holds, giving the scripts' awaited delays real time to pass.
    /// </summary>
    public static bool PlayUntil(Func<bool> done, int milliseconds = 3000)
    {
        var watch = Stopwatch.StartNew();
        while (!done())
        {
            // done is checked before each frame, so it returns true at once if already met, and
            // false once the limit passes.
            if (watch.ElapsedMilliseconds > milliseconds) return false;
            Host.Frame(0.02f);
            // The 1 ms sleep lets real time pass for delays that are not driven by frames.
            Thread.Sleep(1);
        }
        return true;
    }

    public static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.01f)
        => Assert.True(Vector3.Distance(expected, actual) <= tolerance, $"expected {expected}, got {actual}");

    /// <summary>
    /// Takes the first PlayerHealthBar found; indexing [0] fails if the scene has none.
    /// </summary>
    public static int Hearts() => Object.FindObjectsByType<PlayerHealthBar>(FindObjectsSortMode.None)[0].hearts.Count(h => h.sprite == Full);

    public static Slider Bar<T>() where T : MonoBehaviour
    {
        Transform manager = Object.FindObjectsByType<T>(FindObjectsSortMode.None)[0].transform;
        // A manager with no child has not shown a bar yet, so this returns null, which Suspicion
        // turns into 0.
        return manager.childCount == 0 ? null : manager.GetChild(0).GetComponent<Slider>();
    }

    public static float Suspicion() => Bar<SuspectBarManager>()?.value ?? 0;

    /// <summary>
    /// Normal band up to 45 degrees (x1), peripheral to 100 degrees within 4 (x2), passive within 2
    /// (x3); attacks within 1 in front or 0.5 anywhere, or at suspicion 2.
    /// </summary>
    public static T Perceives<T>(this T enemy) where T : Enemy
    {
        // The enemy must have been made with an Animator and a NavMeshAgent for these fields to be
        // filled.
        enemy.animator = enemy.GetComponent<Animator>();
        enemy.agent = enemy.GetComponent<NavMeshAgent>();
        return enemy.Set("playerMask", (LayerMask)(1 << PlayerLayer)).Set("obstacleMask", (LayerMask)(1 << WallLayer))
            .Set("suspectMaxTimer", 2f).Set("outOfViewTimeToStopFollowingPlayer", 0.2f).Set("viewTriggerDistance", 1f)
            .Set("viewRadius", 6f).Set("normalViewAngle", 45f).Set("normalSuspectMultiplier", 1f)
            .Set("perifericalViewAngle", 100f).Set("perifericalViewTriggerDistance", 4f).Set("perifericalSuspectMultiplier", 2f)
            .Set("perceptionDistance", 2f).Set("triggerDistance", 0.5f).Set("perceptionSuspectMultiplier", 3f);
    }

    /// <summary>
    /// A flying enemy whose path defaults to one point just to its right, so it holds still facing
    /// right.
    /// </summary>
    public static FlyingEnemy Flyer(float x, float y, params Transform[] path)
    {
        // The default post is 0.2 to the right, less than the 0.3 stopping distance set below.
        var enemy = Make<FlyingEnemy>(x, y, typeof(NavMeshAgent), typeof(Animator), typeof(Attack), typeof(Damageable), typeof(BoxCollider2D)).Perceives();
        enemy.agent.speed = 5;
        enemy.agent.stoppingDistance = 0.3f;
        // The attack uses the enemy's own animator and waits 1 s between attacks.
        enemy.attack = enemy.GetComponent<Attack>().Set("animator", enemy.animator).Set("coolDown", 1f);
        return enemy.Set("path", path.Length > 0 ? path : new[] { Make("Post", x + 0.2f, y).transform });
    }

    public static EnemyJumpData Jump(float x, float y, float trace, float seconds)
        => new EnemyJumpData { waitToJump = 0.02f, jumpCalculateOffset = new Vector2(x, y), jumpDownTrace = trace, mask = 1 << GroundLayer, amplitudeAndSpeed = seconds };

    /// <summary>
    /// A jumping enemy standing at x on the ground, with its ground check under its feet.
    /// </summary>
    public static T Jumper<T>(float x) where T : Enemy
    {
        // The enemy stands at y 0.5 on ground whose top is y 0.
        var enemy = Make<T>(x, 0.5f, typeof(NavMeshAgent), typeof(Animator), typeof(Rigidbody2D), typeof(BoxCollider2D)).Perceives();
        var feet = Make("Feet", x, 0);
        // Parented to the enemy so the ground check follows it; the check box is 0.8 by 0.2
        // against the ground layer.
        feet.transform.SetParent(enemy.transform);
        return enemy.Set("groundCheck", feet.transform).Set("halfSizeGroundCheck", new Vector2(0.8f, 0.2f)).Set("groundMask", (LayerMask)(1 << GroundLayer));
    }

    /// <summary>
    /// A linked dialogue spoken over the speaker, one line per title, each shown for 0.1 s.
    /// </summary>
    public static LinkedDialogue Lines(Transform speaker, params string[] titles)
    {
        var dialogue = ScriptableObject.CreateInstance<Dialogue>();
        // Each title t becomes a line titled t with content t + " text", so "Hi" gives "Hi text".
        dialogue.dialoguesContent = titles.Select(t => new DialogueContent { title = t, content = t + " text", delay = 0.1f }).ToList();
        return new LinkedDialogue { dialogues = dialogue, transform = speaker };
    }

    public static string Bubble()
    {
        Transform manager = DialogueManager.Instance.transform;
        // At most one bubble may be shown under the manager at a time; with none shown this
        // returns null.
        Assert.True(manager.childCount <= 1);
        return manager.childCount == 0 ? null : manager.GetChild(0).GetComponent<TMP_Text>().text;
    }
}
