/*
 * Singleton mapping each Damageable to its floating HealthBar. Player-tagged objects go to the
 * heart display instead and never enter the map. A bar is created on its object's first health
 * update. RemoveBar destroys a bar and removes its entry, and it can be reached through the
 * Damageable or through the bar itself.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class HealthBarManager : MonoBehaviour
{
    public static HealthBarManager Instance { get; private set; }

    private Dictionary<Damageable, HealthBar> healthBars = new Dictionary<Damageable, HealthBar>();

    public GameObject healthBarPrefab;
    public PlayerHealthBar healthBarPlayer;

    private void Awake()
    {
        Instance = this;
    }

    public void UpdateHealthBar(Damageable damageable, float currentHealth)
    {
        HealthBar healthBar = null;

        if (damageable.gameObject.CompareTag("Player"))
        {
            healthBarPlayer.SetHealth(currentHealth);
            return;
        }

        // A new bar is filled to max and then set to current health, so a 100-max object hit down
        // to 70 shows 70 of 100.
        if (healthBars.TryGetValue(damageable, out HealthBar bar))
        {
            healthBar = bar;
        }
        else
        {
            healthBar = Instantiate(healthBarPrefab, Vector3.zero, Quaternion.identity, transform).GetComponent<HealthBar>();
            healthBars.Add(damageable, healthBar);
            healthBar.SetMaxHealth(damageable.GetMaxHealth());
            healthBar.SetTarget(damageable.transform);
        }

        healthBar.SetHealth(currentHealth);
    }

    public void RemoveBar(Damageable damageable)
    {
        // A missing key does nothing, so removing the same bar twice, for example by timeout and
        // again from Update, is harmless.
        if (healthBars.TryGetValue(damageable, out HealthBar bar))
        {
            Destroy(bar.gameObject);
            healthBars.Remove(damageable);
        }
    }

    public void RemoveBar(HealthBar healthBar)
    {
        // This is a linear search by value. A Dictionary lists its Keys and Values in the same
        // order, so index i refers to the same pair in both. The break matters because RemoveBar
        // changes the dictionary.
        for (int i = 0; i < healthBars.Values.Count; i++)
        {
            if (healthBars.Values.ElementAt(i) == healthBar)
            {
                RemoveBar(healthBars.Keys.ElementAt(i));
                break;
            }
        }
    }
}
