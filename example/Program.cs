// Plays Unity's part for one small level: builds the scene in code on the engine stand-in, sets
// the scripts' serialized fields, plays the frames and prints what happens.
using System;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using Object = UnityEngine.Object;

static class Program
{
    /// <summary>
    /// Layer numbers: the player's layer 3 is also the single bit of the enemy's playerMask, 1
    /// &lt;&lt; 3 = 8, so changing one means changing the other; the ground sits on layer 6.
    /// </summary>
    const int PlayerLayer = 3, GroundLayer = 6;

    /// <summary>
    /// BuildLevel sets this and the enemy field below when the Level scene is built. Main reads
    /// both after every frame, so they must be set before the first of those reads.
    /// </summary>
    static GameObject player;
    static FlyingEnemy enemy;

    /// <summary>
    /// Creates an object with the given component types and places it at (x, y, 0) in world space.
    /// </summary>
    static GameObject Make(string name, float x, float y, params Type[] types)
    {
        var go = new GameObject(name, types);
        go.transform.position = new Vector3(x, y, 0);
        return go;
    }

    static void BuildLevel()
    {
        // Each SaveableTransform gets its own id, 1 to 4 in this level. SavingSystem.Start looks
        // entries up by id with Find, so two objects sharing an id would both get the first
        // matching entry.
        player = Make("Player", -6, 0.5f, typeof(PlayerController), typeof(Damageable), typeof(Rigidbody2D), typeof(CapsuleCollider2D), typeof(SaveableTransform));
        player.tag = "Player";
        player.layer = PlayerLayer;
        // Host.Set finds the field by name with First, so it throws if no field has that name.
        player.GetComponent<SaveableTransform>().Set("id", 1);

        // This camera is left untagged, so Camera.main, which takes the enabled camera tagged
        // MainCamera, returns the main camera below.
        var wallsCamera = Make("Walls Camera", 0, 0, typeof(Camera));
        var mainCamera = Make("Main Camera", 0, 0, typeof(Camera), typeof(CameraController), typeof(SaveableTransform));
        mainCamera.tag = "MainCamera";
        mainCamera.GetComponent<SaveableTransform>().Set("id", 2);
        // Set returns its target, so the field assignments on one component can chain.
        mainCamera.GetComponent<CameraController>().Set("target", player.transform).Set("playerTarget", player.transform)
            .Set("renderWallsPixelatedCamera", wallsCamera.GetComponent<Camera>()).Set("speed", 5f).Set("offset", new Vector3(0, 1, -10));

        var ground = Make("Ground", 0, -0.5f, typeof(BoxCollider2D));
        ground.layer = GroundLayer;
        // The 40 by 1 box is centred at (0, -0.5). It spans x -20 to 20 and its top is at y 0,
        // under the player, which starts at y 0.5.
        ground.GetComponent<BoxCollider2D>().size = new Vector2(40, 1);

        // Bars and bubbles the managers copy; the art is blank.
        var healthBar = Make("HealthBar", 0, 0, typeof(HealthBar), typeof(Slider));
        healthBar.GetComponent<HealthBar>().Set("slider", healthBar.GetComponent<Slider>()).Set("lifeDuration", 2f);
        var suspectBar = Make("SuspectBar", 0, 0, typeof(SuspectBar), typeof(Slider));
        var fill = new GameObject("Fill", typeof(RectTransform), typeof(Image));
        fill.transform.SetParent(suspectBar.transform);
        suspectBar.GetComponent<Slider>().fillRect = (RectTransform)fill.transform;
        suspectBar.GetComponent<SuspectBar>().Set("slider", suspectBar.GetComponent<Slider>()).Set("lifeDuration", 1f);
        var bubble = Make("DialogueUI", 0, 0, typeof(DialogueUI));
        // Hearts() later counts these five images by the sprite name "full heart", so that name
        // must match the one given here.
        var hearts = Make("Hearts", 0, 0, typeof(PlayerHealthBar)).GetComponent<PlayerHealthBar>();
        hearts.Set("fullHearth", new Sprite { name = "full heart" }).Set("emptyHearth", new Sprite { name = "empty heart" });
        for (int i = 0; i < 5; i++)
        {
            hearts.hearts.Add(Make("Heart", i, 0, typeof(Image)).GetComponent<Image>());
        }

        // SavingSystem carries DefaultExecutionOrder(100), so the Host starts it after the other
        // scripts in the same frame.
        var managers = Make("Managers", 0, 0, typeof(HealthBarManager), typeof(SuspectBarManager), typeof(SavingSystem), typeof(HitstopManager), typeof(DialogueManager));
        managers.GetComponent<HealthBarManager>().healthBarPrefab = healthBar;
        managers.GetComponent<HealthBarManager>().healthBarPlayer = hearts;
        managers.GetComponent<SuspectBarManager>().suspectBarPrefab = suspectBar;
        managers.GetComponent<DialogueManager>().Set("dialoguePrefab", bubble.GetComponent<DialogueUI>());
        var checkpointAnim = Make("Checkpoint Animation", 0, 0);
        // Host.Objects skips inactive objects, so this one gets no messages until something
        // activates it.
        checkpointAnim.SetActive(false);
        var checkpoints = Make("Checkpoints", 0, 0, typeof(CheckpointManager), typeof(SaveableTransform));
        checkpoints.GetComponent<CheckpointManager>().Set("checkPointAnim", checkpointAnim);
        checkpoints.GetComponent<SaveableTransform>().Set("id", 3);

        // The 1 by 2 trigger is centred at x -3, with its left edge at x -3.5. The loop's walk
        // alone brings the player's centre there after (-3.5 - -6) / 0.04 = 62.5, that is about 63
        // frames.
        var checkpoint = Make("Checkpoint", -3, 1, typeof(BoxCollider2D), typeof(Checkpoint));
        checkpoint.GetComponent<BoxCollider2D>().isTrigger = true;
        checkpoint.GetComponent<BoxCollider2D>().size = new Vector2(1, 2);
        checkpoint.GetComponent<Checkpoint>().Set("offset", new Vector3(0, -0.5f, 0));

        var pathA = Make("Patrol A", 4, 1);
        var pathB = Make("Patrol B", 8, 1);
        var enemyObject = Make("Enemy", 6, 1, typeof(NavMeshAgent), typeof(Animator), typeof(Attack), typeof(FlyingEnemy), typeof(Damageable), typeof(BoxCollider2D), typeof(SaveableTransform));
        // At 0.02 seconds a frame, this agent covers 2 × 0.02 = 0.04 units per frame, and the
        // engine's agent stops once it is within 1 unit of its destination.
        enemyObject.GetComponent<NavMeshAgent>().speed = 2;
        enemyObject.GetComponent<NavMeshAgent>().stoppingDistance = 1;
        enemyObject.GetComponent<Attack>().Set("animator", enemyObject.GetComponent<Animator>()).Set("coolDown", 1f);
        enemyObject.GetComponent<SaveableTransform>().Set("id", 4);
        enemy = enemyObject.GetComponent<FlyingEnemy>();
        enemy.agent = enemyObject.GetComponent<NavMeshAgent>();
        enemy.animator = enemyObject.GetComponent<Animator>();
        enemy.attack = enemyObject.GetComponent<Attack>();
        // playerMask is the single bit for PlayerLayer, matching the player.layer set above.
        enemy.Set("path", new[] { pathA.transform, pathB.transform })
            .Set("playerMask", (LayerMask)(1 << PlayerLayer)).Set("suspectMaxTimer", 1.5f)
            .Set("outOfViewTimeToStopFollowingPlayer", 2f).Set("viewTriggerDistance", 1.5f)
            .Set("viewRadius", 7f).Set("normalViewAngle", 45f).Set("normalSuspectMultiplier", 1f)
            .Set("perifericalViewAngle", 90f).Set("perifericalViewTriggerDistance", 4f).Set("perifericalSuspectMultiplier", 0.5f)
            .Set("perceptionDistance", 2f).Set("triggerDistance", 1f).Set("perceptionSuspectMultiplier", 0.5f);
    }

    /// <summary>
    /// A destroyed enemy tests false and reads as "gone". Every state other than EnemyAttackPlayer
    /// is reported as "patrol".
    /// </summary>
    static string EnemyState() => !enemy ? "gone" : enemy.IsInState<EnemyAttackPlayer>() ? "attack" : "patrol";

    static float Suspicion()
    {
        // The SuspectBar built in BuildLevel has no parent, so requiring one skips it and reads
        // the first parented copy instead; with no copy the suspicion is 0.
        SuspectBar bar = Object.FindObjectsByType<SuspectBar>(FindObjectsSortMode.None).FirstOrDefault(b => b.transform.parent != null);
        return bar ? bar.GetComponent<Slider>().value : 0;
    }

    /// <summary>
    /// This indexes [0], so it needs at least one PlayerHealthBar in the scene; BuildLevel makes
    /// exactly one.
    /// </summary>
    static int Hearts() => Object.FindObjectsByType<PlayerHealthBar>(FindObjectsSortMode.None)[0].hearts.Count(h => h.sprite.name == "full heart");

    static void Main()
    {
        // Saves go under the program's folder and any earlier save is deleted, so SavingSystem
        // finds no save.json at start and restores nothing.
        Application.persistentDataPath = Path.Combine(AppContext.BaseDirectory, "save");
        if (Directory.Exists(Application.persistentDataPath))
        {
            Directory.Delete(Application.persistentDataPath, true);
        }

        Host.AddScene("Level", BuildLevel);
        UnityEngine.SceneManagement.SceneManager.LoadScene("Level");

        bool attacking = false, saved = false;
        string state = "patrol";
        // 400 frames of 0.02 seconds make 8 seconds. At 0.04 units a frame the player goes from x
        // -6 to x 10, past the checkpoint and both patrol points. The walk adds a fixed 0.04
        // rather than Time.deltaTime, so it goes on while a hitstop holds timeScale at 0.
        for (int frame = 1; frame <= 400; frame++)
        {
            // Frames are paced in real time, as the scripts' awaited delays are.
            Host.Frame(0.02f);
            // HitstopManager waits with Task.Delay in real milliseconds, and its continuation runs
            // in a later Host.Frame. Without this sleep the loop could end before timeScale is set
            // back to 1.
            Thread.Sleep(20);
            // The player walks right, through the checkpoint and into the enemy's view.
            player.transform.position += new Vector3(2 * 0.02f, 0, 0);

            // save.json only appears once SavingSystem.Save writes it; the saved flag makes its
            // contents print the first time only.
            if (!saved && File.Exists(Path.Combine(Application.persistentDataPath, "save.json")))
            {
                saved = true;
                Console.WriteLine($"frame {frame}: checkpoint saved: {File.ReadAllText(Path.Combine(Application.persistentDataPath, "save.json"))}");
            }
            // This prints only when the reported state changes, starting from "patrol".
            if (state != EnemyState())
            {
                state = EnemyState();
                Console.WriteLine($"frame {frame}: the enemy switches to {state} at suspicion {Suspicion():F2}, {Vector3.Distance(enemy.transform.position, player.transform.position):F2} from the player");
            }
            // The check matches the animator's state name exactly, and the flag makes it print the
            // first time only.
            if (!attacking && enemy.animator.GetCurrentAnimatorStateInfo(0).IsName("defaultAttack"))
            {
                attacking = true;
                Console.WriteLine($"frame {frame}: the enemy plays its attack animation \"defaultAttack\"");
            }
            // A report prints every 25th frame, 16 reports over the 400 frames.
            if (frame % 25 == 0)
            {
                Console.WriteLine($"frame {frame}: player at {player.transform.position}, hearts {Hearts()}/5, enemy at {enemy.transform.position} in {EnemyState()}, suspicion {Suspicion():F2}");
            }
        }
        Console.WriteLine($"done: saved {saved}, enemy state {EnemyState()}, attack played {attacking}");
    }
}
