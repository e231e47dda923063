/*
 * Disables its own GameObject on the first Start. Start runs only once, so re-activating the
 * object later does not hide it again.
 */
using UnityEngine;

public class DeactivateOnStart : MonoBehaviour
{
    private void Start()
    {
        gameObject.SetActive(false);
    }
}
