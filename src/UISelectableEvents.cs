using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Menu element that raises an event for each input UISelection sends it, so a scene can wire it
/// like a Button.
/// </summary>
public class UISelectableEvents : MonoBehaviour, IUISelectable
{
    [SerializeField] private UnityEvent onLeft;
    [SerializeField] private UnityEvent onRight;
    [SerializeField] private UnityEvent onEnter;

    public void Left()
    {
        onLeft.Invoke();
    }

    public void Right()
    {
        onRight.Invoke();
    }

    public void Enter()
    {
        onEnter.Invoke();
    }
}
