using System.Collections.Generic;

/// <summary>
/// A component whose state SavingSystem writes and restores, as a list of plain values in a fixed
/// order.
/// </summary>
public interface ISaveable
{
    List<object> CaptureState();
    void RestoreState(List<object> state);
}
