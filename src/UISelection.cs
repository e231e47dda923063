/*
 * Drives menu navigation from Input System callbacks. Update places a cursor at the middle of the
 * right edge of the child that currentSelection points to under selectParent. Next and Previous
 * move through the children and wrap around, and Enter clicks a Button or calls
 * IUISelectable.Enter. In parent mode, input goes to selectParent itself, and PlayAnimation blocks
 * input until an Animator state has finished.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UISelection : MonoBehaviour
{
    private int currentSelection = 0;
    [SerializeField] private Transform selectParent;
    [SerializeField] private Animator animator;
    public Transform cursor;
    /// <summary>
    /// Update sets this again each frame from currentSelection, unless parent mode has made it
    /// selectParent.
    /// </summary>
    private Transform activeElement;

    bool inAnimation = false;
    /// <summary>
    /// When true, navigation and Enter act on selectParent, the index stays fixed, and Update hides
    /// the cursor.
    /// </summary>
    bool activElementIsParent = false;

    void Start()
    {
        SetActiveParent(selectParent);
    }

    void Update()
    {
        if (selectParent != null)
        {
            // If currentSelection is beyond the current child count, GetChild throws.
            if (selectParent.childCount > 0 && activeElement != selectParent)
            {

                activeElement = selectParent.GetChild(currentSelection);
                RectTransform textRect = activeElement.GetComponent<RectTransform>();
                var corners = new Vector3[4];
                textRect.GetWorldCorners(corners);
                // GetWorldCorners returns bottom-left, top-left, top-right, bottom-right, so the
                // average of entries 2 and 3 is the middle of the right edge.
                var rightEdgeMiddle = (corners[2] + corners[3]) / 2;
                cursor.position = rightEdgeMiddle;
                cursor.gameObject.SetActive(true);
            }
            else
            {
                cursor.gameObject.SetActive(false);
            }
        }
    }

    public void SetActiveParent(Transform parent)
    {
        // Resets the index so it always starts on the first child of the new parent.
        currentSelection = 0;
        selectParent = parent;
    }

    public void ActiveElementAsParent(bool value)
    {
        activElementIsParent = value;
        // Leaving parent mode hands activeElement back to Update, which shows the cursor again.
        if (!value)
            activeElement = null;
    }

    public void NextIndex(InputAction.CallbackContext context)
    {
        if (inAnimation)
            return;
        // Input callbacks can still arrive while this object is inactive; this check drops them.
        if (!gameObject.activeSelf)
            return;

        if (context.performed && selectParent != null)
        {
            if (activElementIsParent)
                activeElement = selectParent;

            // Outside parent mode the current child gets Right() and the selection then moves on,
            // so both happen on one press.
            if (activeElement != null && activeElement.TryGetComponent(out IUISelectable selectable))
            {
                selectable.Right();
            }

            if (selectParent.childCount == 0)
                return;

            if (activElementIsParent)
                return;

            // Example: with 3 children, index 2 wraps to 0.
            currentSelection = (currentSelection + 1) % selectParent.childCount;
        }
    }

    public void PreviousIndex(InputAction.CallbackContext context)
    {
        if (inAnimation)
            return;
        if (!gameObject.activeSelf)
            return;

        if (context.performed && selectParent != null)
        {
            if (activElementIsParent)
                activeElement = selectParent;

            if (activeElement != null && activeElement.TryGetComponent(out IUISelectable selectable))
            {
                selectable.Left();
            }

            if (selectParent.childCount == 0)
                return;

            if (activElementIsParent)
                return;

            // Adding childCount keeps the operand non-negative: with 3 children, 0 becomes (0 - 1
            // + 3) % 3 = 2.
            currentSelection = (currentSelection - 1 + selectParent.childCount) % selectParent.childCount;
        }
    }

    public void Enter(InputAction.CallbackContext context)
    {
        if (inAnimation)
            return;
        if (!gameObject.activeSelf)
            return;
        Debug.Log("Enter1");
        if (context.performed)
        {
            if (activElementIsParent)
                activeElement = selectParent;
            if (activeElement != null)
            {
                Debug.Log("Enter2");
                // A Button takes priority, so an element with both a Button and an IUISelectable
                // only gets clicked.
                if (activeElement.TryGetComponent(out Button button))
                {
                    button.onClick.Invoke();
                    // Clearing it lets the next Update pick the element again from selectParent
                    // and currentSelection, which the click may have changed.
                    activeElement = null;
                    return;
                }
                if (activeElement.TryGetComponent(out IUISelectable selectable))
                {
                    selectable.Enter();
                }
            }
        }
    }

    public void PlayAnimation(string animationName)
    {
        // The coroutine runs up to its first yield before these resets, so animator.Play has
        // already been called.
        StartCoroutine(PlayAndWait(animationName));
        // With selectParent null, Update leaves the cursor alone and navigation ignores input
        // until SetActiveParent is called.
        selectParent = null;
        activeElement = null;
        currentSelection = 0;
    }

    public void LoadScene(string s)
    {
        SceneManager.LoadScene(s);
    }

    IEnumerator PlayAndWait(string stateName)
    {
        animator.Play(stateName, 0, 0f);

        // Waits one frame so the animator reports the newly played state.
        yield return null;

        AnimatorStateInfo state = animator.GetCurrentAnimatorStateInfo(0);
        // The loop ends when the state on layer 0 finishes one cycle or changes to another state.
        // If the first check already fails, inAnimation stays false.
        while (state.IsName(stateName) && state.normalizedTime < 1f)
        {
            yield return null;
            inAnimation = true;
            state = animator.GetCurrentAnimatorStateInfo(0);
        }
        inAnimation = false;
    }

    public void Exit()
    {
        Application.Quit();
    }
}
