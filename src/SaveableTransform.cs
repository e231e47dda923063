using UnityEngine;

/// <summary>
/// Gives a saved object the id its state is stored under.
/// </summary>
public class SaveableTransform : MonoBehaviour
{
    [SerializeField] private int id;

    public int GetID()
    {
        return id;
    }
}
