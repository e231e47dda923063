/*
 * Makes a Rigidbody2D enemy hop back and forth in place while watching for the player. Each tick
 * runs perception and, when grounded with canJump set, starts WaitAndJump. WaitAndJump waits,
 * jumps, flips switchLeft for the next hop and restores canJump after a one-second cooldown, and
 * the Land and Jump animator flags follow that cycle. EnemyAttackPlayerJump inherits this loop and
 * changes only how a hop is aimed.
 */
using System.Threading.Tasks;
using UnityEngine;

public class EnemyJumpState : EnemyState
{
    protected Rigidbody2D rb;
    protected EnemyJumpData jumpData;
    protected Transform player;

    public EnemyJumpState(Enemy enemy, Animator anim) : base(enemy, anim)
    {
    }

    public void Setup(Rigidbody2D rb, EnemyJumpData jumpData)
    {
        this.rb = rb;
        this.jumpData = jumpData;
    }
    public override void OnEnter(EnemyState oldState)
    {
        player = GameObject.FindWithTag("Player").transform;
    }

    public override void OnExit()
    {
    }

    protected bool canJump = true;
    private bool switchLeft;
    public override void Update()
    {
        enemy.DetectPlayer();
        if (enemy.IsGrounded() && canJump)
        {
            anim.SetBool("Land", true);
            anim.SetBool("Jump", false);
            WaitAndJump();
        }
        else
        {
            // During the wait and cooldown the Jump flag shows even on the ground.
            anim.SetBool("Land", false);
            anim.SetBool("Jump", true);
        }
    }

    public async void WaitAndJump()
    {
        canJump = false;
        await Task.Delay((int)(1000 * jumpData.waitToJump));
        if (enemy == null) return;
        CalculateJump(jumpData.jumpCalculateOffset, true);
        // switchLeft starts false, so hops go right, left, right when each probe finds ground.
        switchLeft = !switchLeft;
        await Task.Delay(1000);
        canJump = true;
    }

    /// <summary>
    /// Faces and mirrors toward the current side, then lands where a downward ray of jumpDownTrace
    /// from the offset point hits jumpData.mask.
    /// </summary>
    public virtual void CalculateJump(Vector2 offset, bool tryAgain)
    {
        Debug.DrawLine(enemy.transform.position, enemy.transform.position + (Vector3)offset, Color.blue);
        Debug.DrawLine(enemy.transform.position + (Vector3)offset, enemy.transform.position + (Vector3)offset + Vector3.down * jumpData.jumpDownTrace, Color.blue);
        offset.x = switchLeft ? -offset.x : offset.x;
        enemy.Flip(!switchLeft);
        var hit = Physics2D.Raycast((Vector2)enemy.transform.position + offset, Vector2.down, jumpData.jumpDownTrace, jumpData.mask);
        if (hit.transform != null)
        {
            JumpTo(rb, enemy.transform.position, hit.point, jumpData.amplitudeAndSpeed);
        }
        else
        {
            if (tryAgain)
            {
                // offset is mirrored already and the retry mirrors it again, so the sign is undone
                // here for the retry to land on the other side.
                CalculateJump(new Vector2(switchLeft ? offset.x : -offset.x, offset.y), false);
            }
            else
            {
                JumpTo(rb, enemy.transform.position, (Vector2)enemy.transform.position + offset, jumpData.amplitudeAndSpeed);
            }
        }
    }

    /// <summary>
    /// Same flight-time launch as the patrol state's JumpTo but without jumpReducer. With T 0.5, g
    /// 9.81, dx 2, dy 1 it gives (4, 4.45).
    /// </summary>
    public void JumpTo(Rigidbody2D rb, Vector2 start, Vector2 target, float amplitudeAndSpeed)
    {
        Vector2 delta = target - start;
        float dx = delta.x;
        float dy = delta.y;

        float gravity = Mathf.Abs(Physics2D.gravity.y * rb.gravityScale);

        float forceX = dx / amplitudeAndSpeed;
        float forceY = (dy + 0.5f * gravity * amplitudeAndSpeed * amplitudeAndSpeed) / amplitudeAndSpeed;

        Vector2 force = new Vector2(forceX, forceY);

        rb.linearVelocity = Vector2.zero;
        rb.AddForce(force, ForceMode2D.Impulse);
    }
}
