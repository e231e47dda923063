/*
 * An invisible trigger that registers itself with CheckpointManager each time a Player-tagged
 * collider enters. GetPos gives the respawn point, which is its position plus offset.
 */
using UnityEngine;

public class Checkpoint : MonoBehaviour
{
    [SerializeField] Vector3 offset;

    private void Start()
    {
        if(TryGetComponent(out SpriteRenderer spriteRenderer)) 
        {
            spriteRenderer.enabled = false;
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            CheckpointManager.Instance.AddCheckpoint(this);
        }
    }

    public Vector3 GetPos()
    {
        return transform.position + offset;
    }
}
