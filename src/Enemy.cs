/*
 * Runs an enemy as a small state machine fed by 2D perception. Awake builds a patrol and an attack
 * state, starts in patrol and equips any linked mask, and Update then ticks whichever state is
 * current. States call DetectPlayer each tick. DetectPlayer grows or decays suspectTimer, shows it
 * as a bar through SuspectBarManager, and switches to attackState when the player is close, in
 * view or suspicion is full. The attack state returns through ChangeState(patrolState), and
 * subclasses replace both states in their own Awake.
 */
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;

[RequireComponent(typeof(NavMeshAgent))]
public class Enemy : MonoBehaviour, IDamageable
{
    [Header("Components")]
    public Animator animator;
    public Attack attack;
    public NavMeshAgent agent;

    [Space(15)]
    [SerializeField] private Transform groundCheck;
    [SerializeField] private Vector2 halfSizeGroundCheck;
    [SerializeField] private LayerMask groundMask;

    [SerializeField] private Mask linkedMask;
    [SerializeField] private Transform maskSocket;

    [Header("Perception Settings")]
    [SerializeField] private LayerMask playerMask;
    [SerializeField] private LayerMask obstacleMask;

    [Space(5)]
    [SerializeField] protected float suspectMaxTimer;

    [Space(10)]
    [SerializeField] protected float outOfViewTimeToStopFollowingPlayer;
    [SerializeField] protected float viewTriggerDistance;

    [Space(10)]
    [Header("Normal View Settings")]
    [SerializeField] protected float viewRadius;
    [SerializeField] protected float normalViewAngle;

    [Space(5)]
    [SerializeField] protected float normalSuspectMultiplier;

    [Space(10)]
    [Header("Periferical Settings")]
    [SerializeField] protected float perifericalViewAngle;
    [SerializeField] protected float perifericalViewTriggerDistance;

    [Space(5)]
    [SerializeField] protected float perifericalSuspectMultiplier;

    [Space(10)]
    [Header("Perception Settings")]
    [SerializeField] protected float perceptionDistance;
    [SerializeField] protected float triggerDistance;

    [Space(5)]
    [SerializeField] protected float perceptionSuspectMultiplier;

    [Space(10)]
    [SerializeField] protected Vector3 drawOffset;

    [Space(10)]
    [SerializeField] protected bool gizmos;

    [SerializeField] protected UnityEvent onDie;

    /// <summary>
    /// Weighted seconds of suspicion: it rises at a zone's multiplier per second of sight and falls
    /// at one per second when no player is seen.
    /// </summary>
    private float suspectTimer;
    protected EnemyState currentState;

    [HideInInspector] public EnemyState patrolState;
    [HideInInspector] public EnemyState attackState;

    public float SuspectMaxTimer => suspectMaxTimer;
    public float MaxDistance => viewRadius;
    public float OutOfViewTimeToStopFollow => outOfViewTimeToStopFollowingPlayer;


    /// <summary>
    /// Zero of the view angle; Flip keeps it in step with the sprite's facing.
    /// </summary>
    private Vector2 rightDirection = Vector2.right;

    private void Awake()
    {
        // The agent neither rotates nor re-orients the transform, so facing is set only by Flip.
        agent.updateUpAxis = false;
        agent.updateRotation = false;

        patrolState = new EnemyPatrolState(this);
        attackState = new EnemyAttackPlayer(this);
        currentState = patrolState;

        if (linkedMask != null) EquipMask(linkedMask);
    }

    /// <summary>
    /// The outgoing state's OnExit runs before the swap and that state is passed to the new
    /// OnEnter; callOnEnter false skips OnEnter. Re-entering the current state still runs both.
    /// </summary>
    public void ChangeState(EnemyState newState, bool callOnEnter = true)
    {
        currentState?.OnExit();
        EnemyState old = currentState;
        currentState = newState;
        // Back on patrol suspicion starts over, so a full bar does not switch straight back to
        // attack.
        if (newState == patrolState)
            suspectTimer = 0;

        if (callOnEnter)
            currentState.OnEnter(old);
    }

    public bool IsInState<T>() => currentState is T;

    private void Update()
    {
        currentState?.Update();
    }

    /// <summary>
    /// Each Player-tagged collider within viewRadius that has a clear line is sorted by angle.
    /// Under normalViewAngle it attacks inside viewTriggerDistance and otherwise gains suspicion.
    /// Under perifericalViewAngle it gains suspicion only inside perifericalViewTriggerDistance.
    /// Beyond that it gains suspicion only inside perceptionDistance. Inside triggerDistance it
    /// attacks at any angle.
    /// </summary>
    public virtual void DetectPlayer()
    {
        Collider2D[] allDetectedPlayer = Physics2D.OverlapCircleAll(transform.position, viewRadius, playerMask);
        Transform player = null;
        float angle = 0f;
        foreach (Collider2D player2D in allDetectedPlayer)
        {
            if (player2D.gameObject.CompareTag("Player") && !IsViewObstructed(player2D.transform))
            {
                player = player2D.transform;
                // Signed degrees from facing: facing right with the player straight behind gives
                // ±180, so only perception or triggerDistance applies.
                angle = Vector2.SignedAngle(rightDirection, player.position - transform.position);
                float distance = Vector3.Distance(transform.position, player.position);

                // Normal View
                if (Mathf.Abs(angle) < normalViewAngle)
                {
                    if (distance < viewTriggerDistance)
                        ChangeState(attackState);
                    else
                        suspectTimer += Time.deltaTime * normalSuspectMultiplier;
                }
                else if (Mathf.Abs(angle) < perifericalViewAngle) // Perifical Detection
                {
                    if (distance < perifericalViewTriggerDistance)
                        suspectTimer += Time.deltaTime * perifericalSuspectMultiplier;
                }
                else if (distance < perceptionDistance) // Passive Perception
                {
                    suspectTimer += Time.deltaTime * perceptionSuspectMultiplier;
                }

                // Override View Aggro
                if (distance < triggerDistance)
                    ChangeState(attackState);
            }
        }

        // Suspicion decays only on frames with no player seen, and no further than zero.
        if (player == null)
            suspectTimer = Mathf.Max(0, suspectTimer - Time.deltaTime);

        // Check if max suspects
        if ((suspectMaxTimer - suspectTimer) < 0.1f)
            ChangeState(attackState);

        // With suspectMaxTimer 3 and normalSuspectMultiplier 2, steady normal view reaches 2.9 and
        // attacks after about 1.45 s. Below 0.1 the bar is removed rather than drawn near empty.
        if (suspectTimer > 0.1f)
            SuspectBarManager.Instance.UpdateSuspectBar(this, suspectTimer);
        else
            SuspectBarManager.Instance.RemoveBar(this);
    }

    /// <summary>
    /// True when anything on obstacleMask crosses the segment from enemy to target.
    /// </summary>
    public bool IsViewObstructed(Transform target) => Physics2D.Linecast(transform.position, target.position, obstacleMask);

    public void Attack()
    {
        attack.AttackCombo();
    }

    /// <summary>
    /// Only the sign of the x scale changes, and rightDirection turns with it so the view cone
    /// follows the sprite.
    /// </summary>
    public void Flip(bool facingRight)
    {
        Vector3 scale = transform.localScale;
        scale.x = facingRight ? Mathf.Abs(scale.x) : -Mathf.Abs(scale.x);
        transform.localScale = scale;
        rightDirection = facingRight ? Vector2.right : Vector2.left;
    }

    public bool IsGrounded()
    {
        // Grounded means a groundMask collider overlaps an unrotated box of halfSizeGroundCheck at
        // groundCheck.
        return Physics2D.OverlapBox(groundCheck.position, halfSizeGroundCheck, 0f, groundMask) != null;
    }

    public void TakenDamage()
    {
    }

    public void Die()
    {
        if (linkedMask != null)
        {
            linkedMask.Drop();
            linkedMask.Enable();
        }

        onDie.Invoke();
    }

    /// <summary>
    /// The mask is disabled and parked at the socket's origin; keeping it in linkedMask lets Die
    /// drop and re-enable it.
    /// </summary>
    public void EquipMask(Mask mask)
    {
        mask.Disable();
        mask.transform.SetParent(maskSocket);
        mask.transform.localPosition = Vector3.zero;
        linkedMask = mask;
    }
}
