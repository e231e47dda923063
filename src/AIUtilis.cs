/*
 * Picks a random point inside a sphere of the given radius around center, then moves it to the
 * nearest NavMesh position within that same radius, over all areas. If no NavMesh position is
 * found, it returns Vector3.zero.
 */
using UnityEngine;

public static class AIUtilis
{
    public static Vector3 GetRandomNavMeshPoint(Vector3 center, float radius)
    {
        Vector3 randomDirection = Random.insideUnitSphere * radius + center;
        UnityEngine.AI.NavMeshHit hit;
        Vector3 finalPosition = Vector3.zero;
        if (UnityEngine.AI.NavMesh.SamplePosition(randomDirection, out hit, radius, UnityEngine.AI.NavMesh.AllAreas))
        {
            finalPosition = hit.position;
        }
        return finalPosition;
    }
}
