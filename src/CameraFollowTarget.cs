/*
 * A camera state whose LateUpdate hands off to CameraController.FollowTarget. Its entry and exit
 * hooks do nothing.
 */
using UnityEngine;

public class CameraFollowTarget : CameraState
{ 
    public CameraFollowTarget(CameraController cameraController) : base(cameraController) { }

    public override void LateUpdate()
    {
        cameraController.FollowTarget();
    }

    public override void OnEnter(CameraState oldState)
    {
    }

    public override void OnEnter(CameraState oldState, Transform newTarget)
    {

    }

    public override void OnExit()
    {
     
    }
}
