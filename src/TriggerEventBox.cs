/*
 * Runs a UnityEvent when a collider tagged Player enters and/or leaves this trigger, depending on
 * two flags. It can remove its own GameObject after the first time it fires.
 */
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(Collider2D))]
public class TriggerEventBox : MonoBehaviour
{
    [SerializeField] private bool onEnter = false;
    [SerializeField] private bool onExit = false;
    /// <summary>
    /// When both onEnter and onExit are set, a single pass fires the events twice unless this flag
    /// is set.
    /// </summary>
    public bool once = false;
    [SerializeField] private UnityEvent events;

    public void OnTriggerEnter2D(Collider2D collision)
    {
        if (!onEnter)
        {
            return;
        }
        if (collision.CompareTag("Player"))
        {
            DoEvents();
        }
    }

    public void OnTriggerExit2D(Collider2D collision)
    {
        if (!onExit)
        {
            return;
        }
        if (collision.CompareTag("Player"))
        {
            DoEvents();
        }
    }

    public void DoEvents()
    {
        if (events != null)
        {
            events?.Invoke();
        }
        if (once)
        {
            // This destroys the whole GameObject, not just the component, so no more trigger
            // callbacks reach it.
            Destroy(this.gameObject);
        }
    }
}
