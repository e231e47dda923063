/*
 * Holds health for a game object. TakeDamage and Heal keep it between 0 and maxHealth and report
 * each change to HealthBarManager. At zero, Die removes the floating bar, passes the death to any
 * IDamageable, and destroys the object unless it is tagged Player; for the player the heart
 * display is updated and the object stays. As an ISaveable it saves only current health.
 */
using System.Collections.Generic;
using UnityEngine;

public class Damageable : MonoBehaviour, ISaveable
{
    [SerializeField] float maxHealth = 100;
    float currentHealth;
    public bool isPushable = true;

    void Start()
    {
        currentHealth = maxHealth;
    }

    public void TakeDamage(float damageAmount)
    {
        Debug.Log("die");
        currentHealth -= damageAmount;
        // Health 5 hit for 8 is clamped to 0, the bar shows 0, and Die follows.
        if (currentHealth < 0)
        {
            currentHealth = 0;
        }

        HealthBarManager.Instance.UpdateHealthBar(this, currentHealth);

        if (currentHealth <= 0)
        {
            Die();
        }
    }

    public void Heal(float healAmount)
    {
        currentHealth += healAmount;
        if (currentHealth > maxHealth)
        {
            currentHealth = maxHealth;
        }

        HealthBarManager.Instance.UpdateHealthBar(this, currentHealth);
    }

    public float GetMaxHealth()
    {
        return maxHealth;
    }

    public void Die()
    {
        // For the player this finds nothing, because HealthBarManager never stores player bars.
        HealthBarManager.Instance.RemoveBar(this);
        currentHealth = 0;
        if (gameObject.TryGetComponent(out IDamageable damageable))
        {
            damageable.Die();
        }

        if (gameObject.CompareTag("Player"))
        {
            HealthBarManager.Instance.UpdateHealthBar(this, currentHealth);
            return;
        }
        
        Destroy(gameObject);
    }

    public List<object> CaptureState()
    {
        List<object> list = new List<object>();
        list.Add(currentHealth);

        return list;
    }

    public void RestoreState(List<object> state)
    {
        currentHealth = (float)state[0];
        
        // Restoring zero health runs Die, which destroys any non-player object that was saved
        // dead.
        if (currentHealth <= 0)
        {
            Die();
        }

        if (gameObject.CompareTag("Player"))
        {
            HealthBarManager.Instance.UpdateHealthBar(this, currentHealth);
        }
    }
}
