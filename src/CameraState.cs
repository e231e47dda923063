/*
 * Abstract base for camera states, each holding the CameraController it drives. Subclasses
 * implement both OnEnter overloads, one of which also takes a new target, plus LateUpdate and
 * OnExit.
 */
using UnityEngine;

public abstract class CameraState
{
    protected CameraController cameraController;

    public abstract void OnEnter(CameraState oldState);
    public abstract void OnEnter(CameraState oldState, Transform newTarget);
    public abstract void LateUpdate();
    public abstract void OnExit();

    public CameraState(CameraController cameraController)
    {
        this.cameraController = cameraController;
    }
}
