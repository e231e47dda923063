/*
 * Bobs an object along direction by adding a sine-shaped speed each frame.
 */
using UnityEngine;

public class FloatingObjects : MonoBehaviour
{
    [SerializeField] private float floatAmplitude = 0.5f;
    [SerializeField] private float floatFrequency = 1f;
    [SerializeField] private Vector3 direction = Vector3.up;

    void Update()
    {
        // Speed is floatAmplitude × sin(t × floatFrequency), so the position swings over 2 ×
        // floatAmplitude / floatFrequency; the defaults 0.5 and 1 give one unit.
        transform.position += direction * floatAmplitude * Mathf.Sin(Time.time * floatFrequency) * Time.deltaTime;
    }

    private void OnDrawGizmos()
    {
        Debug.DrawLine(transform.position, transform.position + (direction * floatAmplitude));
        Debug.DrawLine(transform.position, transform.position - (direction * floatAmplitude));
    }
}
