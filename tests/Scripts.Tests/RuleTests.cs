/*
 * Pins down the numeric rules the scripts depend on: perception bands, jump launch speeds, JSON
 * round trips of SerializableValue, health clamping and heart rounding, menu wrapping, dialogue
 * restarts and the slime's retried hop. Perceive rebuilds the whole scene on each call, so each
 * perception check is independent of the one before. The other tests each build their own scene
 * after Scene.Reset and step it frame by frame.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

/// <summary>
/// The rules the scripts rest on, and the faults that were mended.
/// </summary>
public class RuleTests
{
    /// <summary>
    /// Suspicion after ten frames with the player at the spot, and whether the enemy, at (0, 0.5)
    /// facing right, attacks.
    /// </summary>
    static (float suspicion, bool attacks) Perceive(float x, float y, bool wall = false)
    {
        Scene.Reset();
        Scene.Level(x, y);
        // Gravity is off so the player stays at the given height for all ten frames.
        Scene.player.GetComponent<Rigidbody2D>().gravityScale = 0;
        var enemy = Scene.Flyer(0, 0.5f);
        // A wall on Scene.WallLayer between the enemy and a player ahead must block sight
        // completely.
        if (wall) Scene.Box("Wall", 1.5f, 0.5f, 0.2f, 4, false, Scene.WallLayer);
        Scene.Play(10);
        // Rounded to three decimals so the tuples compare exactly.
        return ((float)System.Math.Round(Scene.Suspicion(), 3), enemy.IsInState<EnemyAttackPlayer>());
    }

    /// <summary>
    /// Three ahead gives 0.2, three above gives 0.4 and 1.5 behind gives 0.6. 4.5 above, 4 behind,
    /// or behind a wall gives nothing. The attack starts at 0.8 ahead and 0.4 behind but not at 0.8
    /// behind, so the trigger reach is shorter behind.
    /// </summary>
    [Fact]
    public void PerceptionBandsByAngleAndTriggerDistances()
    {
        Assert.Equal((0.2f, false), Perceive(3, 0.5f));
        Assert.Equal((0.4f, false), Perceive(0, 3.5f));
        Assert.Equal((0f, false), Perceive(0, 5));
        Assert.Equal((0.6f, false), Perceive(-1.5f, 0.5f));
        Assert.Equal((0f, false), Perceive(-4, 0.5f));
        Assert.Equal((0f, false), Perceive(3, 0.5f, true));
        Assert.True(Perceive(0.8f, 0.5f).attacks);
        Assert.True(Perceive(-0.4f, 0.5f).attacks);
        Assert.False(Perceive(-0.8f, 0.5f).attacks);
    }

    /// <summary>
    /// After 100 quiet frames, 10 frames with the player 3 ahead still give 0.2, the same as from a
    /// fresh start.
    /// </summary>
    [Fact]
    public void SuspicionAfterALongQuietSpellStartsFromZero()
    {
        Scene.Reset();
        Scene.Level(-30);
        Scene.Flyer(0, 0.5f);
        Scene.Play(100);
        Scene.player.transform.position = new Vector3(3, 0.5f, 0);
        Scene.Play(10);
        Assert.Equal(0.2, Scene.Suspicion(), 3);
    }

    /// <summary>
    /// After giving up the chase, the enemy must still be on patrol after a short 0.01 s frame.
    /// </summary>
    [Fact]
    public void EnemyThatGaveUpAFullSuspicionChaseStaysOnPatrol()
    {
        Scene.Reset();
        Scene.Level(-1.5f);
        var enemy = Scene.Flyer(0, 0.5f);
        Assert.True(Scene.PlayUntil(() => enemy.IsInState<EnemyAttackPlayer>()));
        Scene.player.transform.position = new Vector3(40, 0.5f, 0);
        Assert.True(Scene.PlayUntil(() => enemy.IsInState<EnemyPatrolState>()));
        Host.Frame(0.01f);
        Assert.True(enemy.IsInState<EnemyPatrolState>());
    }

    /// <summary>
    /// JumpTo overwrites the earlier (3, 3). From (0, 0) to (2, 0) in 0.5 s, vx = 2 / 0.5 = 4 and
    /// vy = 9.81 · 0.25 / 2 / 0.5 = 2.4525.
    /// </summary>
    [Fact]
    public void JumpImpulsesMatchTheirWorkedValuesAndTheReducer()
    {
        Scene.Reset();
        var rb = Scene.Make<Rigidbody2D>(0, 0);
        var data = new EnemyJumpData();
        var patrol = new EnemyJumpAndPatrolState(null, null);
        patrol.Setup(rb, data, null, 0);
        rb.linearVelocity = new Vector2(3, 3);
        patrol.JumpTo(rb, Vector2.zero, new Vector2(2, 0), 0.5f);
        Assert.Equal(4, rb.linearVelocity.x, 4);
        Assert.Equal(2.4525, rb.linearVelocity.y, 4);
        Assert.Equal(1, data.jumpReducer);
        // jumpReducer divides only the vertical part: 2.4525 / 2 = 1.22625.
        data.jumpReducer = 2;
        patrol.JumpTo(rb, Vector2.zero, new Vector2(2, 0), 0.5f);
        Assert.Equal(2.4525 / 2, rb.linearVelocity.y, 3);
        // EnemyJumpState uses the same formula: to (0, 1) in 1 s gives vy = 1 + 9.81 / 2 = 5.905.
        var hop = new EnemyJumpState(null, null);
        hop.Setup(rb, data);
        hop.JumpTo(rb, Vector2.zero, new Vector2(0, 1), 1);
        Assert.Equal(5.905, rb.linearVelocity.y, 4);
    }

    /// <summary>
    /// Each supported value, the string and null included, must come back equal after a JsonUtility
    /// round trip.
    /// </summary>
    [Fact]
    public void SerializableValueRoundTripsEverySupportedTypeThroughJson()
    {
        foreach (object value in new object[] { 7, 2.5f, true, "null", new Vector3(1, 2, 3), new Vector2(4, 5), null })
        {
            var entry = new Entry { id = 9, values = new List<SerializableValue> { new SerializableValue(value) } };
            Entry loaded = JsonUtility.FromJson<Entry>(JsonUtility.ToJson(entry));
            Assert.Equal(9, loaded.id);
            Assert.Equal(value, loaded.values[0].GetValue());
        }
        // A double is not one of the supported types and reads back as null.
        Assert.Null(new SerializableValue(2.5).GetValue());
    }

    /// <summary>
    /// Heal caps at full health, so 5 hearts show. Hearts follow health at 20 each, rounded up: 41
    /// shows 3 and 40 shows 2. Overkill stops at 0 hearts and leaves the player active.
    /// </summary>
    [Fact]
    public void DamageableClampsKeepsThePlayerAtZeroAndHeartsRoundUp()
    {
        Scene.Reset();
        Scene.Level();
        Scene.Play(1);
        var health = Scene.player.GetComponent<Damageable>();
        health.TakeDamage(50);
        health.Heal(80);
        Assert.Equal(5, Scene.Hearts());
        health.TakeDamage(59);
        Assert.Equal(3, Scene.Hearts());
        health.TakeDamage(1);
        Assert.Equal(2, Scene.Hearts());
        health.TakeDamage(150);
        Assert.Equal(0, Scene.Hearts());
        Assert.True(Scene.player && Scene.player.activeSelf);
    }

    [Fact]
    public void MenuWrapsBothWaysAndSendsLeftRightToTheParentInParentMode()
    {
        Scene.Reset();
        var menu = Scene.Make<UISelection>(0, 0);
        var list = new GameObject("Items", typeof(RectTransform), typeof(UISelectableEvents)).transform;
        for (int i = 0; i < 3; i++)
        {
            new GameObject("Item", typeof(RectTransform)).transform.SetParent(list);
            list.GetChild(i).position = new Vector3(0, -50 * i, 0);
        }
        int left = 0, right = 0;
        var onLeft = new UnityEngine.Events.UnityEvent();
        onLeft.AddListener(() => left++);
        var onRight = new UnityEngine.Events.UnityEvent();
        onRight.AddListener(() => right++);
        list.GetComponent<UISelectableEvents>().Set("onLeft", onLeft).Set("onRight", onRight);
        menu.cursor = Scene.Make("Cursor", 0, 0).transform;
        menu.Set("selectParent", list);
        var go = new InputAction.CallbackContext(true);
        menu.NextIndex(go);
        Scene.Play(1);
        menu.PreviousIndex(go);
        Scene.Play(1);
        // Previous from the first item wraps to the last at y=-100. The x of 50 is half the 100
        // default width of a new RectTransform.
        Scene.Near(new Vector3(50, -100, 0), menu.cursor.position);
        menu.NextIndex(go);
        Scene.Play(1);
        // Next from the last item wraps back to the first at y=0.
        Scene.Near(new Vector3(50, 0, 0), menu.cursor.position);
        // In parent mode Next goes to the list's onRight and Previous to onLeft, giving (2, 1),
        // and the cursor is hidden until the mode is turned off.
        menu.ActiveElementAsParent(true);
        menu.NextIndex(go);
        menu.PreviousIndex(go);
        menu.PreviousIndex(go);
        Scene.Play(1);
        Assert.Equal((2, 1), (left, right));
        Assert.False(menu.cursor.gameObject.activeSelf);
        menu.ActiveElementAsParent(false);
        Scene.Play(1);
        Assert.True(menu.cursor.gameObject.activeSelf);
    }

    /// <summary>
    /// Restarting partway through shows A1 again, and the caller's list must still hold its single
    /// entry.
    /// </summary>
    [Fact]
    public void SecondStartDialogueRestartsItAndLeavesTheCallersList()
    {
        Scene.Reset();
        Scene.Level();
        var lines = new List<LinkedDialogue> { Scene.Lines(Scene.player.transform, "A1", "A2") };
        var talk = Scene.Make<DialogueInteraction>(0, 2).Set("dialogues", lines);
        Scene.Play(1);
        talk.StartDialogue();
        Scene.Play(7);
        Assert.Equal("A2", Scene.Bubble());
        talk.StartDialogue();
        Scene.Play(5);
        Assert.Equal("A1", Scene.Bubble());
        Assert.Single(lines);
    }

    /// <summary>
    /// After the first dialogue has ended, the second must still show B1 four frames after it
    /// starts.
    /// </summary>
    [Fact]
    public void DialogueStartedAfterAnotherShowsItsFirstLineForItsWholeDelay()
    {
        Scene.Reset();
        Scene.Level();
        var first = Scene.Make<DialogueInteraction>(0, 2).Set("dialogues", new List<LinkedDialogue> { Scene.Lines(Scene.player.transform, "A1") });
        var second = Scene.Make<DialogueInteraction>(0, 2).Set("dialogues", new List<LinkedDialogue> { Scene.Lines(Scene.player.transform, "B1", "B2") });
        Scene.Play(1);
        first.StartDialogue();
        Scene.Play(10);
        Assert.Null(Scene.Bubble());
        second.StartDialogue();
        Scene.Play(4);
        Assert.Equal("B1", Scene.Bubble());
    }

    /// <summary>
    /// The slime's first hop goes right, and then the block it started on is removed. Once it
    /// stands still and grounded again, its next hop must also go right.
    /// </summary>
    [Fact]
    public void SlimeRetryLandsOnTheOtherSide()
    {
        Scene.Reset();
        Scene.Level(-30, 0.5f, false);
        var start = Scene.Box("Start", 0, -0.5f, 1, 1, false, Scene.GroundLayer);
        Scene.Box("Ledge", 4.5f, -0.5f, 6, 1, false, Scene.GroundLayer);
        var slime = Scene.Jumper<SlimeEnemy>(0).Set("jumpData", Scene.Jump(2, 1, 3, 1));
        var rb = slime.GetComponent<Rigidbody2D>();
        Assert.True(Scene.PlayUntil(() => rb.linearVelocity.x > 0));
        Object.Destroy(start.gameObject);
        Assert.True(Scene.PlayUntil(() => rb.linearVelocity.x == 0 && slime.IsGrounded()));
        Assert.True(Scene.PlayUntil(() => rb.linearVelocity.x != 0));
        Assert.True(rb.linearVelocity.x > 0);
    }
}
