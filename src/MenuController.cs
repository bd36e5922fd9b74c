/*
 * Runs the main menu, where each button switches the shared UIController to another UI state. New,
 * Load and Exit first check an unsaved-changes flag. If changes may be unsaved, a confirm dialog
 * offers two paths: save (switch to the Save state) or go on without saving. Other code sets the
 * flag through SetSaved. Resume and Save stay hidden until New resets the playground or
 * SetButtonsResumeAndSave shows them.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuController : MonoBehaviour {

    public Button buttonNew;
    public Button buttonSave;
    public Button buttonLoad;
    public Button buttonResume;
    public Button buttonExit;
    public Button buttonHelp;
    public Button buttonSettings;

    private UIController uiController;
    private ConfirmDialogController confirmDialogController;

    /// <summary>
    /// Starts true, so the first New, Load or Exit goes straight through without a confirm dialog.
    /// </summary>
    private bool hasSaved = true;

    // Use this for initialization
    void Start () {

        // Hidden at start because there is no playground yet to resume or save.
        buttonResume.gameObject.SetActive(false);
        buttonSave.gameObject.SetActive(false);
        uiController = gameObject.GetComponent<UIController>();
        confirmDialogController = gameObject.GetComponent<ConfirmDialogController>();

        //new -> register events
        buttonNew.onClick.AddListener(() =>
        {
            //confirm if player has not saved
            if(!hasSaved)
            {
                // The first callback goes to the Save state and the second discards the changes.
                confirmDialogController.OpenDialog("Sie haben möglicherweise Änderungen gemacht. Möchten Sie diese speichern?", 
                    () => {
                        uiController.SetUIState(UIController.UI_State.Save);
                    },
                    () => {
                        // Clearing the flag before invoking this same handler again makes the
                        // second run take the else branch. The playground is then reset instead of
                        // the dialog reopening in a loop.
                        hasSaved = true;
                        buttonNew.onClick.Invoke();
                    }, true);
            }
            else
            {
                uiController.ResetPlayground();
                // After the reset, the stored startHelp preference decides whether help comes
                // first or the user goes straight to positioning.
                if(Config.GetConfig().startHelp)
                {
                    uiController.SetUIState(UIController.UI_State.Help);
                }
                else
                {
                    uiController.SetUIState(UIController.UI_State.Positioning);
                }
                // A playground now exists, so Resume and Save become available.
                buttonResume.gameObject.SetActive(true);
                buttonSave.gameObject.SetActive(true);
            }
            
        });

        //resume
        buttonResume.onClick.AddListener(() =>
        {
            uiController.SetUIState(UIController.UI_State.Positioning);
        });

        //save
        buttonSave.onClick.AddListener(() =>
        {
            uiController.SetUIState(UIController.UI_State.Save);
        });

        //load
        buttonLoad.onClick.AddListener(() =>
        {
            //confirm to save, if player has not saved.
            if (!hasSaved)
            {
                confirmDialogController.OpenDialog("Sie haben möglicherweise Änderungen gemacht. Möchten Sie diese speichern?", 
                    () =>
                    {
                        uiController.SetUIState(UIController.UI_State.Save);
                    },
                    () =>
                    {
                        uiController.SetUIState(UIController.UI_State.Load);
                    }, true);
            }
            else
            {
                uiController.SetUIState(UIController.UI_State.Load);
            }
        });

        //exit
        buttonExit.onClick.AddListener(() =>
        {
            //confirm for player, to save.
            if (!hasSaved)
            {
                confirmDialogController.OpenDialog("Sie haben möglicherweise Änderungen gemacht. Möchten Sie diese speichern?", 
                    () =>
                    {
                        uiController.SetUIState(UIController.UI_State.Save);
                    },
                    () =>
                    {
                        uiController.ExitApplication();
                    }, true);
            }
            else
            {
                uiController.ExitApplication();
            }
        });

        //help
        buttonHelp.onClick.AddListener(() =>
        {
            uiController.SetUIState(UIController.UI_State.Help);
        });

        //settings
        buttonSettings.onClick.AddListener(() =>
        {
            uiController.SetUIState(UIController.UI_State.Settings);
        });


    }
	
	// Update is called once per frame
	void Update () {

        // Escape in the main menu acts as Resume, but only once Resume is visible. Before a
        // playground exists, Escape does nothing here.
        if ((uiController.GetUIState() == UIController.UI_State.MainMenu) && Input.GetKeyDown(KeyCode.Escape) && buttonResume.gameObject.activeSelf)
        {
            buttonResume.onClick.Invoke();
        }
    }

    /// <summary>
    /// Are there unsaved changes present? (Save Button in menu)
    /// </summary>
    /// <param name="value"></param>
    internal void SetSaved(bool value)
    {
        // Passing false makes the next New, Load or Exit ask for confirmation first.
        hasSaved = value;
    }

    /// <summary>
    /// Deactivates or activates the "save" and "continue" buttons of the main menu 
    /// (e.g. they are not clickable at the beginning and after a new element)
    /// </summary>
    /// <param name="active"></param>
    internal void SetButtonsResumeAndSave(bool active)
    {
        buttonResume.gameObject.SetActive(active);
        buttonSave.gameObject.SetActive(active);
    }
}
