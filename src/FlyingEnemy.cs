/*
 * Sets up a NavMesh-driven enemy that patrols the serialized path or random points and chases with
 * EnemyAttackPlayer.
 */
using UnityEngine;
using UnityEngine.AI;

[RequireComponent(typeof(NavMeshAgent))]
public class FlyingEnemy : Enemy
{
    [Header("Locomotion Settings")]
    [SerializeField] private Transform[] path = new Transform[0];
    public bool randomPoint, staticEnemy;

    public Transform[] Path => path;

    private void Awake()
    {
        agent.updateUpAxis = false;
        agent.updateRotation = false;

        // A static enemy switches off its agent and this component before any state is built, so
        // nothing ticks while it stays disabled.
        if (staticEnemy)
        {
            agent.enabled = false;
            enabled = false;
            return;
        }

        EnemyPatrolState enemyPatrolState = new EnemyPatrolState(this);
        enemyPatrolState.Setup(randomPoint, path);
        patrolState = enemyPatrolState;
        attackState = new EnemyAttackPlayer(this);
        currentState = patrolState;
    }

    private void Update()
    {
        currentState?.Update();
    }
}
