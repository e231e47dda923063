/*
 * Floats a 2D rigidbody: trigger callbacks record the water collider, and each physics step pushes
 * up at the center of mass while it sits below a sine-rippled copy of the water's top edge. The
 * push grows with depth and shrinks with upward speed.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody2D))]
public class Buoyancy2D : MonoBehaviour
{
    [Header("Wave Settings")]
    public float waveAmplitude = 0.5f;
    public float waveFrequency = 1f;
    public float waveSpeed = 2f;

    [Header("Buoyancy Settings")]
    public float factor = 1;
    public float damper = 0.5f;
    public float sinking = 1;

    public Vector3 centerOfMass;

    private Rigidbody2D rb;
    private Transform waterTransform;   // referência ao transform da água
    private BoxCollider2D waterCollider; // referência ao collider da água
    private bool isInsideWater = false;

    void Start()
    {
        rb = GetComponent<Rigidbody2D>();
        // The serialized value is in local space, and FixedUpdate turns it into world space with
        // TransformPoint.
        rb.centerOfMass = centerOfMass;
    }

    void FixedUpdate()
    {
        if (isInsideWater && waterTransform != null)
        {
            Vector3 position = transform.TransformPoint(rb.centerOfMass);

            // Altura da superfície do collider
            float surfaceY = waterCollider.bounds.max.y;

            // Efeito de ondulação
            float waveOffset = Mathf.Sin(Time.time * waveSpeed + position.x * waveFrequency) * waveAmplitude;
            // The ripple stays within plus or minus waveAmplitude, and its phase shifts with x.
            float openY = surfaceY + waveOffset;

            float dY = openY - position.y;

            if (dY > 0)
            {
                // Example: factor 1, sinking 1, damper 0.5, gravity (0, -9.81), depth 0.5 and
                // rising speed 1 give 1.5 - 0.5 = 1, so a force of (0, 9.81). The force does not
                // scale with rb.mass.
                float bouyancyFactor = factor + dY / sinking;
                Vector2 force = -Physics2D.gravity * (bouyancyFactor - rb.linearVelocity.y * damper);
                rb.AddForceAtPosition(force, position);
            }
        }
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        // Só considera se for a água
        if (other.CompareTag("Water") || other.name == "Water")
        {
            waterTransform = other.transform;
            waterCollider = other.GetComponent<BoxCollider2D>();
            isInsideWater = true;
        }
    }

    void OnTriggerExit2D(Collider2D other)
    {
        // Only leaving the recorded water clears the state.
        if (other.transform == waterTransform)
        {
            isInsideWater = false;
            waterTransform = null;
            waterCollider = null;
        }
    }
}
