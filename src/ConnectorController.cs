/*
 * Builds an angled connector in Connector mode. It places a start connector followed by middle
 * pieces, bends the start connector by the angle slider, and keeps the piece count in step with
 * the pieces slider. Finishing adds an end connector bent the other way and links all parts to
 * each other; aborting deletes the parts. placedGameObjects holds the parts being edited, with the
 * start connector at index 0. It is null whenever no connector is being edited, and the slider
 * listeners check for that. Bending runs in coroutines, and interfaces are re-read only after each
 * deform has finished.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections;
using System.Collections.Generic;

public class ConnectorController : MonoBehaviour
{
    public GameObject connector;
    public GameObject middlePiece;

    public Slider angleSlider;
    public Slider picesSlider;
    public Text angleValueOld;
    public Text picesValue;
    public Button finishButton;
    public Button abortButton;

    public InputField angleInput;
    public Button create;

    private PositioningController positioningController;
    private UIController uiController;
    private InterfaceController interfaceController;
    private LibraryController libraryController;
    private List<GameObject> placedGameObjects;
    private float currentPieces;
    public float currentAngle;
    /// <summary>
    /// This is the curvature that gives a 90-degree bend, and CalculateCurvature scales it
    /// linearly.
    /// </summary>
    private float curvature90Degrees = 4.935f;

    // Use this for initialization
    void Start ()
    {
        positioningController = this.gameObject.GetComponent<PositioningController>();
        uiController = this.gameObject.GetComponent<UIController>();
        interfaceController = this.gameObject.GetComponent<InterfaceController>();
        libraryController = this.gameObject.GetComponent<LibraryController>();

        // These values are set before the listeners are registered, so no listener runs for them.
        angleSlider.value = 20;
        picesSlider.value = 2;
        InitializeEvents();
    }
	
	// Update is called once per frame
	void Update ()
    {
		// Escape in Connector mode does the same as clicking abort.
		if(uiController.GetUIState() == UIController.UI_State.Connector && Input.GetKeyDown(KeyCode.Escape))
        {
            abortButton.onClick.Invoke();
        }
	}

    void InitializeEvents()
    {
        angleSlider.onValueChanged.AddListener((value) => {
            // This needs the connector plus at least one piece, which is the state
            // CreateAngleElement sets up.
            if (placedGameObjects != null && placedGameObjects.Count > 1)
            {
                ChangeAngle(placedGameObjects[0], value);
            }
            angleValueOld.text = value.ToString() + " Grad";
        });

        picesSlider.onValueChanged.AddListener((value) =>
        {
            // Count 1 is the connector alone (0 pieces), from where pieces are added again.
            if (placedGameObjects != null && placedGameObjects.Count > 0)
            {
                // A slider may jump by more than one: pieces are added or removed until they match.
                for (; currentPieces > value; currentPieces--)
                {
                    // Pieces are removed from the end of the list. For example, with 3 pieces and
                    // a new value of 1, the last two objects are deleted.
                    positioningController.DeleteObject(placedGameObjects[placedGameObjects.Count - 1]);
                    placedGameObjects.RemoveAt(placedGameObjects.Count - 1);
                }
                for (; currentPieces < value; currentPieces++)
                {
                    placedGameObjects.Add(positioningController.PositioningNewObject(middlePiece));
                }
            }
            // The count and label are updated even when no connector is being edited.
            currentPieces = value;
            picesValue.text = currentPieces.ToString() + " Zwischenstück(e)";
        });

        finishButton.onClick.AddListener(() =>
        {
            FinishAction();
            // The UI returns to positioning at once, while the end connector's deform is still
            // running in its coroutine.
            uiController.SetUIState(UIController.UI_State.Positioning);
        });

        abortButton.onClick.AddListener(() =>
        {
            RemovePlacedObjects();
            uiController.SetUIState(UIController.UI_State.Positioning);
        });
    }

    void RemovePlacedObjects()
    {
        // Returns early when nothing has been placed.
        if (placedGameObjects.Count == 0)
        {
            return;
        }

        for(int i = placedGameObjects.Count - 1; i >= 0; i--)
        {
            positioningController.DeleteObject(placedGameObjects[i]);
        }
        // Clearing the list stops the slider listeners from acting on deleted objects.
        placedGameObjects = null;
    }

    void FinishAction()
    {
        // The end connector is placed by PositioningController after the last piece.
        GameObject endConnector = positioningController.PositioningNewObject(connector);
        ComponentScript connectorScript = endConnector.GetComponent<ComponentScript>();
        // The end connector takes the opposite angle and curvature sign to the start connector in
        // ChangeAngle, so it bends the other way.
        connectorScript.connectorAngle = -currentAngle;

        // deform connector
        Bend connectorBendScript = endConnector.GetComponentInChildren<Bend>();
        connectorBendScript.curvature = CalculateCurvature(currentAngle);
        connectorBendScript.moves[0] = endConnector;
        connectorBendScript.ProjectTargets();
        StartCoroutine(EndConnectorDeform(connectorBendScript, endConnector, connectorScript));
    }

    IEnumerator EndConnectorDeform(Bend bendScript, GameObject endConnector, ComponentScript connectorComponent)
    {
        // Waits until the mesh deform is done, because FindInterfaces reads the deformed shared
        // mesh.
        yield return bendScript.Deform();

        // Change Interfaces
        Mesh m = endConnector.GetComponent<MeshFilter>().sharedMesh;
        libraryController.FindInterfaces(m, endConnector);
        ReplaceChangedInterface(connectorComponent, endConnector);
        // The end connector is added last, after the start connector and the pieces.
        placedGameObjects.Add(endConnector);
        foreach(GameObject g in placedGameObjects)
        {
            // Every part gets the same array, which holds all parts including both connectors.
            g.GetComponent<ComponentScript>().allObjectsOfConnector = placedGameObjects.ToArray();
        }
        // Setting the list to null ends editing, so later slider events leave the finished parts
        // alone.
        placedGameObjects = null;
    }

    void ChangeAngle(GameObject c, float angle)
    {
        // This is stored for FinishAction, which bends the end connector to match.
        currentAngle = angle;
        if (placedGameObjects.Count > 1)
        {
            // Deletes every piece but keeps the connector at index 0. StartConnectorDeform places
            // the pieces again once the bend is done.
            for (int i = placedGameObjects.Count - 1; i > 0; i--)
            {
                positioningController.DeleteObject(placedGameObjects[i]);
                placedGameObjects.RemoveAt(i);
            }
        }

        ComponentScript connectorComponent = c.GetComponent<ComponentScript>(); 
        connectorComponent.connectorAngle = angle;
        Bend connectorBendScript = c.GetComponentInChildren<Bend>();

        // For example, 20 degrees gives a curvature of 4.935 / 90 * -20 ≈ -1.097.
        connectorBendScript.curvature = CalculateCurvature(-angle);

        StartCoroutine(StartConnectorDeform(connectorBendScript, c, connectorComponent));
    }

    IEnumerator StartConnectorDeform(Bend bendScript, GameObject c, ComponentScript connectorComponent)
    {
        yield return bendScript.Deform();

        // Change Interfaces
        Mesh m = c.GetComponent<MeshFilter>().sharedMesh;
        libraryController.FindInterfaces(m, c);
        ReplaceChangedInterface(connectorComponent, c);

        // Pieces are placed only after the deform, so they attach to the interface of the bent
        // connector; only missing ones, so a second deform begun in the same frame adds none.
        if (currentPieces != 0)
        {
            // After ChangeAngle the list holds only the connector (Count 1), so i runs from 0 to
            // currentPieces - 1. With currentPieces 3 this adds 3 pieces, making Count 4.
            for (int i = placedGameObjects.Count - 1; i < currentPieces; i++)
            {
                placedGameObjects.Add(positioningController.PositioningNewObject(middlePiece));
            }
        }
    }

    public void CreateAngleElement(GameObject go)
    {
        // Set first so the slider listeners see no change in piece count and do not act on the
        // previous list; the new connector starts unbent, whatever the last one's angle was.
        currentPieces = 1;
        currentAngle = 0;
        // The angle slider is set before the list is replaced, so its listener sees the previous
        // list, or null if none is being edited.
        angleSlider.value = 0;
        picesSlider.value = 1;

        // The new list starts with the connector at index 0, followed by one middle piece.
        placedGameObjects = new List<GameObject>();
        placedGameObjects.Add(positioningController.PositioningNewObject(connector));
        placedGameObjects.Add(positioningController.PositioningNewObject(middlePiece));
        uiController.SetUIState(UIController.UI_State.Connector);
    }

    public float CalculateCurvature(float degrees)
    {
        // The result is linear in degrees. For example, 45 gives 2.4675 and 90 gives 4.935.
        return curvature90Degrees / 90f * degrees;
    }

    public GameObject GetFirstConnector()
    {
        // Returns the connector only while at least one piece is also placed, and null otherwise.
        return placedGameObjects.Count >= 2 ? placedGameObjects[0] : null;
    }

    public void SetFinishingButtonActive(bool active)
    {
        finishButton.interactable = active;
    }

    private void ReplaceChangedInterface(ComponentScript connectorComponent, GameObject connector)
    {
        foreach(ComponentInterface i in connectorComponent.interfaces)
        {
            if(i != null && i.InterfaceVectors != null)
            {
                bool found = false;
                // Index 4 of the interface points is the center point, here converted to world
                // space.
                Vector3 interfaceCenterPoint = connector.transform.TransformPoint(i.InterfaceVectors[4]);
                foreach (var item in connectorComponent.neighbours)
                {
                    // Unity's Vector3 == compares approximately, so small float differences still
                    // count as a match.
                    if (item.Key[4] == interfaceCenterPoint)
                    {
                        found = true;
                        break;
                    }
                }

                // An interface whose center no neighbour shares has moved because of the bend. It
                // is passed to InterfaceController in world coordinates under the connector's
                // name.
                if(found == false)
                {
                    Vector3[] transformedVectors = new Vector3[i.InterfaceVectors.Length];
                    for (int j = 0; j < i.InterfaceVectors.Length; j++)
                    {
                        transformedVectors[j] = connector.transform.TransformPoint(i.InterfaceVectors[j]);
                    }
                    interfaceController.ReplaceInterface(connector.name, transformedVectors);
                }           
            }
        }
    }
}
