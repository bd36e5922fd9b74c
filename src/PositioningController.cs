/*
 * Places building components on a playground and lets the user edit them once placed. New
 * components are copied from a library object. They are snapped onto the currently selected free
 * interface: CheckForInterface picks the component's closest unused interface, links the two sides
 * as neighbours and consumes the playground interface. RotateAndPlaceComponent then aligns the
 * part, and AddNewInterfacesToPlayground publishes the part's remaining interfaces as new free
 * markers. Update drives the UI states. In Positioning, keys cycle interfaces and a click on a
 * component opens the edit menu, which switches to Editing. Confirming, aborting or deleting
 * closes it again. The selection, lastObject and the free-index list are shared between these
 * paths, and Start must run first because every path uses the sibling controllers it fetches.
 */
using Eppy;
using RuntimeGizmos;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PositioningController : MonoBehaviour
{
    // Reference to the prefab which should be spawned to show the free interfaces
    public GameObject freeInterfacePrefab;
    /// <summary>
    /// Incremented once for each placed component, new or restored, and passed as the sequence
    /// number to InstantiateObject for new parts. ResetObjectCounter sets it back to zero.
    /// </summary>
    public int objectCounter;
    public GameObject positioningButton;
    public GameObject abortButton;
    public GameObject translateButton;
    public GameObject rotateButton;
    public GameObject changeSwitchButton;
    public GameObject deleteButton;
    public GameObject speedSliderPanel;
    public GameObject setSpeedButton;
    public Slider boostSlider;
    public Text boostText;
    public Material transparentMaterial;

    public Text angleValue;

    private UIController uiController;
    private GizmoController gizmoController;
    private ConfirmDialogController dialogController;
    private InterfaceController interfaceController;
    private ConnectorController connectorController;
    private LibraryController libraryController;
    private MenuController menuController;
    private Helper helper;
    private GameObject selectedObject;
    /// <summary>
    /// Incremented twice in each AddInterfaceObject call, so after ResetInterfaceCounter the
    /// generated marker names run Interface_3, Interface_5, Interface_7 and so on.
    /// </summary>
    public int interfaceCounter = 1;
    /// <summary>
    /// Largest world distance between point 4 of a component interface and point 4 of the selected
    /// playground interface that still allows snapping. Because it is static, the value is shared
    /// by every instance of this class.
    /// </summary>
    public static float threshhold = 300f;
    /// <summary>
    /// Checked by AbortPositioning to decide between deleting the part and restoring its old pose.
    /// RepositioningObject sets it to false for parts picked on the playground.
    /// </summary>
    private bool isNewObject;
    /// <summary>
    /// Pose captured when an existing part is picked, so that AbortPositioning can put it back
    /// after a gizmo move.
    /// </summary>
    private Vector3 lastPosition;
    private Quaternion lastRotation;
    /// <summary>
    /// Most recently placed component. DeleteObject falls back to it when nothing is selected, and
    /// GetLastObject exposes it.
    /// </summary>
    private GameObject lastObject;
    /// <summary>
    /// Slots of the selected part's interfaces that had no neighbour when a manual move was
    /// confirmed. RedrawFreeInterface uses it to rebuild their markers. It is null outside a move,
    /// because CloseEditorMenu clears it.
    /// </summary>
    private List<int> movingObjectFreeInterfaceIndexes;
    /// <summary>
    /// Speed strength last applied to the selected part. The slider listener enables the set button
    /// only while the slider differs from this value.
    /// </summary>
    private float speedValue;

    // Constants for the buffer size and curvature
    private float bufferLength = 80.0f;
    /// <summary>
    /// Together with bufferLength and bufferHeight, this is multiplied by the part's x scale in
    /// DrawBoosterBuffer before the configured margin is added on both sides.
    /// </summary>
    private float bufferWidth = 20.0f;
    private float bufferHeight = 12.0f;
    /// <summary>
    /// CalculateCurvature scales this linearly: curvature = 4.935 / 90 * degrees, so 45 degrees
    /// gives 2.4675 and 180 degrees gives 9.87.
    /// </summary>
    private float curvature90Degrees = 4.935f;

    // Switch ob der Editor aktiv ist oder nicht (Bei Bewegung nicht)
    bool isMovingObject;

    // Use this for initialization
    void Start()
    {
        // The delete button stays hidden until OpenEditorMenu decides whether the picked part may
        // be removed.
        deleteButton.SetActive(false);

        // All collaborating controllers are looked up on this same GameObject, so they must be
        // attached next to this script.
        uiController = gameObject.GetComponent<UIController>();
        gizmoController = gameObject.GetComponent<GizmoController>();
        dialogController = gameObject.GetComponent<ConfirmDialogController>();
        interfaceController = gameObject.GetComponent<InterfaceController>();
        connectorController = gameObject.GetComponent<ConnectorController>();
        libraryController = gameObject.GetComponent<LibraryController>();
        menuController = gameObject.GetComponent<MenuController>();
        helper = gameObject.GetComponent<Helper>();

        // Listeners are registered once here. Registering them again would make every click run
        // its action twice.
        SetButtonEvents();
    }

    internal GameObject PositioningNewObject(GameObject obj)
    {
        // The counter is raised before InstantiateObject so the new part receives the next unused
        // sequence number.
        objectCounter++;
        menuController.SetSaved(false);
        selectedObject = Instantiate(obj);
        ComponentScript libraryBaseObject = obj.GetComponent<ComponentScript>();
        ComponentScript componentScript = selectedObject.GetComponent<ComponentScript>();
        // Library data is copied onto the clone before InstantiateObject names it from the library
        // object's name and the counter.
        componentScript.CopyFromLibraryComponent(libraryBaseObject);       
        componentScript.InstantiateObject(obj.name, objectCounter);
        // SnapComponent and DrawBoosterBuffer both act on selectedObject, so they must run before
        // the selection is cleared below.
        SnapComponent();
        if (componentScript.IsSpeedChanger() && Config.GetConfig().showBuffer)
        {
            DrawBoosterBuffer();
        }
        lastObject = selectedObject;
        // Clearing the selection lets Update's raycast listener react to clicks again, since it
        // only runs while nothing is selected.
        selectedObject = null;
        return lastObject;
    }

    /// <summary>
    /// Draws a booster buffer enlarged on each side by the standard buffer size
    /// </summary>
    public void DrawBoosterBuffer()
    {   
        // Works on selectedObject, so callers must set it first. Example: with x scale 1 and a
        // buffer size of 10, the cube scale becomes (12+20, 80+20, 20+20) = (32, 100, 40).
        float bufferSize = Config.GetConfig().standardBufferSize;
        GameObject buffer = GameObject.CreatePrimitive(PrimitiveType.Cube);
        // The collider is removed immediately, so the transparent cube cannot catch the physics
        // raycasts used to pick components.
        DestroyImmediate(buffer.GetComponent<BoxCollider>());
        buffer.transform.localScale = new Vector3(bufferHeight * selectedObject.transform.localScale.x +( 2 * bufferSize), bufferLength * selectedObject.transform.localScale.x + (2 * bufferSize), bufferWidth * selectedObject.transform.localScale.x + (2 * bufferSize));
        buffer.transform.rotation = selectedObject.transform.rotation;
        buffer.transform.position = selectedObject.transform.position;
        buffer.tag = "SpeedBuffer";
        MeshRenderer rend = buffer.GetComponent<MeshRenderer>();
        rend.material = transparentMaterial;
        // The parent is assigned after the world pose is set. Unity's parent setter keeps world
        // placement, and the buffer then moves and is destroyed with the part.
        buffer.transform.parent = selectedObject.transform;        
    }

    internal GameObject PositioningSavedObject(SaveObjectClass soc, GameObject libraryObject)
    {
        // Unlike PositioningNewObject, this path neither snaps the part nor marks the scene
        // unsaved. The saved data passed to InstantiateObject configures the copy instead.
        objectCounter++;
        selectedObject = Instantiate(libraryObject);
        ComponentScript libraryBaseObject = libraryObject.GetComponent<ComponentScript>();
        ComponentScript componentScript = selectedObject.GetComponent<ComponentScript>();
        componentScript.CopyFromLibraryComponent(libraryBaseObject);
        componentScript.InstantiateObject(soc);
        if (componentScript.IsSpeedChanger() && Config.GetConfig().showBuffer)
        {
            DrawBoosterBuffer();
        }
        lastObject = selectedObject;
        selectedObject = null;
        return lastObject;
    }

    public void ResetInterfaceCounter()
    {
        // Restarts generated marker names. Combined with the double increment in
        // AddInterfaceObject, the next name becomes Interface_3.
        interfaceCounter = 1;
    }

    public GameObject GetObject()
    {
        return selectedObject;
    }

    public GameObject GetLastObject()
    {
        return lastObject;
    }

    internal void SetPositioningButtonActive(bool isActive)
    {
        positioningButton.SetActive(isActive);
    }

    internal void ResetPositioning()
    {
        // Colliders are restored before the menu closes, so components become clickable again once
        // the state returns to Positioning.
        ResetColliders();
        CloseEditorMenu();        
    }

    // Update is called once per frame
    void Update () {
        // The key handling for Positioning only applies while no part is being edited.
        if (uiController.GetUIState() == UIController.UI_State.Positioning)
        {
            if (Input.GetKeyDown(KeyCode.Tab))
            {
                // Tab toggles between the two library lists by simulating a click on whichever
                // button is not currently active.
                if (libraryController.IsSpecialButton())
                {
                    libraryController.standardButton.onClick.Invoke();
                }
                else
                {
                    libraryController.specialButton.onClick.Invoke();
                }
            }

            if (Input.GetKeyDown(KeyCode.LeftArrow) || Input.GetKeyDown(KeyCode.DownArrow))
            {
                // Cycling is skipped with one or zero free interfaces, since there is nothing else
                // to switch to.
                if (interfaceController.GetInterfaces().Count > 1)
                {
                    interfaceController.ChangeSelectedFreeInterface(false);
                }
            }

            if (Input.GetKeyDown(KeyCode.RightArrow) || Input.GetKeyDown(KeyCode.UpArrow))
            {
                if (interfaceController.GetInterfaces().Count > 1)
                {
                    interfaceController.ChangeSelectedFreeInterface(true);
                }
            }
        }

        if (uiController.GetUIState() == UIController.UI_State.Editing)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                // Escape behaves like the abort button while it is shown, so a pending move is
                // undone. Otherwise it just closes the menu.
                if (abortButton.activeSelf)
                {
                    AbortPositioning();
                }
                else
                {
                    CloseEditorMenu();
                }                
            }

            // Only where the delete button is offered, as with a click on it.
            if (Input.GetKeyDown(KeyCode.Delete) && deleteButton.activeSelf)
            {
                deleteButton.GetComponent<Button>().onClick.Invoke();
            }
        }

        // The state is read again here. An Escape that closed the editor earlier in this frame
        // already makes picking possible.
        if (uiController.GetUIState() == UIController.UI_State.Positioning &&
            selectedObject == null)
        {
            RayCastListener();
        }
    }

    /// <summary>
    /// Listens to raycast clicks to reposition one of the components
    /// </summary>
    private void RayCastListener()
    {
        // Clicks over UI elements are ignored, so pressing a button never also picks the component
        // behind it.
        if(!EventSystem.current.IsPointerOverGameObject())
        {
            if (Input.GetKeyDown(KeyCode.Mouse0))
            {
                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit;
                if (Physics.Raycast(ray, out hit))
                {
                    // Only colliders whose GameObject carries a ComponentScript start editing;
                    // hits on anything else are ignored.
                    if (hit.collider.gameObject.GetComponent<ComponentScript>() != null)
                    {
                        RepositioningObject(hit.collider.gameObject);
                    }
                }
            }
        }
    }

    private void RepositioningObject(GameObject obj)
    {
        // A picked part is an existing one, so aborting restores lastPosition and lastRotation
        // instead of deleting it.
        isNewObject = false;
        selectedObject = obj;
        lastPosition = selectedObject.transform.position;
        lastRotation = selectedObject.transform.rotation;
        OpenEditorMenu();
    }

    private void SetButtonEvents()
    {
        positioningButton.GetComponent<Button>().onClick.AddListener(() => {
            menuController.SetSaved(false);
            // PositioningObject redraws free markers and closes the menu. The moving flag is reset
            // afterwards, and the button label returns to its closing text.
            PositioningObject();
            if (isMovingObject ==true)
            {                
                isMovingObject = false;
                abortButton.GetComponentInChildren<Text>().text = "Schliessen";
            }
        });

        abortButton.GetComponent<Button>().onClick.AddListener(() => {
            // Resetting the flag and label first keeps the next editing session from starting in
            // move mode.
            if (isMovingObject == true)
            {                
                isMovingObject = false;
                abortButton.GetComponentInChildren<Text>().text = "Schliessen";
            }            
            // AbortPositioning restores the pose or deletes a new part, then closes the editor.
            AbortPositioning();           
        });

        translateButton.GetComponent<Button>().onClick.AddListener(() => {
            // Moving by hand only starts after confirmation. Cancelling leaves the menu unchanged.
            dialogController.OpenDialog("Wollen sie das Element wirklich von Hand verschieben?", new ConfirmDialogController.ConfirmAction(() =>
            {
                gizmoController.SetTransformType(TransformType.Move);
                // The gizmo is bound to the selected part in move mode. The positioning button
                // becomes the way to confirm, while rotate and translate are hidden.
                gizmoController.SetGizmoToTarget(selectedObject);
                positioningButton.SetActive(true);
                rotateButton.SetActive(false);
                translateButton.SetActive(false);
                isMovingObject = true;
                abortButton.GetComponentInChildren<Text>().text = "Abbrechen";

                // The part's existing interface markers are destroyed by name lookup, so markers
                // do not stay behind at the old place during the move.
                List<string> interfaceNames = interfaceController.GetNameOfComponentInterfaces(selectedObject.name);

                foreach (var item in interfaceNames)
                {
                    GameObject boje = GameObject.Find(item);
                    Destroy(boje);
                }
                // Starts from slots 0 to 2 and removes empty slots and slots with a neighbour.
                // Example: interfaces [A, B, null] with A connected leave {1}, and only B's marker
                // is redrawn later.
                movingObjectFreeInterfaceIndexes = new List<int>() { 0, 1, 2 };
                ComponentScript SelectedCompScript = selectedObject.GetComponent<ComponentScript>();

                for (int i = 0; i < SelectedCompScript.interfaces.Length; i++)
                {
                    if (SelectedCompScript.interfaces[i] == null)
                    {
                        movingObjectFreeInterfaceIndexes.Remove(i);
                        continue;
                    }

                    ComponentInterface componentInterface = SelectedCompScript.interfaces[i];
                    Vector3[] interfaceArray = componentInterface.InterfaceVectors;
                    Vector3[] worldCoordinates = new Vector3[interfaceArray.Length];

                    for (int j = 0; j < interfaceArray.Length; j++)
                    {
                        // Interface vectors are stored in local space, so they are converted to
                        // world space before being compared with neighbour keys.
                        worldCoordinates[j] = selectedObject.transform.TransformPoint(interfaceArray[j]);
                    }

                    foreach (KeyValuePair<Vector3[], string> item in SelectedCompScript.neighbours)
                    {
                        // Neighbour keys are world interface vectors. A match on point 4 (see
                        // CompareInterfaces) marks the slot as occupied.
                        if (this.CompareInterfaces(worldCoordinates, item.Key))
                        {
                            movingObjectFreeInterfaceIndexes.Remove(i);
                            break;
                        }

                    }


                }
            }), new ConfirmDialogController.ConfirmAction(() =>
            {
                // Nothing to do here moved back to sender
            }), false);
        });

        boostSlider.onValueChanged.AddListener((value) =>
        {
            // The label shows the live slider value. The set button is enabled only while that
            // value differs from the applied speedValue.
            boostText.text = boostSlider.value.ToString();
            setSpeedButton.GetComponent<Button>().interactable = boostSlider.value != speedValue;
        });

        deleteButton.GetComponent<Button>().onClick.AddListener(() =>
        {
            dialogController.OpenDialog("Wollen Sie dieses Teil wirklich Löschen?", new ConfirmDialogController.ConfirmAction(() =>
            {
                menuController.SetSaved(false);
                // A member of a connector deletes the whole connector: each member is removed in
                // turn, from the last array entry to the first.
                if (selectedObject.GetComponent<ComponentScript>().allObjectsOfConnector.Length > 0)
                {
                    GameObject[] arrObjects = selectedObject.GetComponent<ComponentScript>().allObjectsOfConnector;
                    for (int i = arrObjects.Length - 1; i >= 0; i--)
                    {
                        DeleteObject(arrObjects[i]);
                    }
                }
                else
                {
                    // With no argument, DeleteObject removes selectedObject, or lastObject when
                    // nothing is selected.
                    DeleteObject();
                }
            }), new ConfirmDialogController.ConfirmAction(() =>
            {
                // Do things when the users cancels the deletion here;
            }), false);
        });

        changeSwitchButton.GetComponent<Button>().onClick.AddListener(() =>
        {
            // Only reachable when OpenEditorMenu showed the button, which requires more than one
            // switch mesh.
            selectedObject.GetComponent<ComponentScript>().SwitchMesh();
        });

        setSpeedButton.GetComponent<Button>().onClick.AddListener(() =>
        {
            // Guarded because the button may be clicked after the selection was cleared. Applying
            // the value also records it in speedValue, which disables the button until the slider
            // moves again.
            if (selectedObject != null)
            {
                menuController.SetSaved(false);
                selectedObject.GetComponent<ComponentScript>().speedStrength = boostSlider.value;
                speedValue = boostSlider.value;
                setSpeedButton.GetComponent<Button>().interactable = false;
            }
           
        });
    }

    private void OpenEditorMenu()
    {
        // Decides which edit actions the picked part offers, highlights it and switches the UI to
        // Editing.
        ComponentScript selectedComponentScript = selectedObject.GetComponent<ComponentScript>();

        // For connectors, rotate and translate are never offered. Delete is offered when at least
        // one member has exactly one neighbour.
        if (selectedComponentScript.allObjectsOfConnector.Length > 0)
        {
            rotateButton.SetActive(false);
            translateButton.SetActive(false);
            bool hasOneNeighbour = false;
            // Whole connector will be taken into account
            foreach (GameObject cObj in selectedComponentScript.allObjectsOfConnector)
            {
                cObj.AddComponent<cakeslice.Outline>();
                if (cObj.GetComponent<ComponentScript>().neighbours.Count == 1)
                {
                    hasOneNeighbour = true;
                }
            }

            // The angle shown is the one stored on the first connector member.
            angleValue.text = "Winkel: " + selectedComponentScript.allObjectsOfConnector[0].GetComponent<ComponentScript>().connectorAngle + " Grad";
            angleValue.gameObject.SetActive(true);

            deleteButton.SetActive(hasOneNeighbour);
        }
        else
        {
            selectedObject.AddComponent<cakeslice.Outline>();
            // A plain part may only be deleted, rotated or moved when it has exactly one
            // neighbour, that is, when it sits at the end of a chain. Rotate and move are also
            // subject to the config flags.
            if (selectedComponentScript.neighbours.Count == 1)
            {
                deleteButton.SetActive(true);
                rotateButton.SetActive(Config.GetConfig().allowRotateObjects);
                translateButton.SetActive(Config.GetConfig().allowMoveObjects);
            }
            else
            {
                deleteButton.SetActive(false);
                rotateButton.SetActive(false);
                translateButton.SetActive(false);
            }
        }

        positioningButton.SetActive(false);
        if (selectedComponentScript.IsSpeedChanger())
        {
            // Setting the slider fires its change listener, which compares against the old
            // speedValue. The explicit disable below runs last, so the button always starts
            // disabled.
            boostSlider.value = selectedComponentScript.speedStrength;
            boostText.text = boostSlider.value.ToString();
            speedValue = selectedComponentScript.speedStrength;
            boostText.gameObject.SetActive(true);
            speedSliderPanel.SetActive(true);
            setSpeedButton.GetComponent<Button>().interactable = false;
        }

        // The switch button is shown only for parts that have more than one switch mesh.
        changeSwitchButton.SetActive((selectedComponentScript.GetSwitchMeshes() != null && selectedComponentScript.GetSwitchMeshes().Length > 1));
        uiController.SetUIState(UIController.UI_State.Editing);  
    }

    private void CloseEditorMenu()
    {
        // Every outline under the playground root is removed, which covers all members of a
        // highlighted connector.
        foreach(cakeslice.Outline outline in GameObject.Find("Playground_Objects").GetComponentsInChildren<cakeslice.Outline>())
        {
            Destroy(outline);
        }

        angleValue.gameObject.SetActive(false);
        positioningButton.SetActive(false);
        translateButton.SetActive(true);
        deleteButton.SetActive(false);
        boostText.gameObject.SetActive(false);
        speedSliderPanel.SetActive(false);

        // Clearing the selection and the free-index list ends the edit. RedrawFreeInterface has no
        // indexes to work with afterwards, so any redraw must happen before this call.
        selectedObject = null;
        movingObjectFreeInterfaceIndexes = null;
        uiController.SetUIState(UIController.UI_State.Positioning);
        gizmoController.SetGizmosInactive();
    }


    public void PositioningObject()
    {
        // Nothing happens when no part is being edited.
        if (selectedObject == null)
            return;
        gizmoController.SetGizmosInactive();
        // Must run before CloseEditorMenu, which clears the index list this redraw depends on.
        RedrawFreeInterface(selectedObject);
        CloseEditorMenu();
    }

    private void AbortPositioning()
    {
        if (selectedObject == null)
            return;

        // New parts are removed entirely. Existing parts get their pose from before the edit back.
        if (isNewObject)
        {
            DeleteObject();
        }
        else
        {
            // Free interfaces are redrawn after a confirmed move, moved or not; the index list is
            // cleared when the editor closes, so no other part's list is redrawn.
            selectedObject.transform.position = lastPosition;
            selectedObject.transform.rotation = lastRotation;
            RedrawFreeInterface(selectedObject);
            CloseEditorMenu();
        }
    }

    /// <summary>
    /// Removes the given component
    /// Old: write the neighbours of this object into the free interface list.
    /// </summary>
    /// <param name="obj"></param>
    /// 
    internal void DeleteObject(GameObject obj = null)
    {
        // An explicit argument replaces the selection. This is how connector members are deleted
        // one after another.
        if (obj != null)
        {
            selectedObject = obj;
        }

        // With neither a selection nor a last placed part, there is nothing to delete.
        if (selectedObject == null && lastObject == null)
        {
            return;
        }
        if (selectedObject == null)
        {
            selectedObject = lastObject;
        }

        ComponentScript componentScript = selectedObject.GetComponent<ComponentScript>();
        Dictionary<Vector3[], string> neighbours = componentScript.neighbours;

        // Parts linked on two or more sides are refused with an exception, so the chain is never
        // split.
        if (neighbours.Count > 1)
        {
            Dbg.Trace("Bauteil kann nicht gelöscht werden, mehrere Nachbarn.");
            throw new Exception("Bauteil kann nicht gelöscht werden, mehrere Nachbarn.");
        } 
        else if (neighbours.Count > 0) { 
        
            //Muss zwingend einen Nachbarn haben ... (sonst gibts einen Exception!
            Dictionary<Vector3[], string>.Enumerator neighbourEnumerator = neighbours.GetEnumerator();
            // The dictionary holds exactly one entry here, so one MoveNext reaches it.
            neighbourEnumerator.MoveNext();
            KeyValuePair<Vector3[], string> keyValue = neighbourEnumerator.Current;            
            if (keyValue.Value.Equals("Start"))
            { 
                // A part attached to the start point hands that point back through
                // SetupStartingPoint.
                interfaceController.SetupStartingPoint();
            }
            else {

                GameObject neighbourObject = GameObject.Find(keyValue.Value);
                Vector3[] interfaceOfNeighbour = keyValue.Key;
                ComponentScript neighbourScript = neighbourObject.GetComponent<ComponentScript>();
                // The key on this part is the neighbour's interface it snapped onto (see
                // CheckForInterface). After unlinking, that interface is published again as a free
                // marker owned by the neighbour.
                neighbourScript.RemoveNeighbour(selectedObject.name);
                interfaceController.RemoveInterfaces(selectedObject);
                Tuple<Vector3[], string, string> tuple = AddInterfaceObject(interfaceOfNeighbour, neighbourObject.name);
                interfaceController.interfaces.Add(tuple);            
            
            }
        }
       // The part's parent object is destroyed, which removes the part with it. Unity defers this
       // to the end of the frame.
       Destroy(selectedObject.transform.parent.gameObject);
       ResetColliders();

       // To know if I am editing a connector, or an normal compoenent, as we can reject obects directly from the Connector Mode
       if (uiController.GetUIState() != UIController.UI_State.Connector)
       {
            // In Connector state the editor menu is left open, since deletion there was started
            // from connector mode.
            CloseEditorMenu();
       }
    }

    /// <summary>
    /// Searches if one of the interfaces of the specific component has no constraints, which means
    /// it has no neighbour.
    /// </summary>
    /// <param name="componentName"></param>
    /// <param name="neighbours"></param>
    /// <param name="interfaces"></param>
    /// <returns></returns>
    private Vector3[] GetFreeInterface(string componentName, Dictionary<Vector3[], string> neighbours, ComponentInterface[] interfaces)
    {
        // For each non-null interface, its world position is compared with the neighbour entries.
        // The first entry that does not match returns that interface. With no neighbours or no
        // interfaces, the result is null.
        GameObject obj = GameObject.Find(componentName);

        foreach (ComponentInterface inter in interfaces)
        {
            if (inter != null)
            {
                Vector3[] interfaceArray = inter.InterfaceVectors;
                Vector3[] worldCoordinates = new Vector3[interfaceArray.Length];
                for (int i = 0; i < interfaceArray.Length; i++)
                {
                    worldCoordinates[i] = obj.transform.TransformPoint(interfaceArray[i]);
                }
                foreach (KeyValuePair<Vector3[], string> item in neighbours)
                {
                    if (!CompareInterfaces(worldCoordinates, item.Key))
                    {
                        return worldCoordinates;
                    }
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Resets the collider of every component, so the clicking of the components is possible again
    /// </summary>
    private void ResetColliders()
    {
        // Every ColliderScript under both playground roots is reset, and then the UI controller's
        // collider.
        ColliderScript[] colliders = GameObject.Find("Playground_Objects").GetComponentsInChildren<ColliderScript>();
        foreach (ColliderScript col in colliders)
        {
            col.ResetCollider();
        }
        colliders = GameObject.Find("Playground_Area").GetComponentsInChildren<ColliderScript>();

        foreach (ColliderScript col in colliders)
        {
            col.ResetCollider();
        }

        uiController.ResetCollider();

        // Needed because of the oportunity to delete the connector members
        connectorController.SetFinishingButtonActive(true);
    }

    public void ResetObjectCounter()
    {
        objectCounter = 0;
    }

    /// <summary>
    /// Snaps the component to the near free interface if there is one
    /// </summary>
    public void SnapComponent()
    {
        // Check if the playground area has free interfaces
        try
        {
            // Snapping needs an active selected part. Inactive or missing selections are left
            // where they are.
            if (selectedObject != null && selectedObject.activeInHierarchy)
            {
                
                // CheckForInterface already records neighbours and consumes the playground
                // interface. RotateAndPlaceComponent and AddNewInterfacesToPlayground then act on
                // that result.
                Vector3[][] interfacePair = CheckForInterface();
                if (interfacePair != null)
                {
                    Vector3[] playGroundInterface = interfacePair[0];
                    Vector3[] componentInterface = interfacePair[1];
                
                    RotateAndPlaceComponent(playGroundInterface, componentInterface);
                    // Called after placement, so new markers are created at the part's final world
                    // positions.
                    AddNewInterfacesToPlayground();
                }
            }            
        }
        catch (Exception e)
        {
            // Any exception during snapping is only traced. The part then keeps whatever pose and
            // links were set before the failure.
            Dbg.Trace(e.ToString());
        }
    }


    /// <summary>
    /// Function to rotate and place the component to the appropritate Interface (in right Position and rotation)
    /// </summary>
    /// <param name="playGroundInterface"></param>
    /// <param name="componentInterface"></param>
    public void RotateAndPlaceComponent(Vector3[] playGroundInterface, Vector3[] componentInterface)
    {
        // Interface vectors use a fixed layout. Points 4 to 5 give the face direction, the
        // midpoint of points 2 and 3 marks up, and points 0 and 1 span the side. Playground
        // vectors are already in world space, while component vectors are local and go through
        // TransformPoint.
        Vector3 componentPoint1 = selectedObject.transform.TransformPoint(componentInterface[4]);
        Vector3 componentPoint2 = selectedObject.transform.TransformPoint(componentInterface[5]);
        Vector3 componentFaceDirection = componentPoint2 - componentPoint1;
        Vector3 playGroundFaceDirection = new UnityEngine.Vector3(playGroundInterface[5].x - playGroundInterface[4].x, playGroundInterface[5].y - playGroundInterface[4].y, playGroundInterface[5].z - playGroundInterface[4].z);
        Vector3 playGroundAllign = playGroundInterface[4];
        Vector3 playGroundUp = (playGroundInterface[2] + playGroundInterface[3]) / 2;
        Vector3 playGroundDirection = playGroundFaceDirection.normalized;

        // get vector to move the component interface to the point of the playgorund interface
        Vector3 beforePoint = selectedObject.transform.TransformPoint(componentInterface[4]);
        Vector3 beforeUp = (selectedObject.transform.TransformPoint(componentInterface[2]) + selectedObject.transform.TransformPoint(componentInterface[3])) / 2;
        Vector3 direction = componentFaceDirection.normalized;
        // The first move puts component point 4 onto playground point 4 before any angle is
        // measured.
        Vector3 move = new Vector3(playGroundAllign.x - beforePoint.x, playGroundAllign.y - beforePoint.y, playGroundAllign.z - beforePoint.z);
        // moves component interface to the connection point of the playground interface
        selectedObject.transform.Translate(move.x, move.y, move.z, Space.World);

        #region Rotate top to top

        float startX = selectedObject.transform.eulerAngles.x;
        float startY = selectedObject.transform.eulerAngles.y;
        float startZ = selectedObject.transform.eulerAngles.z;

        // z == inside of scene
        float calcZ = 0;
        // x == above 
        float calcX = 0;


        // Up is measured again after the move. The tilt correction calcX is only computed when the
        // up midpoints are more than 0.1 apart.
        beforeUp = (selectedObject.transform.TransformPoint(componentInterface[2]) + selectedObject.transform.TransformPoint(componentInterface[3])) / 2;

        if ((beforeUp - playGroundUp).magnitude > 0.1)
        {
            Vector3 v1 = playGroundUp - playGroundAllign;
            // v2 is (0, -align.y, 0), a vertical vector, so calcX is the up vector's tilt from
            // vertical. Above 91 degrees it is folded: an angle of 180 (pointing straight up while
            // align.y is positive) becomes 0.
            Vector3 v2 = new Vector3(playGroundAllign.x, 0, playGroundAllign.z) - playGroundAllign;

            calcX = Vector3.Angle(v1,v2);            
            if (calcX > 91.0f)
            {
                calcX = 180.0f - calcX;                
            }

        }

        beforePoint = selectedObject.transform.TransformPoint(componentInterface[4]);
        Vector3 behindPoint = selectedObject.transform.TransformPoint(componentInterface[5]);
        componentFaceDirection = behindPoint - beforePoint;
        direction = componentFaceDirection.normalized;

        // The goal is for the component face to point against the playground face. The heading
        // correction calcZ is only computed when the two differ by more than 0.1.
        if ((direction - (-playGroundDirection)).magnitude > 0.1)
        {                  
            Vector3 direction2D = new Vector3(direction.x, 0, direction.z);
            Vector3 playGroundDirection2D = new Vector3(playGroundDirection.x, 0, playGroundDirection.z);

            Vector2 direction2D2 = new Vector2(direction.x, direction.z);
            Vector2 playGroundDirection2D2 = new Vector2(playGroundDirection.x, playGroundDirection.z);

            float dirNum2D = AngleDir(direction2D2, playGroundDirection2D2);

            // calcZ is the horizontal angle between the component direction and the reversed
            // playground direction. AngleDir's sign flips it for a counter-clockwise offset.
            calcZ = Vector3.Angle(direction2D, -playGroundDirection2D);

            if (dirNum2D<0)
            {
                calcZ = -calcZ; 
            }
        }

        #endregion

        #region Over or Under 180 - new: added A > 179 && A < 181 !!!

        if (calcX >179 && calcX < 181)
        {
            calcX = 0;
        }
      
        if (startY == 180 || startY == -180)
        {
            startY = 0;
        }

        #endregion

        #region Setup Component to the right position

        
        // The heading correction goes into the second Euler slot and the tilt into the third.
        // Rotating about the pivot shifts point 4, so the part is moved back onto the anchor
        // afterwards.
        Quaternion oldrot = Quaternion.Euler(startY, startX - calcZ, startZ - calcX); //rotation around y-axis by calculated angle
        selectedObject.transform.rotation = oldrot;

        beforePoint = selectedObject.transform.TransformPoint(componentInterface[4]);
        move = new Vector3(playGroundAllign.x - beforePoint.x, playGroundAllign.y - beforePoint.y, playGroundAllign.z - beforePoint.z);
        selectedObject.transform.Translate(move.x, move.y, move.z, Space.World);
        #endregion

        #region Check if rotation is good, otherwise correction by Phi (another go)

        bool check = false;
        float RotSide = 0;
        float RotUp = 0;

        Vector3 beginVector = selectedObject.transform.TransformPoint(componentInterface[4]);
        Vector3 endVector = selectedObject.transform.TransformPoint(componentInterface[5]);

        componentFaceDirection = endVector - beginVector;
        direction = componentFaceDirection.normalized;

        Vector3 direction2Dx = new Vector3(direction.x, 0, direction.z);
        Vector3 playGroundDirection2Dx = new Vector3(playGroundDirection.x, 0, playGroundDirection.z);
        // Second pass: the horizontal angle between the new face direction and the playground
        // direction, which is not reversed this time.
        float oldAngle = Vector3.Angle(direction2Dx, playGroundDirection2Dx);

        // If the directions now nearly coincide, the part faces the wrong way and is turned 180
        // degrees on top of the first heading.
        if (((direction2Dx - playGroundDirection2Dx).magnitude < 0.1) && (oldAngle != 180))
        {
            RotSide = -calcZ + 180;
            check = true;
        }
        else if (((oldAngle < 178 && oldAngle > 2) || (oldAngle > 182 || oldAngle < -2)))
        {
            // A heading still between 2 and 178 degrees off is retried at startX + 2*calcZ.
            // Example: calcZ 30 first gives startX - 30, and the retry gives startX + 60.
            RotSide = 2 * calcZ;
            check = true;
        }

        if(check)
        {
            oldrot = Quaternion.Euler(startY, startX + RotSide, startZ - calcX); //rotation around y-axis by calculated angle
            selectedObject.transform.rotation = oldrot;

            beforePoint = selectedObject.transform.TransformPoint(componentInterface[4]);
            move = new Vector3(playGroundAllign.x - beforePoint.x, playGroundAllign.y - beforePoint.y, playGroundAllign.z - beforePoint.z);
            selectedObject.transform.Translate(move.x, move.y, move.z, Space.World);

            check = false;
        } else
        {
            // Reproduces the first pass's heading, so the tilt retry below keeps it when no
            // heading retry happened.
            RotSide = -calcZ;
        }

        beforeUp = (selectedObject.transform.TransformPoint(componentInterface[2]) + selectedObject.transform.TransformPoint(componentInterface[3])) / 2;

        // If up is still off, the tilt is retried with the opposite sign. Example: calcX 20 first
        // gave startZ - 20, and the retry uses startZ + 20.
        if ((beforeUp - playGroundUp).magnitude > 0.1)
        {
            RotUp = calcX;
            check = true;
        }

        if (check)
        {
            oldrot = Quaternion.Euler(startY, startX + RotSide, startZ + RotUp); //rotation around y-axis by calculated angle
            selectedObject.transform.rotation = oldrot;

            beforePoint = selectedObject.transform.TransformPoint(componentInterface[4]);
            move = new Vector3(playGroundAllign.x - beforePoint.x, playGroundAllign.y - beforePoint.y, playGroundAllign.z - beforePoint.z);
            selectedObject.transform.Translate(move.x, move.y, move.z, Space.World);

            check = false;
        }

        #endregion
    }

    /// <summary>
    /// Searches for new interfaces on the component and adds them to the playground
    /// </summary>
    public void AddNewInterfacesToPlayground()
    {
        // Only interfaces that are present, have vectors and are not yet used become markers. The
        // one consumed by snapping was marked used in CheckForInterface.
        ComponentScript componentScript = selectedObject.GetComponent<ComponentScript>();
        ComponentInterface[] componentInterfaces = componentScript.interfaces;
        List<Tuple<Vector3[], string, string>> playgroundInterfaces = interfaceController.GetInterfaces();
        foreach (ComponentInterface inter in componentInterfaces)
        {
            if (componentInterfaces != null && inter != null && inter.InterfaceVectors != null && !inter.Used)
            {
                Vector3[] interfaceArray = inter.InterfaceVectors;
                Vector3[] worldCoordinates = new Vector3[interfaceArray.Length];
                for (int i = 0; i< interfaceArray.Length; i++)
                {
                    worldCoordinates[i] = selectedObject.transform.TransformPoint(interfaceArray[i]);
                }

                // AddInterfaceObject also selects each new marker, so the last interface added
                // ends up as the selected free interface.
                Tuple<Vector3[], string, string> tuple = AddInterfaceObject(worldCoordinates, selectedObject.name);
                if (selectedObject.name.Contains("Kupplung")) {
                    // Parts whose name contains "Kupplung" get a blue debug line from point 4 to
                    // point 5. It is visible for 60 seconds in the editor view.
                    Debug.DrawLine(worldCoordinates[4], worldCoordinates[5], Color.blue, 60);
                }
                // AddInterfaceObject only builds the tuple. It becomes a free interface once it is
                // added to the list here.
                playgroundInterfaces.Add(tuple);
            }
        }
        
    }


    /// <summary>
    /// Returns the negated 2D cross product, which is zero for parallel or opposite vectors.
    /// Example: A=(1,0), B=(0,1) gives -1, so counter-clockwise offsets come out negative.
    /// </summary>
    public static float AngleDir(Vector2 A, Vector2 B)
    {
        return -A.x * B.y + A.y * B.x;
    }

    /// <summary>
    /// Reduces the side of targetDir relative to fwd, seen along up, to 1, -1 or 0 using the sign
    /// of the triple product.
    /// </summary>
    public float AngleDir(Vector3 fwd, Vector3 targetDir, Vector3 up)
    {
        Vector3 perp = Vector3.Cross(fwd, targetDir);
        float dir = Vector3.Dot(perp, up);

        if (dir > 0f)
        {
            return 1f;
        }
        else if (dir < 0f)
        {
            return -1f;
        }
        else
        {
            return 0f;
        }

    }

    /// <summary>
    /// Calculates the normal vector based on the 3 vectors of an interface.
    /// The correct direction of the normal is ensured by checking if the point of origin is outside of the object
    /// </summary>
    /// <param name="componentInterface"></param>
    /// <returns></returns>
    private Vector3 CalculateNormalVector(Vector3[] componentInterface)
    {
        // The normal is the cross product of the edges from point 4 to points 0 and 1. Swapping
        // the operands below reverses its direction.
        Vector3 sideVector1 = selectedObject.transform.TransformPoint(componentInterface[0]) - selectedObject.transform.TransformPoint(componentInterface[4]);
        Vector3 sideVector2 = selectedObject.transform.TransformPoint(componentInterface[1]) - selectedObject.transform.TransformPoint(componentInterface[4]);
        Plane plane = new Plane(selectedObject.transform.TransformPoint(componentInterface[0]), selectedObject.transform.TransformPoint(componentInterface[1]), selectedObject.transform.TransformPoint(componentInterface[4]));
        var normalVector = Vector3.Cross(sideVector1, sideVector2);

        var p3 = new Vector3(selectedObject.transform.TransformPoint(componentInterface[4]).x + normalVector.x, selectedObject.transform.TransformPoint(componentInterface[4]).y + normalVector.y, selectedObject.transform.TransformPoint(componentInterface[4]).z + normalVector.z);
        MeshFilter componentMeshFilter = selectedObject.GetComponent<MeshFilter>();
        Mesh mesh = componentMeshFilter.mesh;
        Vector3[] vertices = mesh.vertices;


        // If point 4 plus the normal lies inside the mesh, the normal points inward, so the
        // reversed cross product is returned instead.
        if (helper.CheckPointInsideMesh(plane, p3, vertices))
        {
            p3 = new Vector3(componentInterface[4].x - normalVector.x, componentInterface[4].y - normalVector.y, componentInterface[4].z - normalVector.z);
            normalVector = Vector3.Cross(sideVector2, sideVector1);

        }

        return normalVector;
    }

    /// <summary>
    /// Each axis must agree in sign, and values down to -0.1 still count as non-negative. Example:
    /// x values of -0.05 and 0.3 pass through the first clause.
    /// </summary>
    private bool SameSigns(Vector3 componentFaceDirection, Vector3 playGroundFaceDirection)
    {
        if((componentFaceDirection.x >= -0.1f && playGroundFaceDirection.x >= -0.1f) || (componentFaceDirection.x < 0.0f && playGroundFaceDirection.x < 0.0f))
        {
            if ((componentFaceDirection.y >= -0.1f && playGroundFaceDirection.y >= -0.1f) || (componentFaceDirection.y < 0.0f && playGroundFaceDirection.y < 0.0f))
            {
                if ((componentFaceDirection.z >= -0.1f && playGroundFaceDirection.z >= -0.1f) || (componentFaceDirection.z < 0.0f && playGroundFaceDirection.z < 0.0f))
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Critical because of the comparing (Equals) method, this may lead to errors in connecting the components
    /// </summary>
    /// <returns></returns>
    private Vector3[][] CheckForInterface()
    {
        // Compares the selected playground interface with every unused component interface using
        // point 4. The closest one within threshhold wins, and ties keep the earlier slot.
        Vector3[][] pair = new Vector3[2][];
        List<Tuple<Vector3[], string, string>> playgroundInterfaces = interfaceController.GetInterfaces();
        Vector3[] selectedInterface = interfaceController.GetSelectedInterface();
        ComponentScript componentScript = selectedObject.GetComponent<ComponentScript>();
        ComponentInterface[] componentInterfaces = componentScript.interfaces;
        Vector3[] bestComponentInterface = null;
        int index = -1;
        Vector3[] bestSelectedInterface = null;
        float lowestDistance = 0;

        for (int i = 0; i < componentInterfaces.Length; i++)
        {
            if (componentInterfaces[i] != null && !componentInterfaces[i].Used)
            {
                Vector3 componentInterface = selectedObject.transform.TransformPoint(componentInterfaces[i].InterfaceVectors[4]);
                float distance = Vector3.Distance(componentInterface, selectedInterface[4]);

                // Example with threshhold 300: interfaces at distances 120 and 40 pick the second
                // one. A single interface at 350 leaves no match, and null is returned.
                if(distance >= 0.00f && distance <= threshhold)
                {
                    if (bestComponentInterface != null && bestSelectedInterface != null)
                    {
                        if (distance < lowestDistance)
                        {
                            bestSelectedInterface = selectedInterface;
                            bestComponentInterface = componentInterfaces[i].InterfaceVectors;
                            index = i;
                            lowestDistance = distance;
                        }

                    } else
                    {
                        bestSelectedInterface = selectedInterface;
                        bestComponentInterface = componentInterfaces[i].InterfaceVectors;
                        index = i;
                        lowestDistance = distance;
                    }
                }
            }
        }

        if (bestComponentInterface != null && bestSelectedInterface != null)
        {
            pair[0] = bestSelectedInterface;
            pair[1] = bestComponentInterface;
            // The chosen slot is marked used, which keeps it out of AddNewInterfacesToPlayground
            // and out of later snapping.
            componentScript.SetInterfaceUsed(index,true);

            // Sets the neigbours of the selected tower

 
            Tuple<Vector3[], string, string> tuple = GetInterfaceTuple(playgroundInterfaces, bestSelectedInterface);
            string componentName;
            Vector3[] vektor;
            string interfaceName;
            tuple.Unpack(out vektor, out componentName, out interfaceName);

            // A component owner means both parts record each other as neighbours. "Start" is not a
            // component object, so only the new part records that link.
            if (componentName != null && componentName.Length > 0 && !componentName.Equals("Start"))
            {
                GameObject otherObj = GameObject.Find(componentName);
                ComponentScript otherComponentScript = otherObj.GetComponent<ComponentScript>();
                otherComponentScript.AddNeighbour(bestComponentInterface, selectedObject.name);
                componentScript.AddNeighbour(bestSelectedInterface, otherObj.name);
            } else if (componentName.Equals("Start"))
            {
                componentScript.AddNeighbour(bestSelectedInterface, componentName);
            }

            // The consumed playground interface leaves the free list, and its marker is destroyed
            // by name.
            playgroundInterfaces.Remove(tuple);

            GameObject interfaceGameObject = GameObject.Find(interfaceName);
            Destroy(interfaceGameObject);
        } else
        {
            pair = null;
        }
        return pair;
    }

    /// <summary>
    /// Only point 4 is compared, with a per-axis tolerance of 0.00001. Two interfaces sharing that
    /// anchor therefore count as equal.
    /// </summary>
    public bool CompareInterfaces(Vector3[] interfacelhs, Vector3[] interfacerhs)
    {
        float tolerance = 0.00001f;        
        // Enough to compare one point - it doesn't matter if the interfaces are identic.
        if ((Mathf.Abs(interfacelhs[4].x - interfacerhs[4].x) < tolerance) &&
           (Mathf.Abs(interfacelhs[4].y - interfacerhs[4].y) < tolerance) &&
           (Mathf.Abs(interfacelhs[4].z - interfacerhs[4].z) < tolerance))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Per-axis tolerance of 0.00001. A 0.00002 difference on any single axis already counts as
    /// unequal.
    /// </summary>
    public bool CompareVectors(Vector3 vectorlhs, Vector3 vectorrhs)
    {
        float tolerance = 0.00001f;
        if ((Mathf.Abs(vectorlhs.x - vectorrhs.x) < tolerance) &&
           (Mathf.Abs(vectorlhs.y - vectorrhs.y) < tolerance) &&
           (Mathf.Abs(vectorlhs.z - vectorrhs.z) < tolerance))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Returns the name of the component based
    /// on the interfaces of the component
    /// </summary>
    /// <param name="interfaces"></param>
    /// <param name="interfaceVectors"></param>
    /// <returns></returns>
    private string GetComponentNameByInterface(List<Tuple<Vector3[], string, string>> interfaces, Vector3[] interfaceVectors)
    {
        // Arrays are compared with ==, which is reference equality. Only the exact array object
        // stored in a tuple matches; a copy with the same contents does not. Returns an empty
        // string on no match.
        Vector3[] vektor;
        string componentName;
        string interfaceName;
        foreach (Tuple<Vector3[], string, string> tuple in interfaces)
        {
            tuple.Unpack(out vektor, out componentName, out interfaceName);
            if (vektor == interfaceVectors)
            {
                return componentName;
            }
        }

        return String.Empty;
    }

    /// <summary>
    /// Returns the name of the component based
    /// on the interfaces of the component
    /// </summary>
    /// <param name="interfaces"></param>
    /// <param name="interfaceVectors"></param>
    /// <returns></returns>
    private Tuple<Vector3[], string, string> GetInterfaceTuple(List<Tuple<Vector3[], string, string>> interfaces, Vector3[] interfaceVectors)
    {
        // Returns the first tuple whose point 4 matches within tolerance, or null when none
        // matches.
        Vector3[] vektor;
        string componentName;
        string interfaceName;
        foreach (Tuple<Vector3[], string, string> tuple in interfaces)
        {
            tuple.Unpack(out vektor,out componentName, out interfaceName);
            if (CompareInterfaces(vektor, interfaceVectors))
            {
                return tuple;
            }
        }

        return null;
    }

    /// <summary>
    /// Instantiates the prefab on the given position and with the rotation of the interface vector
    /// It is used to show the free interfaces of the components in the world coordinates
    /// </summary>
    /// <param name="interfaceVectors"></param>
    /// <param name="componentName"></param>
    /// <param name="interfaceName"></param>
    /// <returns></returns>
    public Tuple<Vector3[], string, string> AddInterfaceObject(Vector3[] interfaceVectors, string componentName, string interfaceName = "")
    {
        // The marker is placed at point 4. It is rotated so its right axis follows points 0 to 1,
        // then turned 90 degrees about its own y axis.
        interfaceCounter++;
        Vector3 rect = interfaceVectors[4];
        GameObject interfaceObject = Instantiate(freeInterfacePrefab, new Vector3(rect.x, rect.y, rect.z), Quaternion.identity);
        Vector3 ythDir = interfaceVectors[1] - interfaceVectors[0];
        interfaceObject.transform.rotation = Quaternion.FromToRotation(Vector3.right, ythDir);
        interfaceObject.transform.Rotate(new Vector3(0, 90, 0));

        // Now move the object so the cube is only half behind the plane
        Vector3 arrowDirection = interfaceVectors[5] - interfaceVectors[4];
        // The marker is shifted 0.05 along the face direction from point 4 to point 5.
        Vector3 sliceArrow = arrowDirection.normalized * 0.05f;
        interfaceObject.transform.position = interfaceObject.transform.position + sliceArrow;
        interfaceCounter++;
        // Without an explicit name, the marker gets the generated name from the counter, which has
        // now been raised twice.
        if (interfaceName.Equals(string.Empty))
        {
            interfaceObject.name = "Interface_" + interfaceCounter;
        } else
        {
            interfaceObject.name = interfaceName;
        }
        FreeInterfaceScript freeInterfaceScript = interfaceObject.GetComponent<FreeInterfaceScript>();
        freeInterfaceScript.SetInterfaceSettings(interfaceVectors, interfaceObject.name);

        // When one interface is added, change the selection to be able to work directly with the new one
        interfaceController.ChangeSelectedFreeInterface(interfaceVectors, interfaceObject.name);

        // The tuple holds the vectors, the owner name and the marker name. Callers must add it to
        // the interface list themselves.
        Tuple<Vector3[], string, string> tuple = Tuple.Create(interfaceVectors, componentName, interfaceObject.name);
        return tuple;
    }

    /// <summary>
    /// Calculates the actual curvature of the hose, based on the given degrees and
    /// the curvature for 90 degrees
    /// </summary>
    /// <param name="degrees"></param>
    /// <returns></returns>
    public float CalculateCurvature(float degrees)
    {
        // Formula: 90 / 90 = y / x
        // x = degrees (for example 50)
        // y = curvature (desired curvature of the hose with the given degrees)
        return curvature90Degrees / 90.0f * degrees;
    }

    /// <summary>
    /// Redeletes and redraws the free interfaces, so the user dont see where the object was before
    /// </summary>
    /// <param name="selectedObject"></param>
    private void RedrawFreeInterface(GameObject selectedObject)
    {
        // The parameter shadows the field of the same name. Nothing is redrawn unless a confirmed
        // manual move filled the index list.
        ComponentScript componentScript = selectedObject.GetComponent<ComponentScript>();
                
        if (movingObjectFreeInterfaceIndexes == null || movingObjectFreeInterfaceIndexes.Count == 0)
        {
            return;
        }

        // The part's old entries are removed by name first, so markers at the pre-move position
        // disappear.
        interfaceController.RemoveInterfaces(selectedObject.name);
        foreach (int i in movingObjectFreeInterfaceIndexes)
        {
            ComponentInterface componentInterface = componentScript.interfaces[i];
            Vector3[] interfaceArray = componentInterface.InterfaceVectors;
            Vector3[] worldCoordinates = new Vector3[interfaceArray.Length];
            for (int j = 0; j < interfaceArray.Length; j++)
            {
                // World coordinates are recomputed from the part's current transform, so the new
                // markers follow the moved part.
                worldCoordinates[j] = selectedObject.transform.TransformPoint(interfaceArray[j]);
            }

            Tuple<Vector3[], string, string> tuple = AddInterfaceObject(worldCoordinates, selectedObject.name);
            interfaceController.interfaces.Add(tuple);

            Vector3[] vektor;
            string componentName;
            string interfaceName;
            tuple.Unpack(out vektor, out componentName, out interfaceName);

            // Each redrawn interface is selected in turn, so the last free slot stays selected.
            interfaceController.ChangeSelectedFreeInterface(worldCoordinates, interfaceName);                       
        }
    }
}
