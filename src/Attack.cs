/*
 * Limits how often an attack can start. AttackCombo plays the "defaultAttack" animator state only
 * while canAttack is set, then clears the flag. Update counts up timer until it passes coolDown
 * and then sets the flag again.
 */
using UnityEngine;

public class Attack : MonoBehaviour
{
    [SerializeField] Animator animator;
    [SerializeField] float coolDown;

    bool canAttack = true;

    float timer;

    private void Update()
    {
        if (!canAttack)
        {
            timer += Time.deltaTime;
            // The check is strictly greater, so with coolDown 0.5 the attack is ready on the first
            // frame where the total time exceeds 0.5 s, and timer restarts from zero.
            if (timer > coolDown)
            {
                timer = 0;
                canAttack = true;
            }
        }
    }

    public void AttackCombo()
    {
        if (canAttack)
        {
            animator.Play("defaultAttack");
            canAttack = false;
        }
    }
}
