/*
 * Pairs a Dialogue asset with the Transform its speech box is placed over.
 */
using UnityEngine;

[System.Serializable]
public class LinkedDialogue
{
    public Dialogue dialogues;
    public Transform transform;
}
