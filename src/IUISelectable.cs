/// <summary>
/// A menu element that UISelection can send Left, Right and Enter to.
/// </summary>
public interface IUISelectable
{
    void Left();
    void Right();
    void Enter();
}
