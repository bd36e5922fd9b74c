/*
 * Keeps the state of one placed track component: its name, the library entry it came from, up to
 * three connection interfaces, its neighbours, and its speed, angle and mesh settings. A library
 * instance is cloned, then CopyFromLibraryComponent takes over that instance's interfaces and
 * flags, and InstantiateObject gives the clone its name and places it under the playground.
 * Neighbours are stored by the neighbour's interface vectors. GetSaveObject packs them into one
 * string, and InstantiateObject(SaveObjectClass) unpacks that string again. Lookups in the
 * GameObjectController supply the Helper for vector strings and the ColliderController after a
 * mesh change.
 */
using System.Collections.Generic;
using UnityEngine;

public class ComponentScript : MonoBehaviour {

    public int objectNumber;

    private string objectName = string.Empty;
    private string libraryName = string.Empty;
    private string fileName = string.Empty;

    /// <summary>
    /// Three interface slots; any slot may stay null. RemoveNeighbour and SetInterfaceUsed read
    /// these slots.
    /// </summary>
    public ComponentInterface[] interfaces = new ComponentInterface[3];
    /// <summary>
    /// Arrays compare by reference, so a key only matches the same array instance that was added,
    /// not an equal copy.
    /// </summary>
    public Dictionary<Vector3[], string> neighbours = new Dictionary<Vector3[], string>();
    private string neighbourSaveString = string.Empty;

    public GameObject[] allObjectsOfConnector = new GameObject[0];

    private bool isStandard;
    private GameObject libraryButtonObject;
    private bool isSpeedChanger;
    public float speedStrength;
    private bool isSpecial;

    private Mesh[] switchMeshes;
    private int switchCounter = 0;

    public float connectorAngle;

    public void InstantiateObject(string name, int counter) {
        GameObject pg = GameObject.Find("Playground_Objects");

        GameObject tmpParentObject = new GameObject(this.gameObject.name);
        tmpParentObject.transform.position = new Vector3(0.0f, 0.0f, 0.0f);


        // The position is set while the object has no parent, and SetParent keeps world positions,
        // so it stays at (150, 0, 30) in world space.
        this.gameObject.transform.position = new Vector3(150.0f, 0.0f, 30.0f);
        this.gameObject.AddComponent<ColliderScript>();

        // The flags used below must already be set by CopyFromLibraryComponent before this call.
        libraryName = name;


        if (isSpeedChanger) {
            speedStrength = Config.GetConfig().standardBoost;
        }

        // For example, name "Curve" and counter 3 give "Curve_3". The wrapper parent keeps the
        // name the object had before this rename.
        objectName = name + "_" + counter;
        this.gameObject.name = objectName;
        this.gameObject.transform.SetParent(tmpParentObject.transform);
        tmpParentObject.transform.SetParent(pg.transform);

        this.gameObject.SetActive(true);
    }

    public void CopyFromLibraryComponent(ComponentScript comp) {

        // Fresh arrays are built so the clone never shares interface objects with the library
        // component. Each non-null source interface must hold at least six vectors, and only the
        // first six are copied.
        interfaces = new ComponentInterface[3];

        for (int i = 0; i < comp.interfaces.Length; i++) {
            if (comp.interfaces[i] != null) {
                Vector3 v0 = comp.interfaces[i].InterfaceVectors[0];
                Vector3 v1 = comp.interfaces[i].InterfaceVectors[1];
                Vector3 v2 = comp.interfaces[i].InterfaceVectors[2];
                Vector3 v3 = comp.interfaces[i].InterfaceVectors[3];
                Vector3 v4 = comp.interfaces[i].InterfaceVectors[4];
                Vector3 v5 = comp.interfaces[i].InterfaceVectors[5];

                Vector3[] allVectors = new Vector3[] { v0, v1, v2, v3, v4, v5 };

                interfaces[i] = new ComponentInterface(allVectors);
            }
        }

        isSpeedChanger = comp.IsSpeedChanger();
        isSpecial = comp.IsSpecial();
        isStandard = comp.IsStandard();

        // Only the array reference is assigned, so the clone and the library component share the
        // same mesh array.
        this.switchMeshes = comp.GetSwitchMeshes();
        this.objectNumber = comp.objectNumber;
    }

    public void InstantiateObject(SaveObjectClass soc) {
        // Counter 0 only creates a temporary name. The saved name, transform and neighbours then
        // overwrite the defaults.
        this.InstantiateObject(soc.libraryObjectName, 0);

        objectName = soc.objectName;
        this.gameObject.name = objectName;
        this.gameObject.transform.position = soc.position;
        this.gameObject.transform.rotation = soc.rotation;
        this.neighbourSaveString = soc.neighboursString;

        this.speedStrength = soc.boostStrength;
        this.connectorAngle = soc.connectorAngle;

        this.UpdateNeighboursFromSaveString();
    }

    /**
     * @neighborInterface connector from neighbor used for connection
     **/
    public void AddNeighbour(Vector3[] neighborInterface, string neighbour) {
        // Dictionary.Add throws if this exact array instance is already a key.
        neighbours.Add(neighborInterface, neighbour);
    }

    public void RemoveNeighbour(string neighbour) {
        if (neighbours.ContainsValue(neighbour)) {

            // Every entry for this neighbour is removed. Each of this component's interfaces whose
            // midpoint matches a removed key is then marked free again.
            List<Vector3[]> resNeighbors = RemoveByValue(neighbours, neighbour);

            foreach (ComponentInterface ci in interfaces) {
                foreach (Vector3[] vec in resNeighbors) {
                    if (ci != null && vec != null) {
                        if (CompareInterfaces(ci.InterfaceVectors, vec)) {
                            ci.Used = false;
                        }
                    }
                }
            }
        }
    }

    public string GetFirstNeighbour() {
        if(neighbours.Count == 0) {
            return string.Empty;
        }
        // Returns whichever entry the dictionary enumerates first. Dictionary does not define that
        // order, so with several neighbours this is not a chosen one.
        var enumerator = neighbours.GetEnumerator();
        enumerator.MoveNext();
        return enumerator.Current.Value;
    }

    public bool CompareInterfaces(Vector3[] interfacelhs, Vector3[] interfacerhs) {
        // Each axis of the midpoint (index 4) must differ by less than 0.00001. For example, z
        // values of 3 and 3.000005 still match.
        float prec = 0.00001f;
        // Take the Mid of an Component as unique identifier
        if (Mathf.Abs(interfacelhs[4].x - interfacerhs[4].x) < prec
            && Mathf.Abs(interfacelhs[4].y - interfacerhs[4].y) < prec
            && Mathf.Abs(interfacelhs[4].z - interfacerhs[4].z) < prec) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Matches by array reference only, as described for the neighbours field.
    /// </summary>
    public void RemoveNeighbour(Vector3[] neighbourInterface) {
        if (neighbours.ContainsKey(neighbourInterface)) {
            neighbours.Remove(neighbourInterface);
        }
    }

    private static List<TKey> RemoveByValue<TKey, TValue>(Dictionary<TKey, TValue> dictionary, TValue someValue) {
        // The matching keys are collected first because removing from a Dictionary while
        // enumerating it throws.
        var list = new List<TKey>();
        foreach(KeyValuePair<TKey,TValue> kvp in dictionary) {
            if(kvp.Value.Equals(someValue)) {
                list.Add(kvp.Key);
            }
        }
        
        foreach(TKey key in list) {
            dictionary.Remove(key);
        }
        return list;
    }

    public bool IsSpeedChanger() {
        return isSpeedChanger;
    }

    public void SetSpeedChanger(bool speedChanger) {
        this.isSpeedChanger = speedChanger;
    }

    public void SetSpecial(bool spec) {
        isSpecial = spec;
    }

    public bool IsSpecial() {
        return isSpecial;
    }

    public void SetStandard(bool standard) {
        this.isStandard = standard;
    }

    public bool IsStandard() {
        return isStandard;
    }

    public void SetInterfaceUsed(int index, bool used) {
        // Throws if the index is outside 0–2 or if that slot is null.
        interfaces[index].Used = used;
    }

    public void SetFileName(string name) {
        this.fileName = name;
    }

    public string GetFileName() {
        return fileName;
    }

    public void SetLibraryButtonObject(GameObject btn) {
        libraryButtonObject = btn;
    }

    public GameObject GetLibraryButtonObject() {
        return libraryButtonObject;
    }

    public void SetSwitchMeshes(Mesh[] m) {
        this.switchMeshes = m;
    }

    public string GetLibraryName() {
        return libraryName;
    }

    public Mesh[] GetSwitchMeshes() {
        return switchMeshes;
    }

    public void SwitchMesh() {
        // With no meshes or only one mesh there is nothing to cycle through.
        if(switchMeshes == null || switchMeshes.Length <= 1) {
            return;
        }
        // The counter wraps around. With three meshes it goes 0→1→2→0.
        switchCounter++;
        if(switchCounter >= switchMeshes.Length) {
            switchCounter = 0;
        }

        this.gameObject.GetComponent<MeshFilter>().sharedMesh = switchMeshes[switchCounter];
        // The collider is rebuilt because its shape came from the old mesh.
        GameObject.Find("GameObjectController").GetComponent<ColliderController>().ResetColliderAfterChangingMesh(this.gameObject, this);
    }

    private void UpdateNeighboursFromSaveString() {
        if (neighbourSaveString == string.Empty) {
            return;
        }
        // A new dictionary replaces the current one, so loaded neighbours are not merged with
        // existing ones.
        this.neighbours = new Dictionary<Vector3[], string>();
        var helper = GameObject.Find("GameObjectController").GetComponent<Helper>();
        // Reads the format GetSaveObject writes: "name#vectors" pairs joined by ';'.
        string[] sneighbours = neighbourSaveString.Split(';');
        foreach (string neighbourAndVector in sneighbours) {
            string[] infos = neighbourAndVector.Split('#');
            string neighbour = infos[0];
            Vector3[] neighbourinterface = helper.StringToVectorArray(infos[1]);
            this.AddNeighbour(neighbourinterface, neighbour);
        }
    }

    public SaveObjectClass GetSaveObject() {
        SaveObjectClass sos = new SaveObjectClass();
        sos.objectName = this.objectName;
        sos.libraryObjectName = this.libraryName;
        sos.position = this.gameObject.transform.position;
        sos.rotation = this.gameObject.transform.rotation;
        sos.boostStrength = this.speedStrength;
        sos.connectorAngle = this.connectorAngle;

        Helper helper = GameObject.Find("GameObjectController").GetComponent<Helper>();
        // Builds "nameA#vecsA;nameB#vecsB;".
        foreach(Vector3[] neighbouringInterfaces in neighbours.Keys) {
            sos.neighboursString += this.neighbours[neighbouringInterfaces];
            sos.neighboursString += "#";
            sos.neighboursString += helper.VectorArrayToString(neighbouringInterfaces);
            sos.neighboursString += ";";
        }
        if (neighbours.Count > 0) {
            // Removes the trailing ';' after the last pair. With no neighbours nothing was
            // appended, so nothing is removed.
            sos.neighboursString = sos.neighboursString.Remove(sos.neighboursString.Length - 1);
        }
        return sos;
    }
}
