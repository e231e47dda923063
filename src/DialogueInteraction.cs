/*
 * Hands its linked dialogues to DialogueManager, with EndDialogue as the end callback. When a run
 * ends, canStartDialogue turns true and later StartDialogue calls return at once.
 */
using System.Collections.Generic;
using UnityEngine;

public class DialogueInteraction : MonoBehaviour
{
    [SerializeField] private List<LinkedDialogue> dialogues = new();

    private bool canStartDialogue;

    private void Start()
    {
      
    }

    public void StartDialogue()
    {
        if (canStartDialogue == true)
        {
            return;
        }

        DialogueManager.Instance.StartDialogue(dialogues, EndDialogue);
        canStartDialogue = false;
    }

    public void EndDialogue() 
    {
        canStartDialogue = true;
    }
}
