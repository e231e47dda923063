/*
 * Moves the object back and forth along a loop of points, using an AnimationCurve's output as the
 * blend between the current point and the next.
 */
using UnityEngine;

public class CircularSaw : MonoBehaviour
{
    [SerializeField] private Transform[] points;
    [SerializeField] private AnimationCurve curve;

    private int currentPoint = 0;
    private float timer = 0f;

    private void Update()
    {
        timer += Time.deltaTime;

        // The time of the curve's last key sets how long each leg lasts. After the last point, the
        // modulo sends the next leg back to point 0.
        if (timer > curve.keys[curve.length - 1].time)
        {
            timer = 0f;
            currentPoint = (currentPoint + 1) % points.Length;
        }

        float curveValue = curve.Evaluate(timer);
        // Vector3.Lerp clamps the curve value to 0..1, so overshooting curve keys only hold the
        // object at an end point.
        transform.position = Vector3.Lerp(points[currentPoint].position, points[(currentPoint + 1) % points.Length].position, curveValue);
    }
}
