/*
 * Singleton that keeps the player's respawn position. AddCheckpoint stores it, saves through
 * SavingSystem and shows an indicator for two seconds. TpToCheckpoint reactivates the player,
 * moves it there and stops its motion. Only the position is saved; restoring it sets assigned and
 * teleports at once. TryRestoreToSave reloads the active scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class CheckpointManager : MonoBehaviour, ISaveable
{
    public static CheckpointManager Instance;
    PlayerController controller;
    [SerializeField] GameObject checkPointAnim;

    Vector3 checkpointPos;

    IEnumerator showCheckPointAnim;

    /// <summary>
    /// Set by RestoreState so that Start does not replace a restored position with the player's
    /// current one.
    /// </summary>
    bool assigned;

    private void Awake()
    {
        Instance = this;
        controller = GameObject.FindWithTag("Player").GetComponent<PlayerController>();
    }

    private void Start()
    {
        // This guard only helps if RestoreState runs before Start. With no restore, the player's
        // starting spot becomes the checkpoint.
        if (!assigned) { checkpointPos = controller.transform.position; TpToCheckpoint(); }
    }

    public void AddCheckpoint(Checkpoint checkpoint)
    {
        checkpointPos = checkpoint.GetPos();
        // The new position is stored first so the save just below includes it.
        SavingSystem.Instance.Save();

        // Stops any indicator coroutine still running so re-entering restarts the full two seconds
        // and its earlier SetActive(false) never fires.
        if (showCheckPointAnim != null)
        {
            StopCoroutine(showCheckPointAnim);
        }
        showCheckPointAnim = ShowCheckpointAnim();
        StartCoroutine(showCheckPointAnim);
    }

    public void TpToCheckpoint() 
    { 
        controller.gameObject.SetActive(true);
        controller.transform.position = checkpointPos;
        controller.GetComponent<Rigidbody2D>().linearVelocity = Vector2.zero;
    }

    IEnumerator ShowCheckpointAnim()
    {
        checkPointAnim.SetActive(true);
        yield return new WaitForSeconds(2);
        checkPointAnim.SetActive(false);
    }

    public List<object> CaptureState()
    {
        List<object> list = new List<object>();
        list.Add(checkpointPos);
        return list;
    }

    public void RestoreState(List<object> state)
    {
        assigned = true;
        checkpointPos = (Vector3)state[0];
        TpToCheckpoint();
    }

    public void TryRestoreToSave()
    {
        SceneManager.LoadScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
    }
}
