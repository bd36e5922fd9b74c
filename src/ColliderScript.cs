/*
 * Flags overlaps between placed components. Each counted trigger entry raises a local count and
 * the UIController's global count and paints the object red. Each matching exit lowers both
 * counts, and the colour captured in Start comes back when the local count reaches zero.
 * OnTriggerEnter skips expected contacts, such as balls, interfaces, listed neighbours and pieces
 * of a shared connector. ResetCollider zeroes the local state.
 */
using System.Collections.Generic;
using UnityEngine;

public class ColliderScript : MonoBehaviour
{
    private Color storedColor;
    /// <summary>
    /// Stays equal to counted.Count, because both rise in OnTriggerEnter and fall together in
    /// OnTriggerExit. A collider that enters twice is listed twice, so two exits bring the count
    /// from 2 back to 0.
    /// </summary>
    private int collisionCounter;
    // The colliders whose entry was counted; only their exits count down.
    private List<Collider> counted = new List<Collider>();
    private UIController uiController;
    private ConnectorController connectorController;

    //Find the UIController and ConnectorController
    private void Start()
    {
        uiController = GameObject.Find("GameObjectController").GetComponent<UIController>();
        connectorController = GameObject.Find("GameObjectController").GetComponent<ConnectorController>();
        storedColor = gameObject.GetComponent<Renderer>().material.color;
    }

    private void OnTriggerExit(Collider other)
    {
        Debug.Log("- " +gameObject.name + "->" + other.gameObject.name);
        if (other.gameObject.CompareTag("Ball")) return;

        // Only an exit of a counted entry counts down, not one of an ignored overlap, nor one
        // after ResetCollider.
        if(!counted.Remove(other))
        {
            return;
        }
        collisionCounter--;
        uiController.DecrementCollisonCounter();
        if(collisionCounter == 0)
        {
            gameObject.GetComponent<Renderer>().material.color = storedColor;
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.CompareTag("Ball")) return;
        if (other.gameObject.CompareTag("Interface")) return;
        ComponentScript script = gameObject.GetComponent<ComponentScript>();
        if (script != null)
        {
            // neighbours is searched by value, so an overlap with any object whose name is listed
            // as a neighbour is an intended contact and is not counted.
            if (script.neighbours.ContainsValue(other.gameObject.name)) return;
            if (script.neighbours.ContainsValue("Start"))
            {
                if (other.gameObject.CompareTag("Elevator")) return;
            }
            // When this object is one piece of a connector, the overlap is ignored if any of its
            // pieces lists the other object as a neighbour.
            GameObject[] connectorObjects = script.allObjectsOfConnector;
            if (connectorObjects.Length > 0)
            {
                bool exit = false;
                foreach (GameObject con in connectorObjects)
                {
                    if (con.GetComponent<ComponentScript>().neighbours.ContainsValue(other.gameObject.name))
                    {
                        exit = true;
                    }
                }
                if (exit)
                {
                    return;
                }
            } else
            {
                // Otherwise, if the other object belongs to a connector, the overlap is ignored
                // when this object neighbours any of its pieces. An empty piece list ignores
                // nothing.
                ComponentScript otherScript = other.gameObject.GetComponent<ComponentScript>();
                if (otherScript != null)
                {
                    connectorObjects = otherScript.allObjectsOfConnector;
                    bool exit = false;
                    foreach (GameObject con in connectorObjects)
                    {
                        if (script.neighbours.ContainsValue(con.name))
                        {
                            exit = true;
                        }
                    }
                    if (exit)
                    {
                        return;
                    }
                }
            }
            // While the UI is in the Connector state, two objects that are both neighbours of the
            // first connector may overlap without being counted.
            if (uiController.GetUIState() == UIController.UI_State.Connector)
            {
                GameObject firstCon = connectorController.GetFirstConnector();
                ComponentScript firstConScript = firstCon.GetComponent<ComponentScript>();
                if (firstConScript != null)
                {
                    if (firstConScript.neighbours.ContainsValue(gameObject.name) && firstConScript.neighbours.ContainsValue(other.gameObject.name))
                    {
                        return;
                    }
                }
            }
        }
        counted.Add(other);
        collisionCounter++;
        uiController.IncrementCollisonCounter();
        gameObject.GetComponent<Renderer>().material.color = Color.red;
        Debug.Log(gameObject.name + "->" + other.gameObject.name);
    }

    public void ResetCollider()
    {
        collisionCounter = 0;
        counted.Clear();
        gameObject.GetComponent<Renderer>().material.color = storedColor;
    }
}
