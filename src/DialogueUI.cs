/*
 * Shows one dialogue line by writing a title and a body into two TextMeshPro fields.
 */
using TMPro;
using UnityEngine;

public class DialogueUI : MonoBehaviour
{
    [SerializeField] TMP_Text title;
    [SerializeField] TMP_Text content;

    public void SetText(string t, string c)
    {
        title.text = t;
        content.text = c;
    }
}
