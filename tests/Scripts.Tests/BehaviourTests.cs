/*
 * Runs each gameplay script through the shared Scene and Host helpers. Every test calls
 * Scene.Reset, builds a level and its objects, then advances time with Scene.Play, Scene.PlayUntil
 * or Host.Frame and asserts on positions, velocities, UI values and state-machine states. Scene
 * fields such as Scene.player are static, which is why each test starts with Scene.Reset. Fields
 * are filled by name through the chained Set call, which returns the same object, so renaming a
 * field breaks the test at that call. The two helpers at the top read the player's rigidbody and
 * turn a counting lambda into a UnityEvent.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// One test for each thing the scripts do, each started the way the game starts it.
/// </summary>
public class BehaviourTests
{
    /// <summary>
    /// Read on every use rather than cached, because Scene.player becomes a different object after
    /// the scene reloads, as the death-zone test shows.
    /// </summary>
    static Rigidbody2D Body => Scene.player.GetComponent<Rigidbody2D>();

    /// <summary>
    /// Wraps a counting action in a new UnityEvent. A test can then put it into an inspector event
    /// field through Set and later check how often that event fired.
    /// </summary>
    static UnityEvent Counter(System.Action count)
    {
        var e = new UnityEvent();
        e.AddListener(() => count());
        return e;
    }

    /// <summary>
    /// The player stands three units ahead of the enemy. The suspicion bar is absent for the first
    /// 5 frames and reads 0.5 after 25. The enemy switches to its attack state only after frame 85
    /// and by frame 100.
    /// </summary>
    [Fact]
    public void EnemyPerceptionRaisesSuspicionShowsTheBarAndAttacksWhenFull()
    {
        Scene.Reset();
        Scene.Level(3);
        var enemy = Scene.Flyer(0, 0.5f);
        Scene.Play(5);
        Assert.Null(Scene.Bar<SuspectBarManager>());
        Scene.Play(20);
        // Compared to three decimals because suspicion builds up in per-frame float steps.
        Assert.Equal(0.5, Scene.Suspicion(), 3);
        Image fill = Scene.Bar<SuspectBarManager>().fillRect.GetComponent<Image>();
        float green = fill.color.g;
        // The fill starts fully red with less green than Color.yellow, and must lose more green as
        // suspicion climbs.
        Assert.True(green < Color.yellow.g && fill.color.r == 1);
        Scene.Play(60);
        Assert.True(fill.color.g < green);
        Assert.False(enemy.IsInState<EnemyAttackPlayer>());
        Scene.Play(15);
        Assert.True(enemy.IsInState<EnemyAttackPlayer>());
    }

    /// <summary>
    /// The player is placed far to the left so that no flyer notices it and all of them stay on
    /// patrol.
    /// </summary>
    [Fact]
    public void NavMeshPatrolWalksThePathInTurnAndFallsBackToRandomPoints()
    {
        Scene.Reset();
        Scene.Level(-30);
        Transform a = Scene.Make("A", 2, 0.5f).transform, b = Scene.Make("B", 4, 0.5f).transform;
        // walker must reach B near x=4 and then come back past A near x=2, taking the points in
        // turn. still has staticEnemy set and must stay put with its agent off. lost has a null
        // second point and must still move, which is the random-point fallback.
        var walker = Scene.Flyer(0, 0.5f, a, b);
        var still = Scene.Flyer(0, 3, a, b);
        still.staticEnemy = true;
        var lost = Scene.Flyer(0, 6, a, null);
        Assert.True(Scene.PlayUntil(() => walker.transform.position.x > 3.6f));
        Assert.True(Scene.PlayUntil(() => walker.transform.position.x < 2.4f));
        Scene.Near(new Vector3(0, 3, 0), still.transform.position);
        Assert.False(still.agent.enabled);
        // Either a pending path or any movement passes, because the random target cannot be known
        // in advance.
        Assert.True(lost.agent.remainingDistance > 0 || Vector3.Distance(lost.transform.position, new Vector3(0, 6, 0)) > 0);
    }

    /// <summary>
    /// A triggerDistance of 3.5 with the player three units away starts the chase at once. The
    /// enemy closes to within 0.31 before playing defaultAttack, then backs off beyond 0.3 one
    /// frame later.
    /// </summary>
    [Fact]
    public void ChaseReachesThePlayerAttacksRetreatsAndGivesUpOutOfView()
    {
        Scene.Reset();
        Scene.Level(3);
        var enemy = Scene.Flyer(0, 0.5f).Set("triggerDistance", 3.5f);
        Assert.True(Scene.PlayUntil(() => enemy.animator.GetCurrentAnimatorStateInfo(0).IsName("defaultAttack")));
        Assert.True(enemy.IsInState<EnemyAttackPlayer>());
        Assert.True(Vector3.Distance(enemy.transform.position, Scene.player.transform.position) <= 0.31f);
        Scene.Play(1);
        Assert.True(enemy.agent.remainingDistance > 0.3f);
        // A second AttackCombo straight after the first swing must leave the animator in idle, so
        // attacks are refused for a while after one starts.
        enemy.animator.Play("idle");
        enemy.attack.AttackCombo();
        Assert.True(enemy.animator.GetCurrentAnimatorStateInfo(0).IsName("idle"));
        // Moving the player 40 units away takes it out of view. The enemy keeps attacking through
        // 9 more frames and is back on patrol by frame 12.
        Scene.player.transform.position = new Vector3(40, 0.5f, 0);
        Scene.Play(9);
        Assert.True(enemy.IsInState<EnemyAttackPlayer>());
        Scene.Play(3);
        Assert.True(enemy.IsInState<EnemyPatrolState>());
        // After 40 more frames attacking is allowed again, so AttackCombo now starts
        // defaultAttack.
        Scene.Play(40);
        enemy.attack.AttackCombo();
        Assert.True(enemy.animator.GetCurrentAnimatorStateInfo(0).IsName("defaultAttack"));
    }

    [Fact]
    public void SlimeHopsRightThenLeftThenAtThePlayer()
    {
        Scene.Reset();
        Scene.Level(-30);
        var slime = Scene.Jumper<SlimeEnemy>(0).Set("jumpData", Scene.Jump(2, 1, 3, 0.5f)).Set("jumpAttackData", Scene.Jump(2, 1, 3, 0.4f));
        var rb = slime.GetComponent<Rigidbody2D>();
        Assert.True(Scene.PlayUntil(() => rb.linearVelocity.x != 0));
        Assert.Equal(4, rb.linearVelocity.x, 3);
        // The ballistic launch speed vy = (dy + g·t²/2) / t with dy = -0.5 and t = 0.5 gives (-0.5
        // + 1.22625) / 0.5 = 1.4525. vx = 4 covers 2 units in the same 0.5 s.
        Assert.Equal((-0.5f + 0.5f * 9.81f * 0.25f) / 0.5f, rb.linearVelocity.y, 3);
        // The next hop goes left at the same horizontal speed, so the patrol alternates direction.
        Assert.True(Scene.PlayUntil(() => rb.linearVelocity.x < 0));
        Assert.Equal(-4, rb.linearVelocity.x, 3);
        // Widening triggerDistance to 6 with the player 2.5 units to the left switches the slime
        // to its jumping attack.
        slime.Set("triggerDistance", 6f);
        Scene.player.transform.position = new Vector3(-2.5f, 0.5f, 0);
        Scene.Play(1);
        Assert.True(slime.IsInState<EnemyAttackPlayerJump>());
        // The attack hop aims at the player's x over 0.4 s, so vx = (-2.5 - x) / 0.4, where x is
        // the slime's position when it jumps.
        Assert.True(Scene.PlayUntil(() => System.Math.Abs(rb.linearVelocity.x - (-2.5f - slime.transform.position.x) / 0.4f) < 1e-3));
    }

    /// <summary>
    /// With path points at 3 and -3, the spider first walks right toward A at a velocity of 2,
    /// jumps once ground lies ahead, and ends up right of its start. The sleeper has isStatic set
    /// and must not move until UnStatic is called.
    /// </summary>
    [Fact]
    public void SpiderWalksTowardItsPathJumpsWhereGroundLiesAheadAndWaitsWhileStatic()
    {
        Scene.Reset();
        Scene.Level(-30);
        var path = new List<Transform> { Scene.Make("A", 3, 0.5f).transform, Scene.Make("B", -3, 0.5f).transform };
        var spider = Scene.Jumper<SpiderEnemy>(0).Set("jumpData", Scene.Jump(1, 1, 2, 0.5f)).Set("path", path).Set("speed", 100f);
        var sleeper = Scene.Jumper<SpiderEnemy>(10).Set("jumpData", Scene.Jump(1, 1, 2, 0.5f)).Set("path", path).Set("speed", 100f).Set("isStatic", true);
        var rb = spider.GetComponent<Rigidbody2D>();
        Scene.Play(1);
        Assert.Equal(2, rb.linearVelocity.x, 3);
        Assert.True(Scene.PlayUntil(() => rb.linearVelocity.y > 0));
        Assert.True(spider.transform.position.x > 0);
        Assert.Equal(10, sleeper.transform.position.x, 3);
        sleeper.UnStatic();
        Scene.Play(2);
        Assert.True(sleeper.transform.position.x < 10);
    }

    /// <summary>
    /// After one frame the linked mask hangs on the socket at its position with its collider off.
    /// Die destroys the enemy, frees the mask with its collider back on, and fires onDie exactly
    /// once.
    /// </summary>
    [Fact]
    public void EnemyWearsItsMaskAndDropsItOnDeath()
    {
        Scene.Reset();
        Scene.Level(-30);
        var enemy = Scene.Make<Enemy>(0, 0.5f, typeof(NavMeshAgent), typeof(Damageable), typeof(BoxCollider2D)).Perceives();
        var socket = Scene.Make("Socket", 0, 1.5f).transform;
        socket.SetParent(enemy.transform);
        var mask = Scene.Make<Mask>(5, 5, typeof(BoxCollider2D));
        int died = 0;
        enemy.Set("linkedMask", mask).Set("maskSocket", socket).Set("onDie", Counter(() => died++));
        Scene.Play(1);
        Assert.Same(socket, mask.transform.parent);
        Scene.Near(socket.position, mask.transform.position);
        Assert.False(mask.GetComponent<Collider2D>().enabled);
        enemy.GetComponent<Damageable>().Die();
        // Unity's overloaded == reports a destroyed object as null, which is why this is not
        // written as Assert.Null.
        Assert.True(enemy == null);
        Assert.True(mask && mask.transform.parent == null && mask.GetComponent<Collider2D>().enabled);
        Assert.Equal(1, died);
    }

    /// <summary>
    /// The target overlaps the sword's trigger box and has gravity off, so only the hit's push
    /// moves it.
    /// </summary>
    [Fact]
    public void MeleeHitDamagesOncePerSwingPushesAndStopsTime()
    {
        Scene.Reset();
        Scene.Level(-30);
        var target = Scene.Make<Damageable>(1.5f, 3, typeof(Rigidbody2D), typeof(BoxCollider2D));
        var rb = target.GetComponent<Rigidbody2D>();
        rb.gravityScale = 0;
        var sword = Scene.Box("Sword", 1, 3, 1, 1, true).gameObject.AddComponent<AttackCollider>().Set("damageAmount", 10f).Set("pushForce", 5f)
            .Set("pushUpForce", 2f).Set("hitStopTime", 0.02f).Set("attackCoolDown", 0.4f).Set("clearDamagedObjectCacheWithTime", true);
        // Waits until the hit-stop has ended, then cancels the push and puts the target back
        // inside the sword so that the next hit can land.
        void Still()
        {
            Assert.True(Scene.PlayUntil(() => Time.timeScale == 1));
            rb.linearVelocity = Vector2.zero;
            target.transform.position = new Vector3(1.5f, 3, 0);
        }
        // One hit takes health from 100 to 90, freezes time for the hit-stop, and sets the
        // velocity to (pushForce, pushUpForce) = (5, 2).
        Scene.Play(2);
        Assert.Equal(90, Scene.Bar<HealthBarManager>().value);
        Assert.Equal(0, Time.timeScale);
        Assert.Equal(new Vector2(5, 2), rb.linearVelocity);
        Still();
        // During attackCoolDown the same target is not hit again. Once the cache clears with time,
        // the next hit takes it to 80.
        Scene.Play(3);
        Assert.Equal(90, Scene.Bar<HealthBarManager>().value);
        Assert.True(Scene.PlayUntil(() => Scene.Bar<HealthBarManager>()?.value == 80));
        Still();
        // Straight after that hit the target is remembered again, so one more frame adds no
        // damage.
        Scene.Play(1);
        Assert.Equal(80, Scene.Bar<HealthBarManager>().value);
        // Turning the component off and on counts as a new swing, so the very next frame deals a
        // third hit and health drops to 70.
        sword.enabled = false;
        sword.enabled = true;
        Scene.Play(1);
        Assert.Equal(70, Scene.Bar<HealthBarManager>().value);
    }

    /// <summary>
    /// A damaged enemy gets a bar with maxValue 100 and value 70, drawn at the enemy's screen
    /// position. The bar hides by itself later and does not come back when the enemy is hurt again
    /// and destroyed. Damage to the player shows as hearts instead.
    /// </summary>
    [Fact]
    public void HealthBarsFollowEnemiesAndGoWhileHeartsShowThePlayer()
    {
        Scene.Reset();
        Scene.Level();
        var target = Scene.Make<Damageable>(3, 3);
        Scene.Play(1);
        target.TakeDamage(30);
        Slider bar = Scene.Bar<HealthBarManager>();
        Assert.Equal(100, bar.maxValue);
        Assert.Equal(70, bar.value);
        Scene.Play(1);
        Scene.Near(Camera.main.WorldToScreenPoint(target.transform.position), bar.transform.position);
        Assert.True(Scene.PlayUntil(() => Scene.Bar<HealthBarManager>() == null));
        target.TakeDamage(10);
        Object.Destroy(target.gameObject);
        Scene.Play(1);
        Assert.Null(Scene.Bar<HealthBarManager>());
        Scene.player.GetComponent<Damageable>().TakeDamage(41);
        // 59 health shows 3 hearts, which matches one heart per 20 health rounded up.
        Assert.Equal(3, Scene.Hearts());
    }

    /// <summary>
    /// The player drops to 50 health and picks up a 30 heal, so 80 health shows as 4 hearts and the
    /// pickup is used up. The second pickup touches only a Damageable that is not the player, so it
    /// must remain.
    /// </summary>
    [Fact]
    public void HealingPickupHealsThePlayerOnly()
    {
        Scene.Reset();
        Scene.Level();
        Scene.Play(1);
        Scene.player.GetComponent<Damageable>().TakeDamage(50);
        var pickup = Scene.Box("Pickup", 0, 0.5f, 1, 1, true).gameObject.AddComponent<HealingObject>().Set("heal", 30f);
        Scene.Make<Damageable>(5, 0.5f, typeof(BoxCollider2D));
        var untouched = Scene.Box("Other pickup", 5, 0.5f, 1, 1, true).gameObject.AddComponent<HealingObject>().Set("heal", 30f);
        Scene.Play(2);
        Assert.Equal(4, Scene.Hearts());
        // Destroyed objects compare equal to null through Unity's == overload.
        Assert.True(pickup == null);
        Assert.True(untouched != null);
    }

    /// <summary>
    /// The level is registered as a scene setup, so the first load and the reload after the
    /// player's death build the same objects.
    /// </summary>
    [Fact]
    public void DeathZoneKillsAndThePlayersDeathReloadsFromTheSave()
    {
        Scene.Reset();
        Damageable spared = null, killed = null;
        Host.AddScene("Level", () =>
        {
            Scene.Level();
            Scene.Box("Checkpoint", 2, 1, 1, 2, true).gameObject.AddComponent<Checkpoint>();
            // The pit has filterOnlyPlayer set, so the Damageable standing in it survives. The
            // spikes have no filter, so the Damageable at -6 dies.
            var pit = Scene.Box("Pit", 6, 0.5f, 1, 1, true).gameObject.AddComponent<DeathZone>().Set("filterOnlyPlayer", true);
            pit.deathSound = new AudioClip { name = "fall" };
            spared = Scene.Make<Damageable>(6, 0.5f, typeof(BoxCollider2D));
            Scene.Box("Spikes", -6, 0.5f, 1, 1, true).gameObject.AddComponent<DeathZone>();
            killed = Scene.Make<Damageable>(-6, 0.5f, typeof(BoxCollider2D));
        });
        SceneManager.LoadScene(0);
        Scene.Play(2);
        Assert.True(spared && !killed);
        // Touching the checkpoint at x=2 saves the game. The player then falls into the pit and
        // dies, and the reloaded scene holds a new player object at the saved x.
        Scene.player.transform.position = new Vector3(2, 0.5f, 0);
        Scene.Play(2);
        GameObject first = Scene.player;
        first.transform.position = new Vector3(6, 0.5f, 0);
        Scene.Play(3);
        Assert.NotSame(first, Scene.player);
        Assert.Equal(2, Scene.player.transform.position.x, 3);
    }

    /// <summary>
    /// Before any checkpoint is touched, TpToCheckpoint puts the player at (0, 0.5). Touching the
    /// checkpoint writes save.json and shows its animation, which is gone again within 101 frames.
    /// </summary>
    [Fact]
    public void CheckpointSavesShowsItsAnimationAndTakesThePlayerBack()
    {
        Scene.Reset();
        Scene.Level();
        Scene.Box("Checkpoint", 3, 1, 1, 2, true).gameObject.AddComponent<Checkpoint>().Set("offset", new Vector3(0, -0.5f, 0));
        Scene.Play(1);
        Scene.player.transform.position = new Vector3(-4, 2, 0);
        Body.linearVelocity = new Vector2(1, 1);
        CheckpointManager.Instance.TpToCheckpoint();
        Scene.Near(new Vector3(0, 0.5f, 0), Scene.player.transform.position);
        Scene.player.transform.position = new Vector3(3, 0.5f, 0);
        Scene.Play(2);
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "save.json")));
        Assert.True(Scene.checkpointAnimation.activeSelf);
        Scene.Play(101);
        Assert.False(Scene.checkpointAnimation.activeSelf);
        // Teleporting also reactivates an inactive player and zeroes its velocity. The target (3,
        // 0.5) is the checkpoint's (3, 1) plus its offset (0, -0.5).
        Scene.player.SetActive(false);
        Scene.player.transform.position = new Vector3(-4, 2, 0);
        Body.linearVelocity = new Vector2(1, 1);
        CheckpointManager.Instance.TpToCheckpoint();
        Assert.True(Scene.player.activeSelf);
        Scene.Near(new Vector3(3, 0.5f, 0), Scene.player.transform.position);
        Assert.Equal(Vector2.zero, Body.linearVelocity);
    }

    /// <summary>
    /// The ids 4, 6 and 5 link saved entries back to these scene objects after the reload.
    /// </summary>
    [Fact]
    public void SaveAndLoadRestoresPlayerDefeatedEnemiesAndCamera()
    {
        Scene.Reset();
        Damageable enemy = null, wounded = null;
        CameraPointSettings point = null;
        Host.AddScene("Level", () =>
        {
            Scene.Level();
            Scene.Box("Checkpoint", 3, 1, 1, 2, true).gameObject.AddComponent<Checkpoint>();
            enemy = Scene.Make<Damageable>(-3, 0.5f, typeof(SaveableTransform));
            enemy.GetComponent<SaveableTransform>().Set("id", 4);
            wounded = Scene.Make<Damageable>(-6, 0.5f, typeof(SaveableTransform));
            wounded.GetComponent<SaveableTransform>().Set("id", 6);
            point = Scene.Make<CameraPointSettings>(8, 4, typeof(SaveableTransform)).Set("changeSize", true).Set("cameraSize", 8f);
            point.Set("target", point.transform).GetComponent<SaveableTransform>().Set("id", 5);
        });
        SceneManager.LoadScene("Level");
        Scene.Play(1);
        // Before the save, one enemy dies, wounded drops to 70, the player drops to 55, and the
        // camera moves to the point with size 8. The player then walks onto the checkpoint, which
        // saves.
        enemy.TakeDamage(100);
        wounded.TakeDamage(30);
        Scene.player.GetComponent<Damageable>().TakeDamage(45);
        point.SetCamera();
        Scene.Play(60);
        Scene.player.transform.position = new Vector3(3, 0.5f, 0);
        Scene.Play(60);
        // Loading index 0 rebuilds the scene. The save must then remove the dead enemy, restore
        // both health values and put back the player's position and the camera point.
        SceneManager.LoadScene(0);
        Scene.Play(60);
        Assert.True(enemy == null);
        // The first entry of CaptureState is the health value.
        Assert.Equal(55f, Scene.player.GetComponent<Damageable>().CaptureState()[0]);
        Assert.Equal(70f, wounded.CaptureState()[0]);
        Scene.Near(new Vector3(3, 1, 0), Scene.player.transform.position, 0.6f);
        Assert.Equal(8, Camera.main.orthographicSize);
        // The camera keeps z = -10 and takes the point's x and y.
        Scene.Near(new Vector3(8, 4, -10), Camera.main.transform.position, 0.05f);
    }

    /// <summary>
    /// A point with changeSize eases the orthographic size toward cameraSize, passing 6 after 24
    /// frames and settling at 7. The walls camera matches the main camera's size throughout.
    /// </summary>
    [Fact]
    public void CameraEasesToItsTargetTweensSizeAndFollowsCameraPoints()
    {
        Scene.Reset();
        Scene.Level();
        var point = Scene.Make<CameraPointSettings>(10, 4).Set("changeSize", true).Set("cameraSize", 7f);
        point.Set("target", point.transform);
        var back = Scene.Make<CameraPointSettings>(0, 0).Set("returnToPlayer", true).Set("lockYOnTarget", false);
        Scene.Play(1);
        // At rest the camera sits at the player's x, with y 1.5 and z -10.
        Scene.Near(new Vector3(0, 1.5f, -10), Scene.mainCamera.transform.position);
        Scene.player.transform.position = new Vector3(1, 0.5f, 0);
        Scene.Play(1);
        // Moving the player one unit right moves the camera only 0.1 in one frame, so it eases
        // rather than snaps.
        Assert.Equal(0.1, Scene.mainCamera.transform.position.x, 3);
        point.SetCamera();
        Scene.Play(24);
        Assert.Equal(6, Scene.mainCamera.orthographicSize, 2);
        Assert.Equal(Scene.mainCamera.orthographicSize, Scene.wallsCamera.orthographicSize);
        Scene.Play(80);
        Assert.Equal(7, Scene.wallsCamera.orthographicSize, 3);
        Scene.Near(new Vector3(10, 4, -10), Scene.mainCamera.transform.position, 0.05f);
        // The second point has returnToPlayer set, so the camera goes back to following the player
        // at x=1.
        back.SetCamera();
        Scene.Play(100);
        Scene.Near(new Vector3(1, 1.5f, -10), Scene.mainCamera.transform.position, 0.05f);
    }

    /// <summary>
    /// Entering the door fires onEnter once and turns off the player's controller and collider
    /// while it glides over 0.2 s to the exit. Control then returns with the velocity at zero and
    /// the camera size back at 5.
    /// </summary>
    [Fact]
    public void DoorGlidesThePlayerClearOfTheDoorAtTheOtherSide()
    {
        Scene.Reset();
        Scene.Level();
        int entered = 0;
        var point = Scene.Make<CameraPointSettings>(10, 0).Set("changeTarget", false).Set("lockYOnTarget", false).Set("changeSize", true);
        Scene.Box("Door", 3, 0.5f, 1, 2, true).gameObject.AddComponent<TeleportLocation>().Set("teleportPos", Scene.Make("Exit", 10, 0.5f).transform)
            .Set("useRelativeOffset", false).Set("duration", 0.2f).Set("onEnter", Counter(() => entered++)).Set("cameraPointSettings", point);
        Scene.Box("Far door", 10, 0.5f, 1, 2, true).gameObject.AddComponent<TeleportLocation>();
        Scene.Play(1);
        Scene.player.transform.position = new Vector3(3, 0.5f, 0);
        Scene.Play(2);
        Assert.Equal(1, entered);
        Assert.False(Scene.player.GetComponent<PlayerController>().enabled || Scene.player.GetComponent<Collider2D>().enabled);
        Scene.Play(15);
        Assert.True(Scene.player.GetComponent<PlayerController>().enabled && Scene.player.GetComponent<Collider2D>().enabled);
        // The player ends near x=9.2, short of the far door at 10. entered staying at 1 shows that
        // nothing fired a second entry.
        Assert.InRange(Scene.player.transform.position.x, 9.15f, 9.25f);
        Assert.Equal(Vector2.zero, Body.linearVelocity);
        Assert.Equal(5, Scene.wallsCamera.orthographicSize, 1);
        Assert.Equal(1, entered);
    }

    /// <summary>
    /// The enter box counts on entry, and the exit box, which has once set, counts on leaving.
    /// Visiting x = 3, 0 and 6 gives one count because the player is still inside the exit box.
    /// </summary>
    [Fact]
    public void TriggerEventBoxRunsItsEventsOnItsSides()
    {
        Scene.Reset();
        Scene.Level();
        int count = 0;
        var enter = Scene.Box("Enter box", 3, 0.5f, 1, 1, true).gameObject.AddComponent<TriggerEventBox>().Set("onEnter", true).Set("events", Counter(() => count++));
        var exit = Scene.Box("Exit box", 6, 0.5f, 1, 1, true).gameObject.AddComponent<TriggerEventBox>().Set("onExit", true).Set("events", Counter(() => count++));
        exit.once = true;
        foreach (float x in new[] { 3f, 0f, 6f })
        {
            Scene.player.transform.position = new Vector3(x, 0.5f, 0);
            Scene.Play(2);
        }
        Assert.Equal(1, count);
        Assert.True(exit != null);
        // Leaving the exit box counts a second time and destroys it, because once is set.
        Scene.player.transform.position = Vector3.zero;
        Scene.Play(2);
        Assert.Equal(2, count);
        Assert.True(exit == null);
        // DoEvents runs the events directly, with no trigger needed.
        enter.DoEvents();
        Assert.Equal(3, count);
    }

    /// <summary>
    /// Two frames after a start the cover is part-way through fading and no line shows yet.
    /// Starting again runs every line of both linked dialogues over the speaker. The cover is fully
    /// clear during the lines and opaque again at the end.
    /// </summary>
    [Fact]
    public void DialogueBoxFadesOutShowsEachLineOverTheSpeakerAndFadesBackIn()
    {
        Scene.Reset();
        Scene.Level();
        var cover = Scene.Make<SpriteRenderer>(0, 3);
        var speaker = Scene.Make("Speaker", 2, 2).transform;
        var box = Scene.Make<DialogueBox>(0, 3).Set("HidingBox", cover).Set("fadeDuration", 0.1f)
            .Set("dialogues", new List<LinkedDialogue> { Scene.Lines(speaker, "A1", "A2"), Scene.Lines(speaker, "B1") });
        Scene.Play(1);
        box.StartDialogue();
        Scene.Play(2);
        Assert.InRange(cover.color.a, 0.01f, 0.99f);
        Assert.Null(Scene.Bubble());
        box.StartDialogue();
        var seen = new List<string>();
        for (int i = 0; i < 40; i++)
        {
            Scene.Play(1);
            // Records each new bubble text once, so a line that stays up for several frames is
            // counted one time.
            if (Scene.Bubble() != null && seen.LastOrDefault() != Scene.Bubble()) seen.Add(Scene.Bubble());
            if (i == 5) Scene.Near(Camera.main.WorldToScreenPoint(speaker.position), DialogueManager.Instance.transform.GetChild(0).position);
            if (i == 10) Assert.Equal(0, cover.color.a);
        }
        Assert.Equal(new[] { "A1", "A2", "B1" }, seen);
        Assert.Null(Scene.Bubble());
        Assert.Equal(1, cover.color.a);
    }

    /// <summary>
    /// Builds a menu whose three 200×40 items sit 50 apart vertically under one list, with a
    /// separate cursor object.
    /// </summary>
    static UISelection Menu(out Transform list)
    {
        var menu = Scene.Make<UISelection>(0, 0, typeof(Animator));
        list = new GameObject("Items", typeof(RectTransform)).transform;
        for (int i = 0; i < 3; i++)
        {
            var item = new GameObject("Item", typeof(RectTransform)).GetComponent<RectTransform>();
            item.SetParent(list);
            item.position = new Vector3(0, -50 * i, 0);
            item.sizeDelta = new Vector2(200, 40);
        }
        menu.cursor = Scene.Make("Cursor", 0, 0).transform;
        return menu.Set("selectParent", list).Set("animator", menu.GetComponent<Animator>());
    }

    [Fact]
    public void MenuMovesTheCursorClicksBlocksDuringAnimationLoadsAndExits()
    {
        Scene.Reset();
        var menu = Menu(out Transform list);
        int clicked = 0, entered = 0;
        list.GetChild(0).gameObject.AddComponent<Button>().onClick.AddListener(() => clicked++);
        list.GetChild(1).gameObject.AddComponent<UISelectableEvents>().Set("onEnter", Counter(() => entered++));
        var go = new InputAction.CallbackContext(true);
        Scene.Play(1);
        // The cursor sits at x=100, half of the 200 item width to the right of the item's x of 0,
        // and at the selected item's height.
        Scene.Near(new Vector3(100, 0, 0), menu.cursor.position);
        // Enter on item 0 clicks its Button. After NextIndex, Enter on item 1 fires the onEnter of
        // its UISelectableEvents.
        menu.Enter(go);
        Scene.Play(1);
        menu.NextIndex(go);
        Scene.Play(1);
        Scene.Near(new Vector3(100, -50, 0), menu.cursor.position);
        menu.Enter(go);
        Assert.Equal((1, 1), (clicked, entered));
        // While the Open animation plays, Enter is ignored. 50 frames later it works again.
        menu.PlayAnimation("Open");
        menu.SetActiveParent(list);
        Scene.Play(2);
        menu.Enter(go);
        Assert.Equal(1, clicked);
        Scene.Play(50);
        menu.Enter(go);
        Assert.Equal(2, clicked);
        Host.AddScene("Other", () => Scene.Make("Other scene", 0, 0));
        // Loading the other scene destroys the menu, leaving only that scene's single object.
        menu.LoadScene("Other");
        Scene.Play(1);
        Assert.True(menu == null && GameObject.FindObjectsByType<GameObject>(FindObjectsSortMode.None).Single().name == "Other scene");
        // Exit must make the next Host.Frame return false.
        menu.Exit();
        Assert.False(Host.Frame(0.02f));
    }

    /// <summary>
    /// The saw runs from x=0 to x=4 along a linear curve of length 1.
    /// </summary>
    [Fact]
    public void SawMovesAlongTheCurveOneLegPerCurveLength()
    {
        Scene.Reset();
        var points = new[] { Scene.Make("A", 0, 0).transform, Scene.Make("B", 4, 0).transform };
        var saw = Scene.Make<CircularSaw>(0, 0).Set("points", points).Set("curve", new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1)));
        // After 0.5 s the saw is halfway, at 2, and after 1.1 s it is at the end, 4. The 0.1 s
        // overshoot is not carried into the return leg: 0.25 s later it is at 3, and 1 s after
        // that at 0.
        float[] expected = { 2, 4, 3, 0 };
        float[] steps = { 0.5f, 0.6f, 0.25f, 1f };
        for (int i = 0; i < steps.Length; i++)
        {
            Host.Frame(steps[i]);
            Assert.Equal(expected[i], saw.transform.position.x, 3);
        }
    }

    [Fact]
    public void BuoyancyPushesUpBelowTheSurfaceOnlyDampedByUpwardSpeed()
    {
        Scene.Reset();
        Scene.Box("Water", 0, -2, 40, 4, true);
        // Waves are turned off so that only depth and speed affect the push.
        Rigidbody2D Floater(float x, float y) => Scene.Make<Buoyancy2D>(x, y, typeof(Rigidbody2D), typeof(BoxCollider2D)).Set("waveAmplitude", 0f).GetComponent<Rigidbody2D>();
        Rigidbody2D deep = Floater(0, -1), above = Floater(5, 0.3f), rising = Floater(-5, -1);
        rising.linearVelocity = new Vector2(0, 2);
        Host.Frame(0.02f);
        float[] before = { deep.linearVelocity.y, above.linearVelocity.y, rising.linearVelocity.y };
        Host.Frame(0.02f);
        // The body above the water feels only gravity: -9.81 × 0.02 = -0.1962 per 0.02 s frame.
        Assert.Equal(-9.81 * 0.02, above.linearVelocity.y - before[1], 4);
        Assert.True(deep.linearVelocity.y - before[0] > 0);
        // A body already rising at 2 still gets pushed up, but at least 0.1 less than the still
        // body, so damping acts on upward speed.
        Assert.InRange(rising.linearVelocity.y - before[2], 0, deep.linearVelocity.y - before[0] - 0.1f);
    }

    /// <summary>
    /// After a 0.5 s frame, x is 1 + 0.5·sin(0.5)·0.5 ≈ 1.1199 along the right direction, and y is
    /// unchanged.
    /// </summary>
    [Fact]
    public void FloatingObjectBobsAlongItsDirection()
    {
        Scene.Reset();
        var floating = Scene.Make<FloatingObjects>(1, 1).Set("direction", Vector3.right);
        Host.Frame(0.5f);
        Assert.Equal(1 + 0.5 * System.Math.Sin(0.5) * 0.5, floating.transform.position.x, 4);
        Assert.Equal(1, floating.transform.position.y);
    }

    /// <summary>
    /// With a delay of 0.1, only the first emitter is on at 0.02 s and at 0.07 s. At 0.13 s the
    /// second turns on and the third is still off.
    /// </summary>
    [Fact]
    public void SmokeEmittersTurnOnOneAtATime()
    {
        Scene.Reset();
        var emitters = Enumerable.Range(0, 3).Select(i => Scene.Make("Emitter", i, 0)).ToList();
        Scene.Make<SmokeEmitter>(0, 0).Set("m_Emitter", emitters).Set("delay", 0.1f);
        foreach (float step in new[] { 0.02f, 0.05f })
        {
            Host.Frame(step);
            Assert.Equal(new[] { true, false, false }, emitters.Select(e => e.activeSelf));
        }
        Host.Frame(0.06f);
        Assert.Equal(new[] { true, true, false }, emitters.Select(e => e.activeSelf));
    }

    /// <summary>
    /// One frame is enough for the object to switch itself off.
    /// </summary>
    [Fact]
    public void DeactivateOnStartHidesItsObject()
    {
        Scene.Reset();
        var hidden = Scene.Make<DeactivateOnStart>(0, 0);
        Scene.Play(1);
        Assert.False(hidden.gameObject.activeSelf);
    }

    /// <summary>
    /// A dropdown value of -1 means nothing is chosen and produces the error text. With values 1
    /// and 2 both are printed.
    /// </summary>
    [Fact]
    public void DropdownSampleShowsBothValuesOrTheError()
    {
        Scene.Reset();
        var sample = Scene.Make<DropdownSample>(0, 0, typeof(TextMeshProUGUI), typeof(TMP_Dropdown), typeof(TMP_Dropdown));
        TMP_Dropdown[] dropdowns = sample.GetComponents<TMP_Dropdown>();
        sample.Set("text", sample.GetComponent<TextMeshProUGUI>()).Set("dropdownWithoutPlaceholder", dropdowns[0]).Set("dropdownWithPlaceholder", dropdowns[1]);
        dropdowns[0].value = 1;
        dropdowns[1].value = -1;
        sample.OnButtonClick();
        Assert.Equal("Error: Please make a selection", sample.GetComponent<TextMeshProUGUI>().text);
        dropdowns[1].value = 2;
        sample.OnButtonClick();
        Assert.Equal("Selected values:\n1 - 2", sample.GetComponent<TextMeshProUGUI>().text);
    }
}
