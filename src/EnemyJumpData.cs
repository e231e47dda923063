using UnityEngine;

/// <summary>
/// Settings of a jumping enemy's hops.
/// </summary>
[System.Serializable]
public class EnemyJumpData
{
    // Seconds of waiting before each jump.
    public float waitToJump;
    // Where the jump lands, before the ground below it is found; x is mirrored to the facing side.
    public Vector2 jumpCalculateOffset;
    // How far down from the offset point ground is looked for.
    public float jumpDownTrace;
    // What counts as ground.
    public LayerMask mask;
    // Seconds the arc takes.
    public float amplitudeAndSpeed;
    // Divides the upward impulse; zero is treated as 1.
    public float jumpReducer;
}
