/*
 * Marks a camera setup that SetCamera applies to the main camera's CameraController. It can start
 * a size tween, lock y at the target's height, and then either return the camera to the player or
 * follow target. Start hides the marker's sprite, and in the editor a gizmo outlines the view the
 * chosen size would give.
 */
using UnityEngine;

public class CameraPointSettings : MonoBehaviour
{
    [SerializeField] bool changeSize;
    [SerializeField] float cameraSize = 5;

    [Space(5)]
    [SerializeField] bool changeTarget = true;
    [SerializeField] bool lockYOnTarget = true;
    [Space(5)]
    [SerializeField] bool returnToPlayer;
    [SerializeField] Transform target;

    public float CameraSize { get => cameraSize; }

    private void Start()
    {
        if(TryGetComponent(out SpriteRenderer spriteRenderer))
        {
            spriteRenderer.enabled = false;
        }
    }

    public void SetCamera()
    {
        // If the main camera has no CameraController, the method does nothing.
        Camera.main.TryGetComponent<CameraController>(out CameraController camControl);
        if (!camControl) return;

        if (changeSize)
        {
            camControl.SetSize(cameraSize);
        }

        if (lockYOnTarget)
        {
            camControl.LockY(true);
            // target.position is read here, so target must be assigned whenever lockYOnTarget is
            // set.
            camControl.SetY(target.position.y);
        }
        else
        {
            camControl.LockY(false);
        }

        // returnToPlayer wins over changeTarget. Size and Y lock have already been applied by this
        // point either way.
        if (returnToPlayer)
        {
            camControl.TargetToPlayer();
            return;
        }
        else if (changeTarget)
        {
            camControl.ChangeTarget(target);
        }
    }

    private void OnDrawGizmos()
    {
        if (changeSize)
        {
            Gizmos.color = Color.white;

            // Orthographic size is half the view height. cameraSize 5 at aspect 16/9 gives a box
            // 10 tall and about 17.8 wide, centered on this marker and not on target.
            float newCamSizeY = cameraSize * 2;
            float newCamSizeX = newCamSizeY * Camera.main.aspect;

            Vector3 center = transform.position;
            Vector3 horzontalSizeDelta = Vector3.right * newCamSizeX * 0.5f;
            Vector3 verticalSizeDelta = Vector3.up * newCamSizeY * 0.5f;

            Vector3 topLeft = center - horzontalSizeDelta + verticalSizeDelta;
            Vector3 topRight = center + horzontalSizeDelta + verticalSizeDelta;
            Vector3 botLeft = center - horzontalSizeDelta - verticalSizeDelta;
            Vector3 botRight = center + horzontalSizeDelta - verticalSizeDelta;

            Gizmos.DrawLine(topLeft, topRight);
            Gizmos.DrawLine(topRight, botRight);
            Gizmos.DrawLine(botRight, botLeft);
            Gizmos.DrawLine(botLeft, topLeft);
        }
    }
}
