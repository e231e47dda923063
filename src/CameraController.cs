/*
 * Moves the camera toward target plus offset on every LateUpdate by easing, optionally pinning y
 * to YHeight; SnapToTarget jumps there with no easing. SetSize tweens both this camera and
 * renderWallsPixelatedCamera over one second, and a new call stops any tween still running.
 * CameraPointSettings drives the controller through ChangeTarget, LockY, SetY, SetSize and
 * TargetToPlayer. As an ISaveable it saves target id, size, lock flag and height as a four-item
 * list, and RestoreState reads them back in that order.
 */
using System.Collections;
using UnityEngine;

public class CameraController : MonoBehaviour, ISaveable
{
    [Header("Camera Follow Targets")]
    [SerializeField] Transform target;
    [SerializeField] Transform playerTarget;
    [SerializeField] CameraPointSettings defaultPoint;
    [Header("Camera Settings")]
    [SerializeField] Camera renderWallsPixelatedCamera;
    [SerializeField] float speed;
    [SerializeField] Vector3 offset;

    [Space(5)]
    [SerializeField] bool YLocked;
    [SerializeField] float YHeight;

    /// <summary>
    /// Keeps the running size coroutine so the next SetSize or RestoreState can stop it.
    /// </summary>
    IEnumerator oldSizeCoRoutine;

    private void Start()
    {
      
        // Applies the default point's target, lock and height, then sets both cameras to its size
        // at once. SnapToTarget then places the camera on the target with no easing.
        if(defaultPoint != null)
        {
            defaultPoint.SetCamera();
            Camera.main.orthographicSize = defaultPoint.CameraSize;
            renderWallsPixelatedCamera.orthographicSize = defaultPoint.CameraSize;
        }
        SnapToTarget();
    }

    private void LateUpdate()
    {
        FollowTarget();
    }

    public void FollowTarget()
    {
        Vector3 newPos = (offset + target.position);

        if (YLocked)
        {
            newPos.y = YHeight;
        }

        // speed × deltaTime is the fraction of the remaining distance covered this frame; speed 5
        // at 60 fps moves about 8% of the gap per frame. Lerp clamps the fraction at 1, which then
        // snaps.
        transform.position = Vector3.Lerp(transform.position, newPos, speed * Time.deltaTime);
    }

    public void ChangeTarget(Transform t)
    {
        target = t;
    }

    public void SnapToTarget()
    {
        Vector3 newPos = (offset + target.position);
        if (YLocked)
        {
            newPos.y = YHeight;
        }
        transform.position = newPos;
    }

    public void TargetToPlayer()
    {
        target = playerTarget;
    }

    public void SetSize(float size)
    {
        if (oldSizeCoRoutine != null)
        {
            StopCoroutine(oldSizeCoRoutine);
        }

        // The tween length is fixed at one second.
        oldSizeCoRoutine = SmoothSize(size, 1);
        StartCoroutine(oldSizeCoRoutine);
    }

    IEnumerator SmoothSize(float targetSize, float duration)
    {
        Camera cam = GetComponent<Camera>();
        float startSize = cam.orthographicSize;
        float elapsed = 0f;

        // With a start size of 5 and a target of 8, the size is 6.5 after 0.5 s. The loop ends
        // once elapsed reaches duration, and Lerp clamps any overshoot.
        while (elapsed < duration)
        {
            elapsed += Time.deltaTime;
            cam.orthographicSize = Mathf.Lerp(startSize, targetSize, elapsed / duration);
            renderWallsPixelatedCamera.orthographicSize = Mathf.Lerp(startSize, targetSize, elapsed / duration);
            yield return null;
        }

        // The handle is cleared so later SetSize and RestoreState calls see no running tween.
        cam.orthographicSize = targetSize;
        oldSizeCoRoutine = null;
    }

    public void LockY(bool locked)
    {
        YLocked = locked;
    }

    public void SetY(float Y)
    {
        YHeight = Y;
    }
    /// <summary>
    /// 0 = target ID
    /// 1 = size
    /// 2 = YLocked
    /// 3 = YHeight
    /// </summary>
    public System.Collections.Generic.List<object> CaptureState()
    {
        System.Collections.Generic.List<object> saveData = new System.Collections.Generic.List<object>();

        // A target with no SaveableTransform is saved as -1, which RestoreState turns back into
        // the player.
        if(target.TryGetComponent(out SaveableTransform saveableTransform))
        {
            saveData.Add(saveableTransform.GetID());
        }
        else
        {
            saveData.Add(-1);
        }

        // The size is read from Camera.main.
        saveData.Add(Camera.main.orthographicSize);
        saveData.Add(YLocked);
        saveData.Add(YHeight);

        return saveData;
    }
    public void RestoreState(System.Collections.Generic.List<object> state)
    {
        // The casts expect a boxed int at 0, a float at 1, a bool at 2 and a float at 3; any other
        // type throws InvalidCastException.
        if((int)state[0] != -1)
        {
            target = SavingSystem.Instance.FindWithID((int)state[0]);
        }
        else
        {
            TargetToPlayer();
        }

        // Re-running the point's SetCamera can start a size tween and change the lock; the tween is
        // stopped and the saved values below then overwrite size and height.
        if(target.TryGetComponent(out CameraPointSettings camera))
        {
            defaultPoint = camera;
            defaultPoint.SetCamera();
        }
        else
        {
            defaultPoint = null;
        }
        if (oldSizeCoRoutine != null)
        {
            StopCoroutine(oldSizeCoRoutine);
        }
        Camera.main.orthographicSize = (float)state[1];
        renderWallsPixelatedCamera.orthographicSize = (float)state[1];
        YLocked = (bool)state[2];
        YHeight = (float)state[3];

        // Snapping makes the restored camera start on its target instead of easing over from where
        // it was.
        SnapToTarget();
    }
}
