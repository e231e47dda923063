/*
 * Keeps one SuspectBar per Enemy, created on first update under this object and destroyed on
 * removal; Instance is whichever manager awoke last.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SuspectBarManager : MonoBehaviour
{
    public static SuspectBarManager Instance { get; private set; }

    private Dictionary<Enemy, SuspectBar> suspectBars = new Dictionary<Enemy, SuspectBar>();
    public GameObject suspectBarPrefab;

    private void Awake()
    {
        Instance = this;
    }

    public void UpdateSuspectBar(Enemy enemy, float currentSuspect)
    {
        SuspectBar suspectBar = null;
        // A new bar takes the enemy's SuspectMaxTimer as maximum and follows its transform before
        // receiving a value.
        if (suspectBars.TryGetValue(enemy, out var value))
        {
            suspectBar = value;
        }
        else
        {
            var clone = Instantiate(suspectBarPrefab, Vector3.zero, Quaternion.identity, transform);
            suspectBar = clone.GetComponent<SuspectBar>();
            suspectBars.Add(enemy, suspectBar);
            suspectBar.SetMaxValue(enemy.SuspectMaxTimer);
            suspectBar.SetTarget(enemy.transform);
        }

        suspectBar.SetSuspect(currentSuspect);
    }

    public void RemoveBar(Enemy enemy)
    {
        // Removing an enemy with no bar does nothing.
        if (suspectBars.TryGetValue(enemy, out var value))
        {
            Destroy(value.gameObject);

            suspectBars.Remove(enemy);
        }
    }

    public void RemoveBar(SuspectBar suspectBar)
    {
        // Finds the bar's key by position, relying on Dictionary listing Keys and Values in
        // matching order.
        for (int i = 0; i < suspectBars.Values.Count; i++)
        {
            if (suspectBars.Values.ElementAt(i) == suspectBar)
            {
                RemoveBar(suspectBars.Keys.ElementAt(i));
                return;
            }
        }
    }
}
