/*
 * A slider that floats over one Damageable. Update keeps it at the target's screen position plus
 * offset, and asks the manager to remove it once the target is gone. Each SetHealth restarts a
 * lifeDuration countdown; if no change comes before it ends, the bar removes itself through
 * HealthBarManager.
 */
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;

public class HealthBar : MonoBehaviour
{
    [SerializeField] Slider slider;
    [SerializeField] Vector3 offset;
    [SerializeField] float lifeDuration;

    Transform target;

    /// <summary>
    /// Source for the countdown in progress; a new one replaces it on every restart.
    /// </summary>
    CancellationTokenSource delayCTS;

    public void SetTarget(Transform targetTransform)
    {
        target = targetTransform;
    }

    public void SetMaxHealth(float health)
    {
        slider.maxValue = health;
        slider.value = health;
    }

    public void SetHealth(float health)
    {
        slider.value = health;
        RetriggerableDelay(lifeDuration);
    }

    private void Update()
    {
        if (target)
        {
            transform.position = Camera.main.WorldToScreenPoint(target.position + offset); 
            return;
        }
        HealthBarManager.Instance.RemoveBar(this);
    }

    public async void RetriggerableDelay(float delay)
    {
        // Cancelling the old countdown lets only the newest one remove the bar. With lifeDuration
        // 2 and hits at 0 s and 1.5 s, the bar goes at 3.5 s.
        delayCTS?.Cancel();
        delayCTS?.Dispose();
        delayCTS = new CancellationTokenSource();
        var token = delayCTS.Token;

        try
        {
            await Task.Delay((int)(delay * 1000), token);
            OnDelayFinished();
        }
        catch (TaskCanceledException e)
        {
            Debug.Log(e);
        }
    }

    void OnDelayFinished()
    {
        HealthBarManager.Instance.RemoveBar(this);
    }

    void OnDestroy()
    {
        
        
        // Cancelling here stops a pending countdown from calling RemoveBar after the bar is
        // destroyed.
        delayCTS?.Cancel();
        delayCTS?.Dispose();
    }
}
