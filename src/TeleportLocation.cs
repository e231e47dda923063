/*
 * Handles a door trigger that moves the player somewhere else. When the player enters, or leaves
 * if evaluateOnExit is set, the script runs onEnter and switches the camera. It then works out a
 * target next to teleportPos and steps that target away from other door triggers. Finally a
 * coroutine slides the player there over duration seconds, with player control and the collider
 * turned off.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;

public class TeleportLocation : MonoBehaviour
{
    [Header("Teleport Settings")]
    [SerializeField] private Transform teleportPos;
    [SerializeField] private bool evaluateOnExit = false;
    /// <summary>
    /// Picks the axis that AdjustLocation steps along: vertical when set, horizontal otherwise.
    /// </summary>
    [SerializeField] private bool teleportOnY = false;
    [SerializeField] private bool teleport = true;
    [SerializeField] private bool useRelativeOffset = true;
    /// <summary>
    /// Picks the direction of each step: up or left when set, down or right when not.
    /// </summary>
    [SerializeField] private bool rightOrDownDoor = true;
    [SerializeField] private float duration = 0.75f;
    [SerializeField] private Vector2 offset;

    [Space(10)]
    [Header("Events")]
    [SerializeField] private UnityEvent onEnter;

    [Header("Camera Settings")]
    [SerializeField] private CameraPointSettings cameraPointSettings;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (!evaluateOnExit)
            EvaluateCollision(collision);
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (evaluateOnExit)
            EvaluateCollision(collision);
    }

    public void EvaluateCollision(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            // The tag alone is not enough; without a PlayerController nothing happens.
            var player = collision.GetComponent<PlayerController>();
            if (player != null)
            {
                onEnter?.Invoke();
                cameraPointSettings.SetCamera();
                if (teleport)
                {
                    Vector3 target = teleportPos.position;
                    target.z = player.transform.position.z;
                    // Example: teleportPos (10, 2), player y 5 and offset (1, 0.5) give (11, 5.5)
                    // here, so the player keeps their height, or (11, 2.5) in the else branch.
                    if (useRelativeOffset)
                    {
                        target.y = player.transform.position.y + offset.y;
                        target.x += offset.x;
                    }
                    else
                    {
                        target += (Vector3)offset;
                    }
                    target = AdjustLocation(player, target);
                    StartCoroutine(MovePlayer(player, target));
                }
            }
        }
    }

    private IEnumerator MovePlayer(PlayerController player, Vector3 target)
    {
        var startPos = player.transform.position;
        float timer = 0;
        player.EnableUpdate(false);
        // While the collider is off the player raises no trigger callbacks, so the door at the
        // target does not fire again during the slide.
        player.GetComponent<Collider2D>().enabled = false;

        // A duration of 0 or less skips the loop and places the player at the target at once.
        while (timer < duration)
        {
            player.transform.position = Vector3.Lerp(startPos, target, timer / duration);
            timer += Time.deltaTime;
            yield return null;
        }
        // Snaps to the exact target, because the last loop step stops short of t = 1.
        player.transform.position = target;
        player.EnableUpdate(true);
        player.ResetMovement();
        player.GetComponent<Collider2D>().enabled = true;
    }

    /// <summary>
    /// Tests a capsule the size of the player's collider at the position. If no door overlaps it,
    /// and the downward cast either hits nothing or hits something that is not a door, the position
    /// is used. Otherwise the method calls itself 0.1 units further along the chosen axis, with no
    /// limit on the number of steps.
    /// </summary>
    public Vector3 AdjustLocation(PlayerController player, Vector3 position)
    {
        var collider = player.GetComponent<CapsuleCollider2D>();
        var overlap = Physics2D.OverlapCapsuleAll(position, collider.size, collider.direction, 0);

        if (CheckOverlap(overlap))
        {
            // The cast runs down with no distance limit, so hitting a door anywhere below also
            // causes another step.
            var raycast = Physics2D.CapsuleCast(position, collider.size, collider.direction, 0, Vector2.down, Mathf.Infinity);
            if (raycast)
            {
                Debug.DrawLine(position, position + Vector3.down * 5, Color.green, 2);
                TeleportLocation tl;
                if (!raycast.transform.TryGetComponent(out tl))
                {
                    return position;
                }
            }
            else
            {
                return position;
            }
        }

        if (teleportOnY)
        {
            Debug.DrawLine(position, position + (rightOrDownDoor ? Vector3.up : Vector3.down) * 0.1f, Color.red, 2);
            return AdjustLocation(player, position + (rightOrDownDoor ? Vector3.up : Vector3.down) * 0.1f);
        }
        else
        {
            Debug.DrawLine(position, position + (rightOrDownDoor ? Vector3.left : Vector3.right) * 0.1f, Color.red, 2);
            return AdjustLocation(player, position + (rightOrDownDoor ? Vector3.left : Vector3.right) * 0.1f);
        }
    }

    /// <summary>
    /// Returns false as soon as any overlapping collider has a TeleportLocation. It returns true
    /// for an empty array or one with no doors.
    /// </summary>
    public bool CheckOverlap(Collider2D[] overlap)
    {
        if (overlap.Count() > 0)
        {
            foreach (Collider2D obj in overlap)
            {
                TeleportLocation tl;
                if (obj.TryGetComponent(out tl))
                {
                    return false;
                }
            }
        }
        return true;
    }
}
