/*
 * Chases the player over the NavMesh, strikes within stopping distance, then backs off to a random
 * point near the player before chasing again. A timer counts time out of range or behind cover and
 * returns the enemy to patrol once it passes OutOfViewTimeToStopFollow.
 */
using UnityEngine;

public class EnemyAttackPlayer : EnemyState
{
    public EnemyAttackPlayer(Enemy enemy) : base(enemy)
    {
    }

    private Transform player;
    private float timer;
    private bool goToRestore;
    public override void OnEnter(EnemyState oldState)
    {
        SuspectBarManager.Instance.RemoveBar(enemy);
        timer = 0f;
        if (!player)
            player = GameObject.FindGameObjectWithTag("Player").transform;
    }

    public override void OnExit()
    {
    }

    public override void Update()
    {
        float distance = Vector3.Distance(enemy.transform.position, player.transform.position);
        // goToRestore blocks another strike until the agent reaches the retreat point, picked
        // within 10 units of the player.
        if (distance <= enemy.agent.stoppingDistance && !goToRestore)
        {
            Debug.Log(enemy.agent.remainingDistance.ToString() + "   " + distance.ToString() + "    " + enemy.agent.stoppingDistance.ToString());
            enemy.Attack();
            goToRestore = true;
            enemy.agent.SetDestination(AIUtilis.GetRandomNavMeshPoint(player.position, 10f));
        }

        enemy.Flip(player.position.x > enemy.transform.position.x);

        if (!goToRestore)
        {
            enemy.agent.SetDestination(player.position);
        }
        else if (!enemy.agent.pathPending && enemy.agent.remainingDistance <= enemy.agent.stoppingDistance)
        {
            goToRestore = false;
        }

        // Lost means beyond viewRadius or blocked. Clear frames wind the timer back, so with a
        // limit of 3 the player must stay hidden about 3 s more than seen.
        if (Vector3.Distance(player.position, enemy.transform.position) > enemy.MaxDistance || enemy.IsViewObstructed(player))
        {
            timer += Time.deltaTime;

            if (timer > enemy.OutOfViewTimeToStopFollow)
            {
                enemy.ChangeState(enemy.patrolState);
            }
        }
        else if (timer > 0f)
        {
            timer -= Time.deltaTime;
        }
    }
}
