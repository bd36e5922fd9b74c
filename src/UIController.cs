/*
 * Drives which UI panels and buttons are visible from one state value: SetUIState stores the state
 * and SwitchUIState sets the active flag of each panel for that state, with some states also
 * asking a sibling controller to refresh its content. Start first caches the sibling controllers
 * from this GameObject, then wires the button listeners, then applies the starting MainMenu
 * layout, because both the listeners and the state cases call into those cached controllers. A
 * collision counter, raised and lowered from outside, turns the positioning and connector confirm
 * buttons off while collisions are reported and back on when it returns to zero. ResetPlayground
 * rebuilds the object container and the interface markers.
 */
using RuntimeGizmos;
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The sibling controllers must sit on this same GameObject, since Start looks each one up with
/// GetComponent rather than searching the scene.
/// </summary>
public class UIController : MonoBehaviour
{
    public GameObject playgroundObjectsHolder;
    /// <summary>
    /// Panel references set in the Inspector; SwitchUIState sets the active flags of these in each
    /// named state, so a panel added here needs a line in every case or it keeps whatever
    /// visibility it had before.
    /// </summary>
    public GameObject menuPanel;
    public GameObject collisionPanel;
    public GameObject cameraPosition;
    public GameObject savePanel;
    public GameObject loadPanel;
    public GameObject positioningPanel;
    public GameObject confirmDialogPanel;
    public GameObject helpPanel;
    public GameObject errorPanel;
    public GameObject componentPanel;
    public GameObject archivPanel;
    public GameObject fileBrowser;
    public GameObject settingsPanel;
    public GameObject connectorPanel;
    public GameObject cameraHeightSlider;
    public GameObject cameraHeightText;

    /// <summary>
    /// Listeners are attached in SetButtonEvents; visibility of each button is set per state in
    /// SwitchUIState.
    /// </summary>
    public Button buttonOpenMenu;
    public Button startAnimation;
    public Button stopAnimation;

    public Button helpButton;

    /// <summary>
    /// Cached once in Start; if a component is absent from this GameObject the field stays null and
    /// later calls through it from listeners or state cases fail.
    /// </summary>
    PositioningController positioningController;
    SaveLoadController saveLoadController;
    AnimationController animationController;
    ComponentPanelController componentPanelController;
    InterfaceController interfaceController;
    LibraryController libraryController;
    HelpController helpController;
    SettingsController settingsController;
    ConnectorController connectorController;
    /// <summary>
    /// Count of collisions currently reported through the increment and decrement methods; the
    /// confirm buttons are re-enabled only when a decrement brings it to exactly zero.
    /// </summary>
    int collisonCounter = 0;

    /// <summary>
    /// Starts as MainMenu, so the SwitchUIState call at the end of Start shows the main menu
    /// layout.
    /// </summary>
    UI_State state = UI_State.MainMenu;

    void Start()
    {
        //get references
        positioningController = gameObject.GetComponent<PositioningController>();
        saveLoadController = gameObject.GetComponent<SaveLoadController>();
        animationController = gameObject.GetComponent<AnimationController>();
        componentPanelController = gameObject.GetComponent<ComponentPanelController>();
        interfaceController = gameObject.GetComponent<InterfaceController>();
        libraryController = gameObject.GetComponent<LibraryController>();
        helpController = gameObject.GetComponent<HelpController>();
        settingsController = gameObject.GetComponent<SettingsController>();
        connectorController = gameObject.GetComponent<ConnectorController>();

        // Runs after all references are cached; the delete listener reads collisionPanel's Button
        // here, before the first layout is applied.
        SetButtonEvents();

        // Must come after the references are cached, because even the MainMenu case calls
        // libraryController.HidePanel.
        SwitchUIState();
    }

    //events for each button
    private void SetButtonEvents()
    {
        // Returns to the main menu; that layout hides this button itself.
        buttonOpenMenu.onClick.AddListener(() => { SetUIState(UI_State.MainMenu); });
        // The state switches first, hiding the start button and showing the stop button, then
        // colliders are prepared before the animation begins; ColliderController is looked up on
        // each click rather than cached.
        startAnimation.onClick.AddListener(() => 
        {
            SetUIState(UI_State.Animation);
            GetComponent<ColliderController>().PrepareColliderForAnimation();
            animationController.StartAnimation();
        });
        // Mirrors the start handler in reverse: the animation stops before the layout returns to
        // Positioning and the colliders are restored.
        stopAnimation.onClick.AddListener(() => 
        {
            animationController.StopAnimation();
            SetUIState(UI_State.Positioning);
            GetComponent<ColliderController>().ResetCollidersAfterAnimation();
        });
        // Switching to Help also runs helpController.UpdateCheck through the Help case of
        // SwitchUIState.
        helpButton.onClick.AddListener(() => 
        { 
            Debug.Log("Clicked"); 
            SetUIState(UI_State.Help); 
        });

        // GetComponentInChildren returns the first Button found in collisionPanel or its children,
        // so only that one button gets the delete handler.
        var deleteButton = collisionPanel.GetComponentInChildren<Button>();
        deleteButton.onClick.AddListener(() =>
        {
            // Uses the last object handled by positioningController and reads its ComponentScript
            // to decide between deleting a connector group or a single object.
            ComponentScript sc = positioningController.GetLastObject().GetComponent<ComponentScript>();

            // A non-empty allObjectsOfConnector means the object belongs to a group, and every
            // member of the group is deleted.
            if(sc.allObjectsOfConnector.Length > 0)
            {
                // The loop uses this array reference read once before any deletion starts.
                GameObject[] array = sc.allObjectsOfConnector;
                // Walks from the last index down to zero; for three members the order is indices
                // 2, 1, 0.
                for(int i = array.Length - 1; i >= 0; i--)
                {
                    positioningController.DeleteObject(array[i]);
                }
            }
            else
            {
                // With no group, null is passed and DeleteObject decides which object to remove.
                positioningController.DeleteObject(null);
            }
            
            // The layout returns to Positioning in both branches once deletion is done.
            SetUIState(UI_State.Positioning);
        });
    }

    internal void ExitApplication()
    {
        // Application.Quit has no effect when running inside the Unity editor.
        Application.Quit();
    }

    /// <summary>
    /// Each call disables both confirm buttons, even when the state is left unchanged.
    /// </summary>
    public void IncrementCollisonCounter()              
    {
        collisonCounter++;
        positioningController.SetPositioningButtonActive(false);
        connectorController.SetFinishingButtonActive(false);
        // Switches to the Collided layout only when positioningController reports no current
        // object and the connector layout is not open, so a collision during active positioning or
        // connector work keeps the current panel and only disables the buttons.
        if (positioningController.GetObject() == null && state != UI_State.Connector)
        { 
            SetUIState(UI_State.Collided); 
        }
    }
    /// <summary>
    /// Re-enables the buttons only on reaching exactly zero: after two increments and one decrement
    /// the count is 1 and both stay off. A decrement with no matching increment leaves the count
    /// negative, so later decrements skip the re-enable until the count is set back.
    /// </summary>
    public void DecrementCollisonCounter()              
    {
        collisonCounter--;
        if (collisonCounter == 0)
        {
            positioningController.SetPositioningButtonActive(true);
            connectorController.SetFinishingButtonActive(true);
        }
    }
    /// <summary>
    /// Sets the count to zero without touching either button, so they keep whatever active state
    /// they last had.
    /// </summary>
    internal void ResetCollider()                       
    {
        collisonCounter = 0;
    }

    //destroys all playground objects and removes any interface wired into the playground
    internal void ResetPlayground()                     
    {
        //Destroy all playground objects
        try
        {
            // GameObject.Find matches by name and only among active objects.
            GameObject playgroundObject = GameObject.Find("Playground_Objects");
            // DestroyImmediate removes the container at once; a deferred Destroy would leave the
            // old container in the scene until the end of the frame, beside the new one of the
            // same name.
            GameObject.DestroyImmediate(playgroundObject);
        }
        catch(Exception e) {
            Debug.LogError(e);
        }
        // A fresh empty container with the same name; it is not kept in a field here, only named.
        new GameObject("Playground_Objects");

        //reset object Counter
        positioningController.ResetObjectCounter();

        //then Destroy all interfaces
        try
        {
            // Destroyed immediately, so no old marker stays beside the start marker set up
            // below. FindGameObjectsWithTag also throws if the
            // "Interface" tag is not defined, and that exception is the one logged below.
            GameObject[] interfaces = GameObject.FindGameObjectsWithTag("Interface");
            foreach (var i in interfaces)
            {
                DestroyImmediate(i);
            }
        }
        catch(Exception e) {
            Debug.LogError(e);
        }

        //then setup starting point again, after the old interfaces are gone, so its marker stays
        interfaceController.SetupStartingPoint();
    }

    /// <summary>
    /// Every call re-runs the matching case even if the state is unchanged, so setting Load or Save
    /// again refills the save names.
    /// </summary>
    internal void SetUIState(UI_State s)
    {
        state = s;
        SwitchUIState();
    }

    /// <summary>
    /// Lets other controllers read the current layout, as IncrementCollisonCounter does with the
    /// Connector check.
    /// </summary>
    internal UI_State GetUIState()
    {
        return state;
    }

    //what happen when UI_State changes
    private void SwitchUIState()                        
    {
        // Each named case sets the full list of panels and buttons, so the result does not depend
        // on the previous state; refresh calls come after the panels are toggled.
        switch (state)
        {
            // Only menuPanel is shown. libraryController.HidePanel gets true in the Positioning
            // case and false in every other case.
            case UI_State.MainMenu:
                {
                    buttonOpenMenu.gameObject.SetActive(false);
                    menuPanel.SetActive(true);
                    savePanel.SetActive(false);
                    loadPanel.SetActive(false);
                    startAnimation.gameObject.SetActive(false);
                    stopAnimation.gameObject.SetActive(false);
                    libraryController.HidePanel(false);
                    cameraPosition.SetActive(false);
                    collisionPanel.SetActive(false);
                    positioningPanel.SetActive(false);
                    confirmDialogPanel.SetActive(false);
                    helpPanel.SetActive(false);
                    componentPanel.SetActive(false);
                    archivPanel.SetActive(false);
                    fileBrowser.SetActive(false);
                    settingsPanel.SetActive(false);
                    helpButton.gameObject.SetActive(false);
                    connectorPanel.SetActive(false);
                    cameraHeightSlider.SetActive(false);
                    cameraHeightText.SetActive(false);
                    break;
                }
            // Shows the stop button with the camera position and height controls; the menu button
            // is hidden, so the stop button is the only one here that changes the state.
            case UI_State.Animation:
                {
                    buttonOpenMenu.gameObject.SetActive(false);
                    menuPanel.SetActive(false);
                    savePanel.SetActive(false);
                    loadPanel.SetActive(false);
                    startAnimation.gameObject.SetActive(false);
                    stopAnimation.gameObject.SetActive(true);
                    libraryController.HidePanel(false);
                    cameraPosition.SetActive(true);
                    collisionPanel.SetActive(false);
                    positioningPanel.SetActive(false);
                    confirmDialogPanel.SetActive(false);
                    helpPanel.SetActive(false);
                    componentPanel.SetActive(false);
                    archivPanel.SetActive(false);
                    fileBrowser.SetActive(false);
                    settingsPanel.SetActive(false);
                    helpButton.gameObject.SetActive(false);
                    connectorPanel.SetActive(false);
                    cameraHeightSlider.SetActive(true);
                    cameraHeightText.SetActive(true);
                    break;
                }
            // The only layout showing the menu button, the start button and the help button; the
            // camera controls stay visible.
            case UI_State.Positioning:
                {
                    buttonOpenMenu.gameObject.SetActive(true);
                    menuPanel.SetActive(false);
                    savePanel.SetActive(false);
                    loadPanel.SetActive(false);
                    startAnimation.gameObject.SetActive(true);
                    stopAnimation.gameObject.SetActive(false);
                    libraryController.HidePanel(true);
                    cameraPosition.SetActive(true);
                    collisionPanel.SetActive(false);
                    positioningPanel.SetActive(false);
                    confirmDialogPanel.SetActive(false);
                    helpPanel.SetActive(false);
                    componentPanel.SetActive(false);
                    archivPanel.SetActive(false);
                    fileBrowser.SetActive(false);
                    settingsPanel.SetActive(false);
                    helpButton.gameObject.SetActive(true);
                    connectorPanel.SetActive(false);
                    cameraHeightSlider.SetActive(true);
                    cameraHeightText.SetActive(true);
                    break;
                }
            // Shows positioningPanel and keeps the camera height controls, while the menu and
            // animation buttons are hidden.
            case UI_State.Editing:
                {
                    buttonOpenMenu.gameObject.SetActive(false);
                    menuPanel.SetActive(false);
                    savePanel.SetActive(false);
                    loadPanel.SetActive(false);
                    startAnimation.gameObject.SetActive(false);
                    stopAnimation.gameObject.SetActive(false);
                    libraryController.HidePanel(false);
                    cameraPosition.SetActive(false);
                    collisionPanel.SetActive(false);
                    positioningPanel.SetActive(true);
                    confirmDialogPanel.SetActive(false);
                    helpPanel.SetActive(false);
                    componentPanel.SetActive(false);
                    archivPanel.SetActive(false);
                    fileBrowser.SetActive(false);
                    settingsPanel.SetActive(false);
                    helpButton.gameObject.SetActive(false);
                    connectorPanel.SetActive(false);
                    cameraHeightSlider.SetActive(true);
                    cameraHeightText.SetActive(true);
                    break;
                }
            // Shows connectorPanel alone; while this state is active, IncrementCollisonCounter
            // does not switch away to Collided.
            case UI_State.Connector:
                {
                    buttonOpenMenu.gameObject.SetActive(false);
                    menuPanel.SetActive(false);
                    savePanel.SetActive(false);
                    loadPanel.SetActive(false);
                    startAnimation.gameObject.SetActive(false);
                    stopAnimation.gameObject.SetActive(false);
                    libraryController.HidePanel(false);
                    cameraPosition.SetActive(false);
                    collisionPanel.SetActive(false);
                    positioningPanel.SetActive(false);
                    confirmDialogPanel.SetActive(false);
                    helpPanel.SetActive(false);
                    componentPanel.SetActive(false);
                    archivPanel.SetActive(false);
                    fileBrowser.SetActive(false);
                    settingsPanel.SetActive(false);
                    helpButton.gameObject.SetActive(false);
                    connectorPanel.SetActive(true);
                    cameraHeightSlider.SetActive(false);
                    cameraHeightText.SetActive(false);
                    break;
                }
            // Shows collisionPanel, whose delete button handler deletes the last object or its
            // group and returns to Positioning.
            case UI_State.Collided:
                {
                    buttonOpenMenu.gameObject.SetActive(false);
                    menuPanel.SetActive(false);
                    savePanel.SetActive(false);
                    loadPanel.SetActive(false);
                    startAnimation.gameObject.SetActive(false);
                    stopAnimation.gameObject.SetActive(false);
                    libraryController.HidePanel(false);
                    cameraPosition.SetActive(false);
                    collisionPanel.SetActive(true);
                    positioningPanel.SetActive(false);
                    confirmDialogPanel.SetActive(false);
                    helpPanel.SetActive(false);
                    componentPanel.SetActive(false);
                    archivPanel.SetActive(false);
                    fileBrowser.SetActive(false);
                    settingsPanel.SetActive(false);
                    helpButton.gameObject.SetActive(false);
                    connectorPanel.SetActive(false);
                    cameraHeightSlider.SetActive(false);
                    cameraHeightText.SetActive(false);
                    break;
                }
            // UpdateCheck runs after helpPanel is made active.
            case UI_State.Help:
                {
                    buttonOpenMenu.gameObject.SetActive(false);
                    menuPanel.SetActive(false);
                    savePanel.SetActive(false);
                    loadPanel.SetActive(false);
                    startAnimation.gameObject.SetActive(false);
                    stopAnimation.gameObject.SetActive(false);
                    libraryController.HidePanel(false);
                    cameraPosition.SetActive(false);
                    collisionPanel.SetActive(false);
                    positioningPanel.SetActive(false);
                    confirmDialogPanel.SetActive(false);
                    helpPanel.SetActive(true);
                    componentPanel.SetActive(false);
                    archivPanel.SetActive(false);
                    fileBrowser.SetActive(false);
                    settingsPanel.SetActive(false);
                    helpButton.gameObject.SetActive(false);
                    connectorPanel.SetActive(false);
                    cameraHeightSlider.SetActive(false);
                    cameraHeightText.SetActive(false);
                    helpController.UpdateCheck();
                    break;
                }
            // UpdateEntries runs after settingsPanel is made active, so the entries are refreshed
            // each time the settings open.
            case UI_State.Settings:
                {
                    buttonOpenMenu.gameObject.SetActive(false);
                    menuPanel.SetActive(false);
                    savePanel.SetActive(false);
                    loadPanel.SetActive(false);
                    startAnimation.gameObject.SetActive(false);
                    stopAnimation.gameObject.SetActive(false);
                    libraryController.HidePanel(false);
                    cameraPosition.SetActive(false);
                    collisionPanel.SetActive(false);
                    positioningPanel.SetActive(false);
                    confirmDialogPanel.SetActive(false);
                    helpPanel.SetActive(false);
                    componentPanel.SetActive(false);
                    archivPanel.SetActive(false);
                    fileBrowser.SetActive(false);
                    settingsPanel.SetActive(true);
                    helpButton.gameObject.SetActive(false);
                    connectorPanel.SetActive(false);
                    cameraHeightSlider.SetActive(false);
                    cameraHeightText.SetActive(false);
                    settingsController.UpdateEntries();
                    break;
                }
            // Load and Save share FillSaveNames; Load passes true and Save passes false.
            case UI_State.Load:
                {
                    buttonOpenMenu.gameObject.SetActive(false);
                    menuPanel.SetActive(false);
                    savePanel.SetActive(false);
                    loadPanel.SetActive(true);
                    startAnimation.gameObject.SetActive(false);
                    stopAnimation.gameObject.SetActive(false);
                    libraryController.HidePanel(false);
                    cameraPosition.SetActive(false);
                    collisionPanel.SetActive(false);
                    positioningPanel.SetActive(false);
                    confirmDialogPanel.SetActive(false);
                    helpPanel.SetActive(false);
                    componentPanel.SetActive(false);
                    archivPanel.SetActive(false);
                    fileBrowser.SetActive(false);
                    settingsPanel.SetActive(false);
                    helpButton.gameObject.SetActive(false);
                    connectorPanel.SetActive(false);
                    cameraHeightSlider.SetActive(false);
                    cameraHeightText.SetActive(false);
                    saveLoadController.FillSaveNames(true);
                    break;
                }
            case UI_State.Save:
                {
                    buttonOpenMenu.gameObject.SetActive(false);
                    menuPanel.SetActive(false);
                    savePanel.SetActive(true);
                    loadPanel.SetActive(false);
                    startAnimation.gameObject.SetActive(false);
                    stopAnimation.gameObject.SetActive(false);
                    libraryController.HidePanel(false);
                    cameraPosition.SetActive(false);
                    collisionPanel.SetActive(false);
                    positioningPanel.SetActive(false);
                    confirmDialogPanel.SetActive(false);
                    helpPanel.SetActive(false);
                    componentPanel.SetActive(false);
                    archivPanel.SetActive(false);
                    fileBrowser.SetActive(false);
                    settingsPanel.SetActive(false);
                    helpButton.gameObject.SetActive(false);
                    connectorPanel.SetActive(false);
                    cameraHeightSlider.SetActive(false);
                    cameraHeightText.SetActive(false);
                    saveLoadController.FillSaveNames(false);
                    break;
                }
            // Component and Archiv share FillDropdown; Component passes false and Archiv passes
            // true.
            case UI_State.Component:
                {
                    buttonOpenMenu.gameObject.SetActive(false);
                    menuPanel.SetActive(false);
                    savePanel.SetActive(false);
                    loadPanel.SetActive(false);
                    startAnimation.gameObject.SetActive(false);
                    stopAnimation.gameObject.SetActive(false);
                    libraryController.HidePanel(false);
                    cameraPosition.SetActive(false);
                    collisionPanel.SetActive(false);
                    positioningPanel.SetActive(false);
                    confirmDialogPanel.SetActive(false);
                    helpPanel.SetActive(false);
                    componentPanel.SetActive(true);
                    archivPanel.SetActive(false);
                    fileBrowser.SetActive(false);
                    settingsPanel.SetActive(false);
                    helpButton.gameObject.SetActive(false);
                    connectorPanel.SetActive(false);
                    cameraHeightSlider.SetActive(false);
                    cameraHeightText.SetActive(false);
                    componentPanelController.FillDropdown(false);
                    break;
                }
            case UI_State.Archiv:
                {
                    buttonOpenMenu.gameObject.SetActive(false);
                    menuPanel.SetActive(false);
                    savePanel.SetActive(false);
                    loadPanel.SetActive(false);
                    startAnimation.gameObject.SetActive(false);
                    stopAnimation.gameObject.SetActive(false);
                    libraryController.HidePanel(false);
                    cameraPosition.SetActive(false);
                    collisionPanel.SetActive(false);
                    positioningPanel.SetActive(false);
                    confirmDialogPanel.SetActive(false);
                    helpPanel.SetActive(false);
                    componentPanel.SetActive(false);
                    archivPanel.SetActive(true);
                    fileBrowser.SetActive(false);
                    settingsPanel.SetActive(false);
                    helpButton.gameObject.SetActive(false);
                    connectorPanel.SetActive(false);
                    cameraHeightSlider.SetActive(false);
                    cameraHeightText.SetActive(false);
                    componentPanelController.FillDropdown(true);
                    break;
                }
            // Shows only fileBrowser, with no refresh call.
            case UI_State.FileBrowser:
                {
                    buttonOpenMenu.gameObject.SetActive(false);
                    menuPanel.SetActive(false);
                    savePanel.SetActive(false);
                    loadPanel.SetActive(false);
                    startAnimation.gameObject.SetActive(false);
                    stopAnimation.gameObject.SetActive(false);
                    libraryController.HidePanel(false);
                    cameraPosition.SetActive(false);
                    collisionPanel.SetActive(false);
                    positioningPanel.SetActive(false);
                    confirmDialogPanel.SetActive(false);
                    helpPanel.SetActive(false);
                    componentPanel.SetActive(false);
                    archivPanel.SetActive(false);
                    fileBrowser.SetActive(true);
                    settingsPanel.SetActive(false);
                    helpButton.gameObject.SetActive(false);
                    connectorPanel.SetActive(false);
                    cameraHeightSlider.SetActive(false);
                    cameraHeightText.SetActive(false);
                    break;
                }
            // Each of the thirteen enum values has its own case, so this branch is reached only
            // for a value cast from outside that range, and it leaves every panel as it was.
            default:
                break;
        }
        // The message is cleared after every switch, including the default branch.
        MessageController.SetMessage(string.Empty, false);
    }

    /// <summary>
    /// Nested in UIController, so other code names it UIController.UI_State; each value maps to one
    /// case of SwitchUIState.
    /// </summary>
    public enum UI_State
    {
        MainMenu,
        Animation,
        Positioning,
        Editing,
        Collided,
        Load,
        Save,
        Help,
        Component,
        Archiv,
        FileBrowser,
        Settings,
        Connector
    }
}
