using UnityEngine;
using UnityEngine.UI;

public class ConfirmDialogController : MonoBehaviour
{
    public GameObject confirmDialog;
    public Button buttonAbort, buttonConfirm, abortButton;
    public Text textPanel;
    
    private UIController uiController;

    // Use this for initialization
    void Start()
    {
        uiController = gameObject.GetComponent<UIController>();
    }

    /// <summary>
    /// Handler for navigation (esc for abort, enter for confirm)
    /// </summary>
    private void Update()
    {
        if (confirmDialog.activeSelf)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                buttonAbort.onClick.Invoke();
            }
            if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
            {
                buttonConfirm.onClick.Invoke();
            }
        }
    }


    /// <summary>
    /// Opens a confirm dialog to make sure the user wants to do something
    /// </summary>
    /// <param name="t">Text to be displayed</param>
    /// <param name="yesAction">Function if yes is pressed</param>
    /// <param name="noAction">Function if no is pressed</param>
    /// <param name="abortOption">For dialog with 3 options</param>
    public void OpenDialog(string t, ConfirmAction yesAction, ConfirmAction noAction, bool abortOption = false)
    {
        textPanel.text = t;
        // Only this dialog's listeners: a dialog opened again before an answer runs its actions
        // once. The closures also reset their own captured actions to no-ops after a click.
        buttonAbort.onClick.RemoveAllListeners();
        buttonConfirm.onClick.RemoveAllListeners();
        abortButton.onClick.RemoveAllListeners();
        buttonAbort.onClick.AddListener(() =>
        {
            noAction();
            confirmDialog.SetActive(false);
            abortButton.gameObject.SetActive(false);
            noAction = () => { };
            yesAction = () => { };
        });

        buttonConfirm.onClick.AddListener(() =>
        {

            yesAction();
            confirmDialog.SetActive(false);
            abortButton.gameObject.SetActive(false);
            yesAction = () => { };
            noAction = () => { };
        });

        // The third option returns to the main menu without running either action.
        if (abortOption)
        {
            abortButton.gameObject.SetActive(true);
            abortButton.onClick.AddListener(() =>
            {
                uiController.SetUIState(UIController.UI_State.MainMenu);
                abortButton.gameObject.SetActive(false);
                confirmDialog.SetActive(false);
                yesAction = () => { };
                noAction = () => { };
            });
        }

        confirmDialog.SetActive(true);
    }

    public delegate void ConfirmAction();
}
