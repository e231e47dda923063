/// <summary>
/// One line of a dialogue: who speaks, what is said, how long it stays, and whether the bubble is
/// flipped.
/// </summary>
[System.Serializable]
public class DialogueContent
{
    public string title;
    public string content;
    public float delay;
    public bool flip;
}
