/*
 * A trigger that kills any Damageable entering it. With filterOnlyPlayer set, only Player-tagged
 * objects die, and deathSound plays at the zone. A gizmo draws a translucent red box sized by the
 * local scale.
 */
using UnityEngine;

public class DeathZone : MonoBehaviour
{
    public AudioClip deathSound;
    [SerializeField] bool filterOnlyPlayer;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.TryGetComponent(out Damageable damageable))
        {
            if (filterOnlyPlayer)
            {
                if (damageable.gameObject.CompareTag("Player"))
                {
                    damageable.Die();
                    AudioSource.PlayClipAtPoint(deathSound, transform.position);
                }
            }
            else
            {
                // In this branch death plays no sound.
                damageable.Die();
            }
        }
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = new Color(Color.red.r, 0, 0, 0.25f);
        Gizmos.DrawCube(transform.position, transform.localScale);
    }
}
