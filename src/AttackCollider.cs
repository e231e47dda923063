/*
 * Damages, pushes and hit-stops every Damageable that overlaps this trigger. Each target is hit
 * once while it sits in damagedObjects. Disabling the component empties that cache. If
 * clearDamagedObjectCacheWithTime is set, each entry is also dropped attackCoolDown seconds after
 * its hit, so a target that stays inside can be hit again. Knockback is applied only to pushable
 * targets that have a Rigidbody2D, and an IDamageable on a pushable target is told it took damage.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

public class AttackCollider : MonoBehaviour
{
    [SerializeField] bool justHorizontal;

    [Header("Damage")]
    [SerializeField] float damageAmount = 1f;

    [Space(5)]
    [SerializeField] float pushForce = 10f;
    [SerializeField] float pushUpForce = 10f;

    [Space(5)]
    [SerializeField] float hitStopTime = 0.1f;
    [SerializeField] float attackCoolDown = 1f;

    [Space(5)]
    [SerializeField] Collider2D parentIgnore;

    [Space(15)]
    [SerializeField] bool clearDamagedObjectCacheWithTime;

    /// <summary>
    /// OnTriggerStay2D fires on every physics step while a collider overlaps, so this list is what
    /// keeps one overlap from dealing damage again and again.
    /// </summary>
    List<Damageable> damagedObjects = new List<Damageable>();

    /// <summary>
    /// Clearing on disable means the next time the collider is enabled it can hit the same targets
    /// again.
    /// </summary>
    public void OnDisable()
    {
        damagedObjects.Clear();
    }

    private void OnTriggerStay2D(Collider2D collision)
    {
        // Skips the wielder's own collider so the attack never hits its owner.
        if (collision == parentIgnore)
        {
            return;
        }

        if (collision.TryGetComponent(out Damageable damageable))
        {
            if (!damagedObjects.Contains(damageable))
            {
                
                Debug.Log("Hit " + collision.name);
                damageable.TakeDamage(damageAmount);
                damagedObjects.Add(damageable);

                if (damageable.isPushable)
                {
                    if (damageable.TryGetComponent(out IDamageable idamageable))
                    {
                        idamageable.TakenDamage();
                    }

                    if (damageable.TryGetComponent(out Rigidbody2D rb2d))
                    {
                        // The velocity is zeroed only when some push will follow, so the impulse
                        // replaces the target's current motion instead of adding to it.
                        if (pushForce > 0 || pushUpForce > 0)
                        {
                            rb2d.linearVelocity = Vector2.zero;
                        }

                        // The direction points from this collider to the hit object. When
                        // justHorizontal zeroes y, the vector is not normalized again: (0.6, 0.8)
                        // becomes (0.6, 0), giving a horizontal push of 0.6 × pushForce.
                        Vector2 dir = (collision.transform.position - transform.position).normalized;

                        if (justHorizontal)
                        {
                            dir.y = 0;
                        }

                        rb2d.AddForce(dir * pushForce + Vector2.up * pushUpForce, ForceMode2D.Impulse);
                    }
                }

                // Each new hit asks for a hit stop, including hits on non-pushable targets.
                HitstopManager.instance.RequestHitStop(hitStopTime);

                if (clearDamagedObjectCacheWithTime)
                {
                    WaitCooldownAndRemoveFromCache(damageable);
                }
            }
        }
    }

    async void WaitCooldownAndRemoveFromCache(Damageable damageable)
    {
        // Converts seconds to milliseconds and truncates, so attackCoolDown 1 waits 1000 ms.
        await Task.Delay((int)(attackCoolDown * 1000));
        damagedObjects.Remove(damageable);
    }
}
