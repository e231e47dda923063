using UnityEngine;

/// <summary>
/// The player's component. Its death reloads the scene from the last save.
/// </summary>
public class PlayerController : MonoBehaviour, IDamageable
{
    private Rigidbody2D rb;

    private void Awake()
    {
        rb = GetComponent<Rigidbody2D>();
    }

    public void EnableUpdate(bool value)
    {
        enabled = value;
    }

    public void ResetMovement()
    {
        rb.linearVelocity = Vector2.zero;
    }

    public void TakenDamage()
    {
    }

    public void Die()
    {
        CheckpointManager.Instance.TryRestoreToSave();
    }
}
