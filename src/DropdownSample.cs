/*
 * Writes both dropdown values to a text label when the button is clicked, or shows an error
 * message instead.
 */
using TMPro;
using UnityEngine;

public class DropdownSample : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI text;
    [SerializeField] private TMP_Dropdown dropdownWithoutPlaceholder;
    [SerializeField] private TMP_Dropdown dropdownWithPlaceholder;

    public void OnButtonClick()
    {
        // Only the dropdown with a placeholder is checked, and a value of -1 means nothing is
        // chosen.
        text.text = dropdownWithPlaceholder.value > -1
            ? $"Selected values:\n{dropdownWithoutPlaceholder.value} - {dropdownWithPlaceholder.value}"
            : "Error: Please make a selection";
    }
}
