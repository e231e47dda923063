/*
 * Asset holding an ordered list of DialogueContent lines, made from the Create menu entry
 * Scriptable Objects/Dialogue.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Dialogue", menuName = "Scriptable Objects/Dialogue")]
public class Dialogue : ScriptableObject
{
    public List<DialogueContent> dialoguesContent;
}
