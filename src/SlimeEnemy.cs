/*
 * Sets up a hopping enemy moved by its Rigidbody2D with the NavMeshAgent disabled. EnemyJumpState
 * hops it in place on patrol and EnemyAttackPlayerJump hops it at the player. Each state has its
 * own EnemyJumpData, and both share one body and animator.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody2D))]
public class SlimeEnemy : Enemy
{
    private Rigidbody2D rb;

    [SerializeField] private EnemyJumpData jumpData;
    [SerializeField] private EnemyJumpData jumpAttackData;

    private void Awake()
    {
        agent.enabled = false;
        rb = GetComponent<Rigidbody2D>();
        EnemyJumpState enemyJumpState = new EnemyJumpState(this, animator);
        enemyJumpState.Setup(rb, jumpData);
        patrolState = enemyJumpState;
        EnemyAttackPlayerJump enemyAttackPlayerJump = new EnemyAttackPlayerJump(this, animator);
        enemyAttackPlayerJump.Setup(rb, jumpAttackData);
        attackState = enemyAttackPlayerJump;
        currentState = patrolState;
    }

    private void Update()
    {
        currentState?.Update();
    }
}
