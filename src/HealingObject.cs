/*
 * Pickup that heals a Player-tagged collider carrying a Damageable by heal, then destroys itself;
 * other colliders leave it in place.
 */
using UnityEngine;

public class HealingObject : MonoBehaviour
{
    [SerializeField] private float heal;
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player") && collision.TryGetComponent<Damageable>(out var damageable))
        {
            damageable.Heal(heal);
            Destroy(gameObject);
        }
    }
}
