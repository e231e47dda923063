/*
 * Shows one enemy's suspicion as a UI slider that follows the enemy on screen. SuspectBarManager
 * creates the bar, sets its maximum and target, and feeds values through SetSuspect. Each value
 * restarts a lifeDuration countdown. The bar asks the manager to remove it when that countdown
 * ends or its target is gone.
 */
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;

public class SuspectBar : MonoBehaviour
{
    [SerializeField] private Slider slider;
    [SerializeField] private Vector3 offset;
    [SerializeField] private float lifeDuration;
    private Transform target;
    private CancellationTokenSource delayCTS;

    public void SetTarget(Transform targetTransform)
    {
        target = targetTransform;
    }

    public void SetMaxValue(float suspect)
    {
        slider.maxValue = suspect;
        slider.value = suspect;
    }

    public void SetSuspect(float suspect)
    {
        slider.value = suspect;
        // Colour runs from yellow when empty to red when full; 2.5 on a maximum of 5 is halfway.
        slider.fillRect.GetComponent<Image>().color = Color.Lerp(Color.yellow, Color.red, (slider.value / slider.maxValue));
        RetriggerableDelay(lifeDuration);
    }

    private void Update()
    {
        if (target)
        {
            // Placed at the main camera's screen point for the target plus offset.
            transform.position = Camera.main.WorldToScreenPoint(target.position + offset);
        }
        else
        {
            SuspectBarManager.Instance.RemoveBar(this);
        }
    }

    #region Timers

    public async void RetriggerableDelay(float delay)
    {
        // Cancela qualquer delay anterior
        delayCTS?.Cancel();
        delayCTS?.Dispose();

        // Cria um novo CancellationTokenSource
        delayCTS = new CancellationTokenSource();
        var token = delayCTS.Token;

        try
        {
            await Task.Delay((int)(delay * 1000f), token);
            OnDelayFinished();
        }
        catch (TaskCanceledException)
        {
            // O delay foi cancelado por um novo disparo — não faz nada
            return;
        }
    }

    private void OnDelayFinished()
    {
        SuspectBarManager.Instance.RemoveBar(this);
    }

    private void OnDestroy()
    {
        // Cancelling here stops a pending countdown from removing a bar already destroyed.
        delayCTS?.Cancel();
        delayCTS?.Dispose();
    }
    #endregion
}
