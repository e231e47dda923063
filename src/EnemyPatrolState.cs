/*
 * Patrols a NavMesh agent by picking a new destination each time it has arrived: a random point
 * within 10 units or the next waypoint of a looping path. It faces the way it will move.
 */
using UnityEngine;
using UnityEngine.AI;

public class EnemyPatrolState : EnemyState
{
    private int patrolIndex;
    private bool randomPoint;
    private Transform[] path = new Transform[0];

    public EnemyPatrolState(Enemy enemy) : base(enemy)
    {
    }

    public void Setup(bool randomPoint, Transform[] path)
    {
        this.randomPoint = randomPoint;
        this.path = path;
    }
    public override void OnEnter(EnemyState oldState)
    {
    }

    public override void OnExit()
    {
    }

    public override void Update()
    {
        enemy.DetectPlayer();
        // Arrival means no path is being computed and remaining distance is within stopping
        // distance.
        if (!enemy.agent.pathPending && enemy.agent.remainingDistance <= enemy.agent.stoppingDistance)
        {
            Vector3 destination = enemy.transform.position;
            if (randomPoint)
            {
                destination = AIUtilis.GetRandomNavMeshPoint(enemy.transform.position, 10f);
            }
            else
            {
                if (path != null && path.Length > 0)
                {
                    // The index advances before use, so three waypoints run 1, 2, 0, 1. An empty
                    // path or a missing waypoint switches to random points for good, starting at
                    // the next arrival check.
                    patrolIndex = (patrolIndex + 1) % path.Length;
                    if (path[patrolIndex] == null)
                    {
                        randomPoint = true;
                        return;
                    }
                    destination = path[patrolIndex].position;
                }
                else
                {
                    randomPoint = true;
                    return;
                }
            }

            enemy.agent.SetDestination(destination);
            enemy.Flip(destination.x > enemy.transform.position.x);
        }
    }
}
