/*
 * Moves a Rigidbody2D enemy along a looped list of waypoints by walking and hopping. Each tick
 * runs perception first. While grounded and not waiting on a hop, it then probes ahead for solid
 * ground, advances the waypoint within 0.3 units and may pause. Walking speed toward the waypoint
 * is set whenever grounded and not rising. canJump, stopped and switchLeft are shared with the
 * async WaitAndJump and WaitAndStopIdle, which clear and restore them after delays.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

public class EnemyJumpAndPatrolState : EnemyState
{
    protected Rigidbody2D rb;
    protected EnemyJumpData jumpData;
    protected Transform player;
    protected List<Transform> path;
    /// <summary>
    /// Waypoint being walked to; reset to 0 on each OnEnter.
    /// </summary>
    private int actualIndex;
    private float speed;

    public EnemyJumpAndPatrolState(Enemy enemy, Animator anim) : base(enemy, anim)
    {
    }

    public void Setup(Rigidbody2D rb, EnemyJumpData jumpData, List<Transform> path, float speed)
    {
        this.rb = rb;
        this.jumpData = jumpData;
        this.path = path;
        this.speed = speed;
    }
    public override void OnEnter(EnemyState oldState)
    {
        player = GameObject.FindWithTag("Player").transform;
        actualIndex = 0;
    }

    public override void OnExit()
    {

    }

    protected bool canJump = true;
    private bool switchLeft;
    private bool stopped;
    private float idleCheckTimer;

    public override void Update()
    {
        // Perception runs before the stopped check, so a paused enemy still notices the player.
        enemy.DetectPlayer();

        if (stopped) return;

        bool isGrounded = enemy.IsGrounded();
        anim.SetBool("Land", isGrounded);
        if (canJump && isGrounded)
        {
            Vector2 offset = jumpData.jumpCalculateOffset;
            offset.x = switchLeft ? -offset.x : offset.x;
            enemy.Flip(!switchLeft);
            Debug.DrawLine(enemy.transform.position, enemy.transform.position + (Vector3)offset, Color.blue);
            Debug.DrawLine(enemy.transform.position + (Vector3)offset, enemy.transform.position + (Vector3)offset + Vector3.down * jumpData.jumpDownTrace, Color.blue);
            RaycastHit2D hit = Physics2D.Raycast((Vector2)enemy.transform.position + offset, Vector2.down, jumpData.jumpDownTrace, jumpData.mask);
            // A hop starts only when the probe hits a non-trigger collider. WaitAndJump clears
            // canJump at once, so no further probe runs during its wait.
            if (hit.transform != null && !hit.collider.isTrigger)
            {
                WaitAndJump();
            }

            anim.SetBool("Walk", true);
            if (Vector3.Distance(enemy.transform.position, path[actualIndex].position) < 0.3f)
            {
                actualIndex = (actualIndex + 1) % path.Count;
            }

            // Counts only grounded, jump-ready ticks; every 5 s of those there is a 30% chance to
            // pause for 2 s.
            idleCheckTimer += Time.deltaTime;
            if (idleCheckTimer > 5f)
            {
                idleCheckTimer = 0f;
                if (Random.value <= 0.3f)
                {
                    stopped = true;
                    WaitAndStopIdle();
                }
            }
        }

        switchLeft = path[actualIndex].position.x < enemy.transform.position.x;
        // Velocity is speed × deltaTime, so speed must be large; speed 100 at a 0.02 step gives 2
        // units/s. It is set only on the ground and not while rising, so a jump keeps its arc.
        if (isGrounded && rb.linearVelocity.y <= 0f) rb.linearVelocityX = (switchLeft ? -1 : 1) * Time.deltaTime * speed;
    }

    /// <summary>
    /// Waits waitToJump seconds, hops without a mirrored retry, then re-allows hops. Unity's == is
    /// true for a destroyed enemy, so nothing runs after it is gone.
    /// </summary>
    public async void WaitAndJump()
    {
        anim.SetBool("Jump", true);
        canJump = false;
        await Task.Delay((int)(1000 * jumpData.waitToJump));
        if (enemy == null) return;
        CalculateJump(jumpData.jumpCalculateOffset, false);
        anim.SetBool("Jump", false);
        canJump = true;
        await Task.Delay(1000);
    }

    public async void WaitAndStopIdle()
    {
        anim.SetBool("Walk", false);
        await Task.Delay(2000);
        if (enemy == null) return;
        stopped = false;
    }

    /// <summary>
    /// offset is mirrored when walking left. A downward ray from the offset point then picks the
    /// landing spot. On a miss, tryAgain retries once on the other side; otherwise the hop aims at
    /// the bare offset point.
    /// </summary>
    public virtual void CalculateJump(Vector2 offset, bool tryAgain)
    {
        Debug.DrawLine(enemy.transform.position, enemy.transform.position + (Vector3)offset, Color.blue);
        Debug.DrawLine(enemy.transform.position + (Vector3)offset, enemy.transform.position + (Vector3)offset + Vector3.down * jumpData.jumpDownTrace, Color.blue);
        offset.x = switchLeft ? -offset.x : offset.x;
        var hit = Physics2D.Raycast((Vector2)enemy.transform.position + offset, Vector2.down, jumpData.jumpDownTrace, jumpData.mask);
        if (hit.transform != null)
        {
            JumpTo(rb, enemy.transform.position, hit.point, jumpData.amplitudeAndSpeed);
        }
        else
        {
            if (tryAgain)
            {
                CalculateJump(new Vector2(-offset.x, offset.y), false);
            }
            else
            {
                JumpTo(rb, enemy.transform.position, (Vector2)enemy.transform.position + offset, jumpData.amplitudeAndSpeed);
            }
        }
    }

    /// <summary>
    /// amplitudeAndSpeed acts as flight time T: horizontal dx/T and vertical (dy + ½gT²)/T reach
    /// the target after T, with the vertical part divided by jumpReducer. With g 9.81, T 1, dx 4,
    /// dy 0 this gives (4, 4.905). As an impulse these equal velocities only for mass 1.
    /// </summary>
    public void JumpTo(Rigidbody2D rb, Vector2 start, Vector2 target, float amplitudeAndSpeed)
    {
        Vector2 delta = target - start;
        float dx = delta.x;
        float dy = delta.y;

        float gravity = Mathf.Abs(Physics2D.gravity.y * rb.gravityScale);

        // A zero reducer is written back as 1 on jumpData itself, avoiding a division by zero.
        if (jumpData.jumpReducer == 0f)   jumpData.jumpReducer = 1;

        float forceX = dx / amplitudeAndSpeed;
        float forceY = ((dy + 0.5f * gravity * amplitudeAndSpeed * amplitudeAndSpeed) / amplitudeAndSpeed) / jumpData.jumpReducer;

        Vector2 force = new Vector2(forceX, forceY);

        // Clearing velocity first keeps walking or falling speed out of the jump.
        rb.linearVelocity = Vector2.zero;
        rb.AddForce(force, ForceMode2D.Impulse);
    }
}
