/*
 * An empty component with no data or behaviour.
 */
using UnityEngine;

public class SaveableData : MonoBehaviour
{
}
