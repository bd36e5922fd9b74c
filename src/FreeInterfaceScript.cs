/*
 * A clickable marker for a free interface. SetInterfaceSettings stores a copy of the interface
 * points and the name of the neighbouring object. A click passes both to InterfaceController,
 * except while a connector is being edited. ChangeSelected colours the marker as selected or not.
 */
using UnityEngine;

public class FreeInterfaceScript : MonoBehaviour
{
    public Color selectedInterfaceColor;
    public Color unselectedInterfaceColor;

    private Vector3[] interfacePoints;
    private string interfaceNeighbourName;
    private InterfaceController interfaceController;
    private UIController uiController;

    // Use this for initialization
    void Start ()
    {
        // Both controllers are found through an object with a fixed name.
        interfaceController = GameObject.Find("GameObjectController").GetComponent<InterfaceController>();
        uiController = GameObject.Find("GameObjectController").GetComponent<UIController>();
	}

    public void SetInterfaceSettings(Vector3[] interfaceVectors, string name)
    {
        this.interfaceNeighbourName = name;

        // The points go into a new array, so later changes to the caller's array do not reach this
        // marker.
        this.interfacePoints = new Vector3[interfaceVectors.Length];
        for (int i = 0; i < interfaceVectors.Length; i++)
        {
            interfacePoints[i] = new Vector3(interfaceVectors[i].x, interfaceVectors[i].y, interfaceVectors[i].z);
        }
    }

    // Update is called once per frame
    void Update ()
    {
    }

    void OnMouseDown()
    {
        // Clicks are ignored while in Connector mode, so the selected interface cannot change
        // during connector editing.
        if(uiController.GetUIState() == UIController.UI_State.Connector)
        {
            return;
        }

        this.interfaceController.ChangeSelectedFreeInterface(this.interfacePoints, this.interfaceNeighbourName);
    }

    public void ChangeSelected(bool selected)
    {
        // Renderer.material gives this renderer its own material instance, so only this marker
        // changes colour.
        this.gameObject.GetComponent<Renderer>().material.color = selected ? selectedInterfaceColor : unselectedInterfaceColor;
    }
}
