/*
 * Attack hop for jumping enemies: it keeps EnemyJumpState's landing and timing loop but aims each
 * hop at the player instead of alternating sides.
 */
using UnityEngine;

public class EnemyAttackPlayerJump : EnemyJumpState
{
    public EnemyAttackPlayerJump(Enemy enemy, Animator anim) : base(enemy, anim)
    {
    }

    public override void CalculateJump(Vector2 offset, bool tryAgain)
    {
        bool playerOnRight = player.position.x > enemy.transform.position.x;
        offset.x = playerOnRight ? Mathf.Abs(offset.x) : -Mathf.Abs(offset.x);
        enemy.Flip(playerOnRight);
        Vector3 targetPos = Vector3.zero;
        // Within |offset.x| + 3 the hop targets the player directly; with offset.x 4 that is 7
        // units. Farther away it hops one offset toward the player, onto ground found below or
        // else to the bare offset point.
        if (Vector3.Distance(enemy.transform.position, player.position) < Mathf.Abs(offset.x) + 3f)
        {
            targetPos = player.position;
            JumpTo(rb, enemy.transform.position, targetPos, jumpData.amplitudeAndSpeed);
        }
        else
        {
            var hit = Physics2D.Raycast((Vector2)enemy.transform.position + offset, Vector2.down, jumpData.jumpDownTrace, jumpData.mask);
            if (hit.transform != null)
            {
                targetPos = hit.point;
            }
            else
            {
                targetPos = (Vector2)enemy.transform.position + offset;
            }
            JumpTo(rb, enemy.transform.position, targetPos, jumpData.amplitudeAndSpeed);
        }
    }
}
