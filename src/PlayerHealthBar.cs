/*
 * Shows player health as a row of hearts. Awake finds the Player-tagged Damageable and takes its
 * max health. SetHealth splits that max evenly across the hearts and shows the rounded-up number
 * of them as full.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PlayerHealthBar : MonoBehaviour
{
    [SerializeField] Sprite fullHearth;
    [SerializeField] Sprite emptyHearth;
    public List<Image> hearts = new List<Image>();

    Damageable playerDamageable;
    float maxHealth;

    private void Awake()
    {
        playerDamageable = GameObject.FindWithTag("Player").GetComponent<Damageable>();
        SetMaxHealth(playerDamageable.GetMaxHealth());
    }

    public void SetMaxHealth(float h)
    {
        maxHealth = h;
        SetHealth(h);
    }

    public void SetHealth(float health)
    {
        int numHearts = hearts.Count;
        float healthPerHeart = maxHealth / numHearts; 

        // With max 100 and 5 hearts, each heart is worth 20. Health 45 gives ceil(2.25) = 3 full
        // and 2 empty, and 0 empties them all.
        int activeHearts = Mathf.CeilToInt(health / healthPerHeart); 

        for (int i = 0; i < activeHearts; i++)
        {
            hearts[i].sprite = fullHearth;
        }

        for (int i = activeHearts; i < hearts.Count; i++)
        {
            hearts[i].sprite = emptyHearth;
        }
    }
}
