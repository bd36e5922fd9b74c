/*
 * Keeps a list of interface entries, each pairing a point array with the name of the object it
 * belongs to and the name of the scene object that shows it, and keeps one entry selected.
 * SetupStartingPoint clears the scene objects and the list, then places and selects the first
 * interface; the other methods read the list it creates, so it must run first. Other methods add,
 * replace or remove entries, destroying the matching scene objects found by name. They also move
 * the selection, which is shown through FreeInterfaceScript.ChangeSelected on each tagged
 * interface object.
 */
using Eppy;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
 
public class InterfaceController : MonoBehaviour {

    public GameObject freeInterfacePrefab;
    /// <summary>
    /// Item1 is the point array, Item2 the name of the owning object ("Start" for the initial
    /// entry) and Item3 the name of the interface GameObject, which methods here look up with
    /// GameObject.Find.
    /// </summary>
    public List<Tuple<Vector3[], string, string>> interfaces;
    public GameObject sphere;
    /// <summary>
    /// Filled by SetupStartingPoint as four corners, then their centre, then a point one unit along
    /// +x from the centre.
    /// </summary>
    public Vector3[] startingPoints;
    /// <summary>
    /// Holds the array reference of the selected entry, not a copy; selectedInterfaceName is what
    /// ChangeSelectedFreeInterface(bool) matches against.
    /// </summary>
    private Vector3[] selectedInterface;
    private string selectedInterfaceName;
    private Helper helper;

    private void Start()
    {
        // A small sphere primitive, 0.1 units across, created once per component and left inactive
        // here.
        sphere = GameObject.CreatePrimitive(PrimitiveType.Sphere);
        sphere.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
        sphere.SetActive(false);

        // Taken from the same GameObject; ReplaceInterface calls it, so a Helper component must
        // sit beside this one.
        helper = gameObject.GetComponent<Helper>();
    }

    public void SetupStartingPoint()
    {
        
        // A failure here, for instance no GameObjectController in the scene, is only logged; the
        // list is still rebuilt below.
        try
        {
            // destroy all current interface objects
            GameObject[] allInterfaces = GameObject.FindGameObjectsWithTag("Interface");
            foreach (GameObject go in allInterfaces)
                Destroy(go);

            // reset the interface id counter
            GameObject gameObjectController = GameObject.Find("GameObjectController");
            PositioningController positioningController = gameObjectController.GetComponent<PositioningController>();
            positioningController.ResetInterfaceCounter();

        }catch(System.Exception e)
        {
            Debug.LogError(e);
        }
        
        interfaces = new List<Tuple<Vector3[], string, string>>();

        // The corners span 1.2 units in y and 2 in z at x = 10.05, so middle is (10.05, 50.6, 5)
        // and referencePoint is (11.05, 50.6, 5), where the prefab is placed.
        Vector3 p0 = new Vector3(10.05f, 51.2f, 4);
        Vector3 p1 = new Vector3(10.05f, 51.2f, 6);
        Vector3 p2 = new Vector3(10.05f, 50, 4);
        Vector3 p3 = new Vector3(10.05f, 50, 6);
        Vector3 middle = (p0 + p1 + p2 + p3) / 4;
        Vector3 referencePoint = new Vector3(middle.x+1, middle.y, middle.z);
        startingPoints = new Vector3[] { p0, p1, p2, p3, middle, referencePoint };
        GameObject freeInterface = GameObject.Instantiate(freeInterfacePrefab, referencePoint, Quaternion.identity) as GameObject;
        Vector3 face2 = new Vector3(0,0,0);
        // face1 is referencePoint minus middle, which is (1, 0, 0).
        Vector3 face1 = new Vector3(referencePoint.x-middle.x, referencePoint.y-middle.y, referencePoint.z-middle.z);
        float angle = Vector3.Angle(face2, face1);
        // When the measured angle is not about 90, the prefab turns about y by 90 minus it; a
        // measured 0, for example, gives a 90-degree turn.
        if (!Mathf.Approximately(angle, 90)){
            angle = 90 - angle;
            freeInterface.transform.Rotate(new Vector3(0,angle,0));
        }

        freeInterface.name = "Interface_0";
        // The entry's owner is "Start" and its array is startingPoints itself, so the entry and
        // selectedInterface share one array.
        Tuple<Vector3[], string, string> tmpTuple = Tuple.Create(startingPoints, "Start", freeInterface.name);
        interfaces.Add(tmpTuple );
        selectedInterface = startingPoints;
        selectedInterfaceName = freeInterface.name;

        // The instantiated object itself: a search by name could find an old "Interface_0" that
        // is destroyed only at the end of the frame.
        FreeInterfaceScript fis = freeInterface.GetComponent<FreeInterfaceScript>();
        fis.ChangeSelected(true);
        fis.SetInterfaceSettings(startingPoints, selectedInterfaceName);
    }

    internal void ReplaceInterface(string name, Vector3[] interfaceVectors)
    {
        // interfaceVectors needs at least four elements, or building this message throws before
        // anything changes.
        Debug.Log(string.Format("ReplaceInterface: Changing Interface of Object: {0}, new Interface: {1}; {2}; {3}; {4}",name, interfaceVectors[0].ToString(), interfaceVectors[1].ToString(), interfaceVectors[2].ToString(), interfaceVectors[3].ToString()));

        GameObject gameObjectController = GameObject.Find("GameObjectController");
        PositioningController positioningController = gameObjectController.GetComponent<PositioningController>();
        //replacing on interface list
        List<Tuple<Vector3[], string, string>> newInterfaceList = new List<Tuple<Vector3[], string, string>>();
        Vector3[] tmpInterface;
        string tmpName, tmpInterfaceName;
        // A new list is built instead of editing interfaces while it is being enumerated.
        foreach (Tuple<Vector3[], string, string> item in interfaces)
        {
            Tuple.Unpack(item, out tmpInterface, out tmpName, out tmpInterfaceName);

            // if object name equals the object name we want to change the interface add new interface to the list
            if (tmpName.Equals(name))
            {
                if (helper.CompareInterfaces(interfaceVectors, tmpInterface))
                {
                    //new interface equals the old one
                }


                // Every entry owned by name is replaced: its scene object is destroyed by name and
                // PositioningController builds the new entry, so two matching entries yield two
                // new ones from the same vectors.
                Destroy(GameObject.Find(tmpInterfaceName));
                Tuple<Vector3[], string, string>  newInterface = positioningController.AddInterfaceObject(interfaceVectors, name, string.Empty);
                newInterfaceList.Add(newInterface);
            }
            else // else add interface to the new list
            {
                newInterfaceList.Add(item);
            }
        }
        // add changed list
        interfaces = newInterfaceList;
    }

    /// <summary>
    /// return all the interfaces for the given object
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    internal List<string> GetNameOfComponentInterfaces(string name)
    {
        // Order follows the interfaces list; entries with a null or empty interface name are left
        // out, and an unknown name gives an empty list.
        List<string> newInterfaceList = new List<string>();
        Vector3[] tmpInterface;
        string tmpName, tmpInterfaceName;
        foreach (Tuple<Vector3[], string, string> item in interfaces)
        {
            Tuple.Unpack(item, out tmpInterface, out tmpName, out tmpInterfaceName);

            // if object name equals the object name return the interface name
            if (tmpName.Equals(name) && tmpInterfaceName!=null && tmpInterfaceName.Length>0)
            {
                newInterfaceList.Add(tmpInterfaceName);
            }
        }
        return newInterfaceList;
    }

    public void ChangeSelectedFreeInterface(Vector3[] newSelectedInterface, string newSelectedName)
    {
        // Every tagged object is deselected first, so each must carry a FreeInterfaceScript, and
        // only the named one ends up selected.
        GameObject[] allInterfaces = GameObject.FindGameObjectsWithTag("Interface");
        foreach (GameObject go in allInterfaces)
        {
            FreeInterfaceScript fis = go.GetComponent<FreeInterfaceScript>();
            fis.ChangeSelected(false);
        }

        selectedInterface = newSelectedInterface;
        selectedInterfaceName = newSelectedName;

        // The name must resolve to an active GameObject, since its component is used without a
        // check.
        GameObject newInterface = GameObject.Find(newSelectedName);
        FreeInterfaceScript fis2 = newInterface.GetComponent<FreeInterfaceScript>();
        fis2.ChangeSelected(true);
    }

    /// <summary>
    /// select next or last interface... call with next = false to select the last interface
    /// </summary>
    /// <param name="next"></param>
    public void ChangeSelectedFreeInterface(bool next)
    {
        Vector3[] tmpInterface;
        string tmpName, tmpInterfaceName;
        // If several entries carry the selected name, the last one wins; if none does, the search
        // starts from index 0.
        int pos = 0;
        int selectedInts = 0;
        // find selected buildingCompontent
        foreach (Tuple<Vector3[], string, string> item in interfaces)
        {
            Tuple.Unpack(item, out tmpInterface, out tmpName, out tmpInterfaceName);

            if (tmpInterfaceName.Equals(selectedInterfaceName))
                selectedInts = pos;
            pos++;
        }

        if (next)
            selectedInts++;
        else
            selectedInts--;

        // Wraps around: with three entries, next from index 2 gives 3 and goes to 0, and previous
        // from 0 gives -1 and goes to 2. The list must not be empty, since index 1 or -1 would
        // then be read.
        if (selectedInts < 0) { selectedInts = interfaces.Count - 1; }
        else if (selectedInts == interfaces.Count) { selectedInts = 0; }

        Tuple<Vector3[], string, string> newInterface = interfaces[selectedInts];
        Tuple.Unpack(newInterface, out tmpInterface, out tmpName, out tmpInterfaceName);
        ChangeSelectedFreeInterface(tmpInterface, tmpInterfaceName);
    }

    public void RemoveInterfaces(Vector3[] playGroundInterface)
    {
        Vector3[] tmpInterface;
        string tmpGameObject, tmpInterfaceName;
        foreach (Tuple<Vector3[], string, string> item in interfaces)
        {
            Tuple.Unpack(item, out tmpInterface, out tmpGameObject, out tmpInterfaceName);
            // Compares array references, not contents, so only the very array stored in an entry
            // matches; the scene object is not destroyed here.
            if (playGroundInterface == tmpInterface)
            {
                
                // Returning right after Remove ends the foreach before it steps on the changed
                // list, and limits removal to the first match.
                interfaces.Remove(item);
                return;
            }
        }
    }

    public void RemoveInterfaces(GameObject go)
    {
        // Matches on the GameObject's name, the same key as Item2.
        RemoveInterfaces(go.name);
    }

    public void RemoveInterfaces(string go)
    {
        Vector3[] tmpInterface;
        string tmpGameObject, tmpInterfaceName;
        // Walking backwards keeps RemoveAt from shifting entries not yet visited, so every entry
        // owned by go is removed and its interface object destroyed.
        for (int i = interfaces.Count - 1; i >= 0; i--)
        {
            Tuple.Unpack(interfaces[i], out tmpInterface, out tmpGameObject, out tmpInterfaceName);
            if (tmpGameObject.Equals(go))
            {
                interfaces.RemoveAt(i);
                GameObject whichInterface = GameObject.Find(tmpInterfaceName);
                Destroy(whichInterface);
            }
        }
    }

    /// <summary>
    /// getter for the selected interface
    /// </summary>
    /// <returns></returns>
    public Vector3[] GetSelectedInterface()
    {
        // Returns the stored array reference, so changes to it also reach the selected entry.
        return this.selectedInterface;
    }

    public void setInterfaceCoordinates(Vector3[] coordinates, string gameObject, string interfaceName)
    {
        var newTuple = Tuple.Create(coordinates, gameObject, interfaceName);
        // Appends without checking for an existing entry with the same names.
        interfaces.Add(newTuple);
    }

    public List<Tuple<Vector3[], string, string>> GetInterfaces()
    {
        // Returns the live list, so callers that change it change this controller's state;
        // ReplaceInterface swaps in a new list, which leaves an earlier reference out of date.
        return this.interfaces;
    }
}
