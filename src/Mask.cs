using UnityEngine;

/// <summary>
/// A mask an enemy wears. It is off while worn and dropped into the world when the enemy dies.
/// </summary>
public class Mask : MonoBehaviour
{
    public void Disable()
    {
        GetComponent<Collider2D>().enabled = false;
    }

    public void Enable()
    {
        GetComponent<Collider2D>().enabled = true;
    }

    /// <summary>
    /// Leaves the wearer where it stands, so the mask stays when the wearer is destroyed.
    /// </summary>
    public void Drop()
    {
        transform.SetParent(null);
    }
}
