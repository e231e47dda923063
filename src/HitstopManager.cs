using System.Threading.Tasks;
using UnityEngine;

/// <summary>
/// Freezes scaled time for a moment when a hit lands.
/// </summary>
public class HitstopManager : MonoBehaviour
{
    public static HitstopManager instance;

    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// The wait is in real seconds, since scaled time stands still until it ends.
    /// </summary>
    public async void RequestHitStop(float duration)
    {
        Time.timeScale = 0;
        await Task.Delay((int)(duration * 1000));
        Time.timeScale = 1;
    }
}
