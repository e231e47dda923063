/*
 * Singleton that plays a sequence of LinkedDialogue entries, each a Dialogue asset plus a world
 * Transform the UI box follows. currentIndex picks the entry and currentDialogueIndex picks the
 * line within it. Update moves on once timer passes the line's delay, and GoOnDialogue steps to
 * the next line, then to the next entry, playing a sound. Going past the last entry calls
 * EndDialogue, which clears state, runs onEnd once and destroys the UI. Starting while a run is
 * active ends that run first, firing its callback.
 */
using System.Collections.Generic;
using UnityEngine;

public class DialogueManager : MonoBehaviour
{
    public static DialogueManager Instance;
    public AudioClip dialogueSound;

    [SerializeField] private DialogueUI dialoguePrefab;
    private List<LinkedDialogue> dialogues;

    private DialogueUI dialogueUI;
    /// <summary>
    /// Both indices are -1 while no dialogue is running.
    /// </summary>
    private int currentIndex = -1;
    private int currentDialogueIndex = -1;

    private bool inDialogue;
    private float timer;
    private System.Action onEnd;

    public void StartDialogue(List<LinkedDialogue> dialogues, System.Action onEnd)
    {
        if (inDialogue)
        {
            EndDialogue();
        }

        // The list is copied so later changes to the caller's list do not affect playback.
        this.dialogues = new List<LinkedDialogue>(dialogues);
        this.onEnd = onEnd;
        currentIndex = 0;
        currentDialogueIndex = 0;
        timer = 0;
        SetupDialogue();

        inDialogue = true;
    }


    public DialogueContent GetContentAtIndex()
    {
        return dialogues[currentIndex].dialogues.dialoguesContent[currentDialogueIndex];
    }

    private void Start()
    {
        Instance = this;
    }

    public void Update()
    {
        if (inDialogue)
        {
            // Text is written again every frame, and the box tracks the current entry's Transform
            // converted to screen space.
            SetupDialogue();
            dialogueUI.transform.position = Camera.main.WorldToScreenPoint(dialogues[currentIndex].transform.position);

            timer += Time.deltaTime;
            // With delay 2, the line advances on the first frame after 2 s.
            if (timer > GetContentAtIndex().delay)
            {
                GoOnDialogue();
            }
        }
    }

    public void SetupDialogue()
    {
        if (dialogueUI == null)
        {
            dialogueUI = Instantiate(dialoguePrefab, transform);
        }

        dialogueUI.SetText(GetContentAtIndex().title, GetContentAtIndex().content);
        // A negative x scale mirrors the box when flip is set.
        dialogueUI.transform.localScale = new Vector3(GetContentAtIndex().flip ? -1 : 1, 1, 1);
    }

    public void EndDialogue()
    {
        // Clears the copy StartDialogue made; the caller's list stays as it was.
        dialogues.Clear();
        currentIndex = -1;
        currentDialogueIndex = -1;
        onEnd?.Invoke();
        // Clearing the callback after calling it means it fires only once.
        onEnd = null;
        inDialogue = false;

        if (dialogueUI != null)
        {
            Destroy(dialogueUI.gameObject);
        }
    }

    public void GoOnDialogue()
    {
        if (inDialogue)
        {
            currentDialogueIndex++;
            // For entries of 3 and 2 lines the cursor runs (0,0) (0,1) (0,2) (1,0) (1,1). Stepping
            // past (1,1) makes currentIndex 2, which equals Count, so the dialogue ends.
            if (currentDialogueIndex == dialogues[currentIndex].dialogues.dialoguesContent.Count)
            {
                currentDialogueIndex = 0;
                currentIndex++;
                if (currentIndex == dialogues.Count)
                {
                    EndDialogue();
                    return;
                }
            }
            // The sound plays at the player's position, not at the speaker's.
            AudioSource.PlayClipAtPoint(dialogueSound, GameObject.FindWithTag("Player").transform.position);
            timer = 0;
            SetupDialogue();
        }
    }
}
