/*
 * Sets up a walking and hopping enemy on its Rigidbody2D with the NavMeshAgent disabled.
 * EnemyJumpAndPatrolState follows path at speed, and EnemyAttackPlayerJump hops toward the player.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Rigidbody2D))]
public class SpiderEnemy : Enemy
{
    private Rigidbody2D rb;

    [SerializeField] private EnemyJumpData jumpData;
    [SerializeField] private EnemyJumpData jumpAttackData;

    [SerializeField] private List<Transform> path;
    [SerializeField] private float speed;
    [SerializeField] private bool isStatic;

    private void Awake()
    {
        agent.enabled = false;
        rb = GetComponent<Rigidbody2D>();

        // A static spider still gets its states. With this component disabled, FixedUpdate does
        // not tick them until UnStatic re-enables it.
        if (isStatic) enabled = false;

        EnemyJumpAndPatrolState enemyJumpState = new EnemyJumpAndPatrolState(this, animator);
        enemyJumpState.Setup(rb, jumpData, path, speed);
        patrolState = enemyJumpState;
        EnemyAttackPlayerJump enemyAttackPlayerJump = new EnemyAttackPlayerJump(this, animator);
        enemyAttackPlayerJump.Setup(rb, jumpAttackData);
        attackState = enemyAttackPlayerJump;
        currentState = patrolState;
    }

    private void FixedUpdate()
    {
        currentState?.Update();
    }

    public void UnStatic() => enabled = true;
}
