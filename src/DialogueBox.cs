/*
 * Covers something with a sprite until a dialogue runs. Start makes the sprite fully opaque.
 * StartDialogue fades it out and, once the fade ends, gives its linked dialogues to
 * DialogueManager. When the manager finishes, it calls EndDialogue, which fades the sprite back
 * in. canStartDialogue works as a busy flag for StartDialogue.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DialogueBox : MonoBehaviour
{
    [SerializeField] private List<LinkedDialogue> dialogues = new();
    [SerializeField] private SpriteRenderer HidingBox;
    [SerializeField] private float fadeDuration = 0.75f;
    /// <summary>
    /// This is set on the first StartDialogue, and EndDialogue's callback sets it true again.
    /// Nothing clears it, so it stays true after the first run.
    /// </summary>
    private bool canStartDialogue;

    private void Start()
    {
        Color color = HidingBox.color;
        HidingBox.color = new Color(color.r, color.g, color.b, 1f);
    }

    public void StartDialogue()
    {
        if (canStartDialogue == true)
        {
            return;
        }

        Action onFadedOut = () => {
            DialogueManager.Instance.StartDialogue(dialogues, EndDialogue);
            return;
        };
        canStartDialogue = true;
        // The dialogue starts only after the fade-out finishes; until then, and while it runs,
        // further calls return above.
        StartCoroutine(Fade(onFadedOut, true));
    }

    public void EndDialogue()
    {
        Action onFadedIn = () => {canStartDialogue = true;
            return;
        };

       
        StartCoroutine(Fade(onFadedIn, false));

    }

    public IEnumerator Fade(Action onEnd, bool disappear)
    {
        float timer = 0;
        Color colorTemp = HidingBox.color;
        while (timer < fadeDuration)
        {
            // The fade runs from the color at its start toward full or zero alpha. With
            // fadeDuration 0.75, alpha is halfway there at 0.375 s.
            HidingBox.color = Color.Lerp(colorTemp, new(colorTemp.r, colorTemp.g, colorTemp.b, disappear ? 0 : 1), timer / fadeDuration);
            timer += Time.deltaTime;
            yield return null;
        }
        // The loop's last fraction is below 1, so the exact end alpha is set here before the
        // callback runs.
        HidingBox.color = new(colorTemp.r, colorTemp.g, colorTemp.b, disappear ? 0 : 1);
        onEnd?.Invoke();
    }
}
