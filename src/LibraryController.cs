/*
 * Builds a parts library at startup from a JSON file and the OBJ meshes it names. Each part
 * becomes an inactive template GameObject with a mesh, a kinematic rigidbody, a collider and a
 * ComponentScript, placed under the Normal or Archiv container. Active templates get a button that
 * hands the template to ConnectorController or PositioningController. Interface faces are found
 * from vertex distances in FindInterfaces and cached as strings in the JSON. AddToLibrary,
 * SwitchToArchive, SwitchToActive and DeleteFromArchiv change the records and templates and then
 * rewrite the file; Start must run first, since it wires the controllers, containers, filters and
 * the static error dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using SFB;
using UnityExtension;

public class LibraryController : MonoBehaviour
{
    /// <summary>
    /// Shape of the library file as read and written by JsonUtility, which needs the Serializable
    /// attribute and public fields: five single records for fixed special parts, plus lists of
    /// active and archived imported parts.
    /// </summary>
    [Serializable]
    private class LibraryFileClass
    {
        /// <summary>
        /// Record for the speed-changer part, built by CreateSpeedChanger with its own color and
        /// the speed-changer flag.
        /// </summary>
        public LibraryObjectClass speedChanger;
        /// <summary>
        /// Record for the connector, built by CreateAngleElement and handed to ConnectorController
        /// in LoadLibrary.
        /// </summary>
        public LibraryObjectClass connector;
        public LibraryObjectClass connectorMiddlePiece;
        /// <summary>
        /// Both switch records feed CreateSwitch: the left one supplies the number, the interface
        /// string and the mesh shown first, while the right one only supplies its file name.
        /// </summary>
        public LibraryObjectClass switchLeft;
        public LibraryObjectClass switchRight;
        /// <summary>
        /// Active parts get templates under Normal and a library button; archived parts get
        /// templates under Archiv and no button.
        /// </summary>
        public List<LibraryObjectClass> activeObjects = new List<LibraryObjectClass>();
        public List<LibraryObjectClass> archivedObjects = new List<LibraryObjectClass>();
    }

    /// <summary>
    /// One part record. objectNumber is the three-digit prefix of fileName and must be unique
    /// across both lists. interfaceString caches the interfaces found on the mesh in the form
    /// produced by helper.ConvertToInterfaceString, and stays empty until a search has run.
    /// </summary>
    [Serializable]
    internal class LibraryObjectClass
    {
        public int objectNumber;
        public string objectName;
        public string fileName;
        public string interfaceString;
    }

    /// <summary>
    /// Degrees about the z axis by which the imported parts, the speed changer and the switch are
    /// turned after scaling; the connector uses its own rotations.
    /// </summary>
    private static int componentRotation = 90;
    /// <summary>
    /// After a uniform 0.1 scale, the z scale is set to this value, so the part is mirrored along
    /// its local z axis.
    /// </summary>
    private static float componentFlipScale = -0.1f;
    /// <summary>
    /// Length given to the Bend component on the connector's child object.
    /// </summary>
    private static float bendLength = 10f;
    /// <summary>
    /// Smallest number of interfaces a part may have. FindInterfaces builds none below it, and
    /// AddToLibrary refuses the file. The maximum is only quoted in FindInterfaces' log message.
    /// </summary>
    private static int minNumberOfInterfaces = 2;
    private static int maxNumberOfInterfaces = 4;

    // comparing interface length and heigth
    private static float lengthOfInterface1 = 20.00005f;
    /// <summary>
    /// An edge counts as interface length when strictly between 19.99995 and 20.00005, that is 20
    /// within 0.00005 in mesh units. A distance across the face counts as its height when strictly
    /// between 11.99995 and 12.00005.
    /// </summary>
    private static float lengthOfInterface2 = 19.99995f;
    private static float heightOfInterfaces1 = 11.99995f;
    private static float heightOfInterfaces2 = 12.00005f;

    /// <summary>
    /// Maps each template to its library button. Filtering, layout switching and archiving all go
    /// through this map, so a template without an entry is never shown, hidden or moved by them.
    /// </summary>
    private Dictionary<GameObject, Button> allLibraryButtons = new Dictionary<GameObject, Button>();

    /// <summary>
    /// Content panels that hold the buttons in the horizontal and in the vertical layout.
    /// </summary>
    public GameObject libraryHorizontalContentPanel;
    public GameObject libraryVerticalContentPanel;

    public GameObject libraryButtonPrefab;
    public GameObject horizontalLibraryPanel;
    public GameObject verticalLiabraryPanel;

    public Dropdown verticalDropdown;
    public Button standardButton;
    public Button specialButton;
    public Button changeHorizontalButton;
    public Button changeVerticalButton;
    public Sprite selectedSprite;
    public Sprite nonSelectedSprite;
    /// <summary>
    /// Highlighted filter button. ChangeButton resets its sprite before highlighting the new one,
    /// so it must be set before the first filter click.
    /// </summary>
    private Button selectedButton;

    /// <summary>
    /// True while the horizontal panel is in use; HidePanel and ChangeVerticalHorizontal decide by
    /// it.
    /// </summary>
    private bool isHorizontal = true;

    /// <summary>
    /// Static container references found by name in Start; templates are reparented among them when
    /// parts are archived or restored.
    /// </summary>
    private static GameObject mainComponentsContainer;
    private static GameObject normalComponentsContainer;
    private static GameObject archivComponentsContainer;

    /// <summary>
    /// In-memory copy of the library file. Each change to it in this class is followed by
    /// WriteLibraryJson, so the file keeps up.
    /// </summary>
    private LibraryFileClass library;

    /// <summary>
    /// Messages from the latest AddToLibrary call, replaced by an empty list at its start.
    /// </summary>
    internal List<string> errorString;

    /// <summary>
    /// Set by the Create methods when they had to search a mesh for interfaces. LoadLibrary
    /// rewrites the file only then, so the found strings are reused on the next start.
    /// </summary>
    bool hasSearchedNewInterfaces = false;
    /// <summary>
    /// When true, the Create methods search every mesh again even if a string is stored.
    /// </summary>
    private bool forceSearchInterfaces = false;

    /// <summary>
    /// Static so that the static OpenDialog can reach them; they are filled at the end of Start.
    /// </summary>
    private static GameObject ErrorPanel;
    private static Text ErrorText;
    private static Button buttonOk;

    private SaveLoadController saveLoadController;
    private MenuController menuController;
    private ColliderController colliderController;
    private Helper helper;

    private void Start()
    {
        Debug.Log("Libraryimport gestartet");

        // The sibling controllers are taken from this same GameObject; LoadLibrary and the button
        // actions call them.
        saveLoadController = gameObject.GetComponent<SaveLoadController>();
        menuController = gameObject.GetComponent<MenuController>();
        colliderController = gameObject.GetComponent<ColliderController>();
        helper = gameObject.GetComponent<Helper>();
        
        // find components
        normalComponentsContainer = GameObject.Find("Normal");
        mainComponentsContainer = GameObject.Find("Library");
        archivComponentsContainer = GameObject.Find("Archiv");

        // Templates must exist before AddLibraryButtons walks the Normal container's children.
        // Buttons must exist before InstantiateFilterActions fires the default standard filter
        // over them.
        LoadLibrary();
        AddLibraryButtons();

        InstantiateFilterActions();

        // Loads a layout through SaveLoadController and then marks the state as saved, so the menu
        // starts without pending changes.
        saveLoadController.Load(string.Empty, Config.EXAMPLE_RUN);
        menuController.SetSaved(true);
        menuController.SetButtonsResumeAndSave(false);

        // get Error panel references
        var PlaygroundUIObj = GameObject.Find("Playground_UI");
        // Transform.Find is used below the UI root because it also finds inactive children,
        // whereas GameObject.Find only returns active objects and the error panel may be hidden.
        ErrorPanel = PlaygroundUIObj.transform.Find("ErrorPanel").gameObject;
        ErrorText = ErrorPanel.transform.Find("ErrorText").GetComponent<Text>();
        GameObject buttonPanel = ErrorPanel.transform.Find("ButtonPanel").gameObject;
        buttonOk = buttonPanel.transform.Find("ErrorOkButton").GetComponent<Button>();
    }

    private void LoadLibrary()
    {
        // Move textFile data to class
        string json = File.ReadAllText(Config.LIBRARY_FILE);
        library = JsonUtility.FromJson<LibraryFileClass>(json);
        
        // Reset before building, so only searches made during this load trigger the rewrite at the
        // end.
        hasSearchedNewInterfaces = false;

        // load all objects and add them to library panel
        foreach (LibraryObjectClass loc in library.activeObjects)
        {
            CreateGameObject(loc, false);
        }

        foreach (LibraryObjectClass loc in library.archivedObjects)
        {
            CreateGameObject(loc, true);
        }

        // add speedChanger and switch
        CreateSpeedChanger();
        // The speed changer and switch are parented after the imported parts. This puts them later
        // among Normal's children, so their buttons come after the imported ones.
        CreateSwitch();

        // add angle and middle element of bend
        GameObject connector = CreateAngleElement();
        // ConnectorController receives the connector template and a middle piece. The middle piece
        // is looked up among all ComponentScripts under the Library object, inactive ones included
        // because templates are hidden. The library must hold a part with file name
        // 001_normal_Strecke.obj, otherwise First throws.
        ConnectorController connectorController = gameObject.GetComponent<ConnectorController>();
        connectorController.connector = connector;
        connectorController.middlePiece = mainComponentsContainer.GetComponentsInChildren<ComponentScript>(true).Where(c => c.GetFileName().Equals("001_normal_Strecke.obj")).First().gameObject;

        if (hasSearchedNewInterfaces){
            WriteLibraryJson();
        }
    }

    /// <summary>
    /// Imports an OBJ file as a new active part and returns true when it was refused. Each check
    /// adds a message instead of stopping. For example, "1a_Teil.obj" fails both the three-digit
    /// check and the parse check, so the dialog lists at least both.
    /// </summary>
    internal bool AddToLibrary(FileInfo file)
    {
        bool error = false;
        errorString = new List<string>(); 

        LibraryObjectClass loc = new LibraryObjectClass();

        // The number is everything before the first underscore: "012_Kurve.obj" gives "012" and,
        // after parsing, objectNumber 12.
        String[] filenameParts = file.Name.Split('_');

        // check whether objectnumber is three digit number
        if (!filenameParts[0].All(char.IsDigit) || !(filenameParts[0].Length == 3))
        {
            error = true;
            errorString.Add("- Ungültige Objektnummer. Muss dreistellig und aus Nummern bestehen.");
        }

        // check whether Object number is digit
        if (!int.TryParse(filenameParts[0], out loc.objectNumber))
        {
            // char.IsDigit also accepts non-Latin decimal digits that int.TryParse rejects, so
            // this check can fail on its own. On failure objectNumber is 0, and the duplicate
            // check below uses that value.
            error = true;
            errorString.Add("- Ungültige Objektnummer");
        }

        // check whether objectnumber already exists
        if (library.activeObjects.Find(l => l.objectNumber == loc.objectNumber) != null
             || library.archivedObjects.Find(l => l.objectNumber == loc.objectNumber) != null)
        {
            // A number already used by an active or archived record is refused, so numbers stay
            // unique across both lists.
            error = true;
            errorString.Add("- Objektnummer schon vorhanden");
        }

        loc.fileName = file.Name;
        loc.objectName = GetObjectNameFromFilename(file.Name);

        // The template is built even when checks have failed, because interface detection needs
        // its mesh. CreateGameObject already runs one search here, since the new record has no
        // interface string yet.
        GameObject go = CreateGameObject(loc, false, file);

        // FindInterfaces fills the template's ComponentScript array and returns it. Slots it did
        // not fill are null, so only non-null entries are counted.
        ComponentInterface[] interfaces = FindInterfaces(go.GetComponent<MeshFilter>().mesh, go);
        int interfaceCounter = 0;
        foreach (ComponentInterface interfaceItem in interfaces)
        {
            if (!ReferenceEquals(interfaceItem, null))
            {
                interfaceCounter++;
            }
        }
        if (interfaceCounter < minNumberOfInterfaces)
        {
            error = true;
            errorString.Add("- Objekt hat weniger als 2 Schnittstellen");
        }
        else
        {
            // The string is kept only when enough interfaces were found; a refused record is never
            // stored anyway.
            loc.interfaceString = helper.ConvertToInterfaceString(interfaces);
        }

        if (!error)
        {
            // On success the record joins the active list, the file is rewritten, and a button is
            // made from the template, which CreateGameObject already put under Normal.
            library.activeObjects.Add(loc);
            WriteLibraryJson();
            CreateLibraryButton(go.transform);
        }
        else
        {
            // The refused part's hidden template must not stay behind under its number.
            DestroyImmediate(go);
        }

        if (errorString.Count() > 0)
        {
            OpenDialog(errorString);
        }

        // True means refused, matching the error flag, not success.
        return error;
    }


    internal List<LibraryObjectClass> GetActiveObjects()
    {
        // Returns the list the class itself holds, so changes made by a caller end up in the next
        // WriteLibraryJson.
        return library.activeObjects;
    }

    internal List<LibraryObjectClass> GetArchivedObjects()
    {
        return library.archivedObjects;
    }

    /// <summary>
    /// Moves an active part to the archive: the record moves between the lists and the template
    /// moves under Archiv. Its button is destroyed and removed from allLibraryButtons, so filters
    /// and layout switching skip it. Then the file is saved. An unknown number is logged and
    /// nothing changes.
    /// </summary>
    internal void SwitchToArchive(int objectNumber)
    {
        LibraryObjectClass objectToSwitch = library.activeObjects.Find(loc => loc.objectNumber == objectNumber);
        if(objectToSwitch == null)
        {
            Debug.LogError("Objektnummer nicht gefunden");
            return;
        }

        //Move to Lists
        library.activeObjects.Remove(objectToSwitch);
        library.archivedObjects.Add(objectToSwitch);
    
        //move component
        ComponentScript componentToSwitch = mainComponentsContainer.GetComponentsInChildren<ComponentScript>(true).Where(c => c.objectNumber == objectNumber).First();
        componentToSwitch.gameObject.transform.parent = archivComponentsContainer.transform;

        // Remove button
        DestroyImmediate(componentToSwitch.GetLibraryButtonObject());
        allLibraryButtons.Remove(componentToSwitch.gameObject);

        WriteLibraryJson();
    }

    /// <summary>
    /// Reverse of SwitchToArchive. A new button is built here, because archiving destroyed the old
    /// one.
    /// </summary>
    internal void SwitchToActive(int objectNumber)
    {
        LibraryObjectClass objectToSwitch = library.archivedObjects.Find(loc => loc.objectNumber == objectNumber);
        if (objectToSwitch == null)
        {
            Debug.LogError("Objektnummer nicht gefunden");
            return;
        }

        //Move to Lists
        library.archivedObjects.Remove(objectToSwitch);
        library.activeObjects.Add(objectToSwitch);

        //move component
        ComponentScript componentToSwitch = mainComponentsContainer.GetComponentsInChildren<ComponentScript>(true).Where(c => c.objectNumber == objectNumber).First();
        componentToSwitch.gameObject.transform.parent = normalComponentsContainer.transform;

        CreateLibraryButton(componentToSwitch.gameObject.transform);

        WriteLibraryJson();
    }

    /// <summary>
    /// Permanently removes an archived part: its record, its template, its OBJ file and any preview
    /// image with the same base name. For "012_Kurve.obj" these are "012_Kurve.jpg" and
    /// "012_Kurve.png" in the import folder. Active parts are not found here and are only logged.
    /// </summary>
    internal void DeleteFromArchiv(int objectNumber)
    {
        LibraryObjectClass objectToDelete = library.archivedObjects.Find(loc => loc.objectNumber == objectNumber);
        if (objectToDelete == null)
        {
            Debug.LogError("Objektnummer nicht gefunden");
            return;
        }

        //Move to Lists
        library.archivedObjects.Remove(objectToDelete);

        //remove component
        ComponentScript componentToSwitch = mainComponentsContainer.GetComponentsInChildren<ComponentScript>(true).Where(c => c.objectNumber == objectNumber).First();
        DestroyImmediate(componentToSwitch.gameObject);

        // The OBJ is deleted without an existence check, while the previews are checked first
        // since a part may have none.
        File.Delete(Path.Combine(Config.IMPORT_PATH, objectToDelete.fileName));
        String picJPGName = Path.Combine(Config.IMPORT_PATH, Path.GetFileNameWithoutExtension(objectToDelete.fileName) + ".jpg");
        String picPNGName = Path.Combine(Config.IMPORT_PATH, Path.GetFileNameWithoutExtension(objectToDelete.fileName) + ".png");
        
        if (File.Exists(picJPGName))
        {
            File.Delete(picJPGName);
        }
        if (File.Exists(picPNGName))
        {
            File.Delete(picPNGName);
        }

        WriteLibraryJson();
    }

    /// <summary>
    /// Strips the three-digit number with its underscore and the four-character extension, then
    /// turns underscores into spaces. For example "012_Kurve_45.obj" has 16 characters,
    /// Substring(4, 8) gives "Kurve_45", and the result is "Kurve 45". A name shorter than 8
    /// characters, refused for its number anyway, is kept as it is.
    /// </summary>
    private String GetObjectNameFromFilename(string filename)
    {
        string objectName = filename.Length < 8 ? filename : filename.Substring(4, filename.Length - 8);
        objectName= objectName.Replace('_', ' ');
        return objectName;
    }

    /// <summary>
    /// Builds a hidden template from an OBJ file. The file comes from the import folder by the
    /// record's file name, or from the given FileInfo during import. Returns null and logs when the
    /// file is missing.
    /// </summary>
    private GameObject CreateGameObject(LibraryObjectClass loc, bool archived, FileInfo file=null)
    {
        string fullPath;
        if(file == null)
        {
            fullPath = Path.Combine(Config.IMPORT_PATH, loc.fileName);
        }
        else
        {
            fullPath = file.FullName;
        }

        if (!File.Exists(fullPath))
        {
            Debug.LogError("Datei wurde nicht gefunden: " + fullPath);
            return null;
        }

        // new GameObject
        GameObject go = new GameObject(loc.objectName);

        // mesh
        Mesh mesh = CreateMeshFromFile(fullPath);

        MeshRenderer renderer = go.AddComponent<MeshRenderer>();
        renderer.material = new Material(Shader.Find("Diffuse"));

        MeshFilter filter = go.AddComponent<MeshFilter>();
        filter.sharedMesh = mesh;

        ComponentScript componentScript = go.AddComponent<ComponentScript>();
        componentScript.SetStandard(true);
        componentScript.SetSpecial(false);
        componentScript.SetFileName(loc.fileName);
        componentScript.objectNumber = loc.objectNumber;

        // Shifts the vertices so that the mesh bounds are centered on the object's position,
        // before the collider, scale and rotation are added.
        CenterMesh(go.transform.position, go.GetComponent<MeshFilter>(), go.GetComponent<MeshRenderer>());

        AddRigidBody(go);
        ScaleAndRotateObject(go);
        AddMeshColor(go, false);

        colliderController.AddCollider(go, componentScript);
                
        // Rotation comes after the mirroring scale and after the collider has been added.
        go.transform.Rotate(Vector3.forward, componentRotation);

        if (archived)
        {
            go.transform.parent = archivComponentsContainer.transform;
        }
        else
        {
            go.transform.parent = normalComponentsContainer.transform;
        }

        
        // Templates stay inactive; they only serve as sources for buttons and placement.
        go.SetActive(false);

        // A stored string is decoded straight into the component. Otherwise the mesh is searched,
        // which also fills componentScript.interfaces, and the new string is written into the
        // record and flagged for saving.
        if (string.IsNullOrEmpty(loc.interfaceString) || forceSearchInterfaces)
        {
            loc.interfaceString = helper.ConvertToInterfaceString(FindInterfaces(filter.mesh, go));
            hasSearchedNewInterfaces = true;
        }
        else
        {
            componentScript.interfaces = helper.ConvertToComponentInterface(loc.interfaceString);
        }
        return go;
    }

    /// <summary>
    /// Same steps as CreateGameObject, but flagged as special and speed changer and given the
    /// speed-changer color. It always goes under Normal, so it always gets a button.
    /// </summary>
    private GameObject CreateSpeedChanger()
    {
        string fullPath = Path.Combine(Config.IMPORT_PATH, library.speedChanger.fileName);
        if (!File.Exists(fullPath))
        {
            Debug.LogError("Datei wurde nicht gefunden: " + fullPath);
            return null;
        }

        // new GameObject
        GameObject go = new GameObject(library.speedChanger.objectName);

        // mesh
        Mesh mesh = CreateMeshFromFile(fullPath);

        MeshRenderer renderer = go.AddComponent<MeshRenderer>();
        renderer.material = new Material(Shader.Find("Diffuse"));

        MeshFilter filter = go.AddComponent<MeshFilter>();
        filter.sharedMesh = mesh;

        ComponentScript componentScript = go.AddComponent<ComponentScript>();
        componentScript.SetSpeedChanger(true);
        componentScript.SetStandard(false);
        componentScript.SetSpecial(true);
        componentScript.SetFileName(library.speedChanger.fileName);
        componentScript.objectNumber = library.speedChanger.objectNumber;

        CenterMesh(go.transform.position, go.GetComponent<MeshFilter>(), go.GetComponent<MeshRenderer>());

        AddRigidBody(go);
        ScaleAndRotateObject(go);
        AddMeshColor(go, true);

        colliderController.AddCollider(go, componentScript);

        go.transform.Rotate(Vector3.forward, componentRotation);
        go.transform.parent = normalComponentsContainer.transform;
        go.SetActive(false);

        if (string.IsNullOrEmpty(library.speedChanger.interfaceString) || forceSearchInterfaces)
        {
            library.speedChanger.interfaceString = helper.ConvertToInterfaceString(FindInterfaces(filter.mesh, go));
            hasSearchedNewInterfaces = true;
        }
        else
        {
            componentScript.interfaces = helper.ConvertToComponentInterface(library.speedChanger.interfaceString);
        }
        return go;
    }

    /// <summary>
    /// Builds one switch object that carries both meshes, showing the left one. CenterMesh is not
    /// called here, so the left mesh keeps the origin from its file. File name, number and
    /// interfaces come from the left record.
    /// </summary>
    private GameObject CreateSwitch()
    {
        string fileNameLeft = Path.Combine(Config.IMPORT_PATH, library.switchLeft.fileName);
        string fileNameRight = Path.Combine(Config.IMPORT_PATH, library.switchRight.fileName);

        if (!File.Exists(fileNameLeft))
        {
            Debug.LogError("Datei wurde nicht gefunden: " + fileNameLeft);
            return null;
        }
        if (!File.Exists(fileNameRight))
        {
            Debug.LogError("Datei wurde nicht gefunden: " + fileNameRight);
            return null;
        }

        // new GameObject
        GameObject go = new GameObject("Weiche");

        // mesh
        Mesh meshLeft = CreateMeshFromFile(fileNameLeft);
        Mesh meshRight = CreateMeshFromFile(fileNameRight);

        MeshRenderer renderer = go.AddComponent<MeshRenderer>();
        renderer.material = new Material(Shader.Find("Diffuse"));

        MeshFilter filter = go.AddComponent<MeshFilter>();
        filter.sharedMesh = meshLeft;

        ComponentScript componentScript = go.AddComponent<ComponentScript>();
        componentScript.SetSpeedChanger(false);
        componentScript.SetStandard(false);
        componentScript.SetSpecial(true);
        componentScript.SetFileName(Path.GetFileName(fileNameLeft));
        // Both meshes go to the ComponentScript, left first, the same one the filter shows.
        componentScript.SetSwitchMeshes(new Mesh[] { meshLeft, meshRight });
        componentScript.objectNumber = library.switchLeft.objectNumber;

        AddRigidBody(go);
        ScaleAndRotateObject(go);
        AddMeshColor(go, false);

        colliderController.AddCollider(go, componentScript);

        go.transform.Rotate(Vector3.forward, componentRotation);

        go.transform.parent = normalComponentsContainer.transform;

        go.SetActive(false);

        if (string.IsNullOrEmpty(library.switchLeft.interfaceString) || forceSearchInterfaces)
        {
            library.switchLeft.interfaceString = helper.ConvertToInterfaceString(FindInterfaces(filter.mesh, go));
            hasSearchedNewInterfaces = true;
        }
        else
        {
            componentScript.interfaces = helper.ConvertToComponentInterface(library.switchLeft.interfaceString);
        }
        return go;
    }

    /// <summary>
    /// Builds the connector template. Its name "Kupplung" is what CreateLibraryButton keys on for
    /// the label "Winkelelement" and for routing clicks to ConnectorController.
    /// </summary>
    private GameObject CreateAngleElement()
    {
        string objectName = "Kupplung";
        string fullPath = Path.Combine(Config.IMPORT_PATH, library.connector.fileName);
        if (!File.Exists(fullPath))
        {
            Debug.LogError("Datei wurde nicht gefunden: " + fullPath);
            return null;
        }

        // new GameObject
        GameObject go = new GameObject(objectName);

        // mesh
        Mesh mesh = CreateMeshFromFile(fullPath);
        // Deactivated right away, before its components are added.
        go.SetActive(false);
        MeshRenderer renderer = go.AddComponent<MeshRenderer>();
        renderer.material = new Material(Shader.Find("Diffuse"));
        renderer.material.color = Config.GetConfig().colorNormal;

        MeshFilter filter = go.AddComponent<MeshFilter>();
        filter.sharedMesh = mesh;

        AddRigidBody(go);

        ComponentScript componentScript = go.AddComponent<ComponentScript>();
        componentScript.SetSpeedChanger(false);
        componentScript.SetStandard(false);
        componentScript.SetSpecial(true);
        componentScript.SetFileName(Path.GetFileName(fullPath));
        componentScript.objectNumber = library.connector.objectNumber;

        colliderController.AddCollider(go, componentScript);

        // Scales and mirrors like ScaleAndRotateObject, then turns 180 degrees about x and -90
        // about z. The turn of 0 about y changes nothing.
        go.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
        go.transform.localScale = new Vector3(go.transform.localScale.x, go.transform.localScale.y, componentFlipScale);
        go.transform.Rotate(Vector3.right, 180);
        go.transform.Rotate(Vector3.up, 0);
        go.transform.Rotate(Vector3.forward, -90);

        go.transform.parent = normalComponentsContainer.transform;

        // now define middle point
        var factorObject = new GameObject();
        // A child named CouplingBendFactor carries a Bend that moves the connector, with length
        // bendLength. SetParent with false keeps its local position and rotation at zero under the
        // connector.
        factorObject.name = "CouplingBendFactor";
        factorObject.AddComponent<Bend>();
        factorObject.GetComponent<Bend>().moves = new GameObject[] { go };
        factorObject.transform.SetParent(go.transform, false);
        factorObject.GetComponent<Bend>().length = bendLength;

        if (string.IsNullOrEmpty(library.connector.interfaceString) || forceSearchInterfaces)
        {
            library.connector.interfaceString = helper.ConvertToInterfaceString(FindInterfaces(filter.mesh, go));
            hasSearchedNewInterfaces = true;
        }
        else
        {
            componentScript.interfaces = helper.ConvertToComponentInterface(library.connector.interfaceString);
        }
        return go;
    }

    /// <summary>
    /// Reads an OBJ file into a new Mesh. FileMode.Open throws when the file is missing, which is
    /// why callers check File.Exists first. The using block closes the stream even when parsing
    /// throws.
    /// </summary>
    private Mesh CreateMeshFromFile(string file)
    {
        // mesh
        Mesh mesh = new Mesh();

        // load custom mesh
        using (var fileStream = new FileStream(file, FileMode.Open))
        {
            // OBJLoader parses the stream, and the LoadOBJ extension copies the parsed data into
            // the mesh.
            var objData = OBJLoader.LoadOBJ(fileStream);
            mesh.LoadOBJ(objData);
        }
        return mesh;
    }

    private void AddRigidBody(GameObject obj)
    {
        // add rigidbody
        var body = obj.AddComponent<Rigidbody>();
        // Kinematic, so physics never moves the template; useGravity has no effect while
        // isKinematic is set.
        body.isKinematic = true;
        body.useGravity = true;
        // Set the CollisionDetectionMode to Continuous Dynamic
        body.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
    }

    /// <summary>
    /// Only scales: uniform 0.1, then z set to componentFlipScale for the mirror. Rotation is left
    /// to the callers.
    /// </summary>
    private void ScaleAndRotateObject(GameObject obj)
    {
        // scale and flip object
        obj.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
        obj.transform.localScale = new Vector3(obj.transform.localScale.x, obj.transform.localScale.y, componentFlipScale);
    }

    /// <summary>
    /// Speed changers get colorSpeedChanger and all other parts colorNormal, read from Config on
    /// each call.
    /// </summary>
    private void AddMeshColor(GameObject obj, bool speedChanger)
    {
        if (speedChanger)
        {
            obj.GetComponent<MeshRenderer>().material.color = Config.GetConfig().colorSpeedChanger;
        }
        else
        {
            obj.GetComponent<MeshRenderer>().material.color = Config.GetConfig().colorNormal;
        }
    }

    /// <summary>
    /// Moves every vertex by the offset between the bounds center and pos. Example: center (5, 2,
    /// 0) and pos (0, 0, 0) give delta (5, 2, 0), so the vertex (6, 2, 1) becomes (1, 0, 1) and the
    /// new center equals pos.
    /// </summary>
    private void CenterMesh(Vector3 pos, MeshFilter meshFilter, MeshRenderer renderer)
    {
        var center = meshFilter.mesh.bounds.center;
        var delta = new Vector3(center.x - pos.x, center.y - pos.y, center.z - pos.z);

        var centeredVertices = new Vector3[meshFilter.mesh.vertices.Length];
        for (int i = 0; i < meshFilter.mesh.vertices.Length; i++)
        {
            var newVertex = new Vector3(meshFilter.mesh.vertices[i].x - delta.x, meshFilter.mesh.vertices[i].y - delta.y, meshFilter.mesh.vertices[i].z - delta.z);
            centeredVertices[i] = newVertex;
        }
        // The array is assigned back in one go, because mesh.vertices hands out a copy and editing
        // that copy does not change the mesh.
        meshFilter.mesh.vertices = centeredVertices;
    }

    /// <summary>
    /// One button per child of Normal at load time. Archived templates under Archiv get none.
    /// </summary>
    private void AddLibraryButtons()
    {
        // add all newly created stuff
        for (int i = 0; i < normalComponentsContainer.transform.childCount; i++)
        {
            CreateLibraryButton(normalComponentsContainer.transform.GetChild(i));
        }
    }

    private void InstantiateFilterActions()
    {
        // Standard filter: shows a button only if its template is standard. Imported parts are
        // standard; the speed changer, switch and connector are special.
        standardButton.onClick.AddListener(delegate
        {
            ChangeButton(standardButton);
            foreach (GameObject childGo in allLibraryButtons.Keys)
            {
                allLibraryButtons[childGo].gameObject.SetActive(childGo.GetComponent<ComponentScript>().IsStandard());
            }
        });
        // Special filter: same loop, but it shows the buttons whose template is special.
        specialButton.onClick.AddListener(delegate
        {
            ChangeButton(specialButton);
            foreach (GameObject childGo in allLibraryButtons.Keys)
            {
                allLibraryButtons[childGo].gameObject.SetActive(childGo.GetComponent<ComponentScript>().IsSpecial());
            }
        });

        // active dropdown actions instead of class that is dead in vertical mode
        verticalDropdown.ClearOptions();
        // These option texts must equal the filter buttons' label texts, because ChangeButton
        // matches on the labels and the dropdown listener dispatches on the texts.
        verticalDropdown.AddOptions(new List<string> { "Standartteile", "Spezialteile" });

        // The dropdown turns a choice into a click on the matching filter button. ChangeButton
        // then sets dropdown.value to the same index, and Unity's Dropdown fires onValueChanged
        // only when the value actually changes, so the round trip stops there.
        verticalDropdown.onValueChanged.AddListener(delegate (int index)
        {
            switch (verticalDropdown.options[verticalDropdown.value].text)
            {
                case "Standartteile":
                    standardButton.onClick.Invoke();
                    break;
                case "Spezialteile":
                    specialButton.onClick.Invoke();
                    break;
                default:
                    break;
            }
        });

        // set onclick 
        changeHorizontalButton.onClick.AddListener(delegate ()
        {
            // Both layout buttons toggle, so either one switches to the other layout.
            ChangeVerticalHorizontal();
        });
        changeVerticalButton.onClick.AddListener(delegate ()
        {
            ChangeVerticalHorizontal();
        });

        // trigger standard button default
        selectedButton = standardButton;
        standardButton.onClick.Invoke();
    }

    private void ChangeButton(Button b)
    {
        // change selected button back to nonselected
        var imageOfButton = selectedButton.GetComponent<Image>();
        imageOfButton.sprite = nonSelectedSprite;

        // set new selected button
        selectedButton = b;
        imageOfButton = selectedButton.GetComponent<Image>();
        imageOfButton.sprite = selectedSprite;

        // set dropdown value
        int index = 0;
        // Looks for the option whose text equals the button's label: the label "Spezialteile"
        // gives index 1. With no match, the dropdown value stays as it was.
        foreach (UnityEngine.UI.Dropdown.OptionData option in verticalDropdown.options)
        {
            if (option.text.Equals(b.GetComponentInChildren<Text>().text))
            {
                verticalDropdown.value = index;
            }
            index++;
        }
    }

    internal bool IsSpecialButton()
    {
        // True while the special filter is the active one.
        return selectedButton == specialButton;
    }

    internal void HidePanel(bool active)
    {
        // The argument is the new active state, so passing true shows the panel of the current
        // layout.
        if (isHorizontal)
        {
            horizontalLibraryPanel.SetActive(active);
        }
        else
        {
            verticalLiabraryPanel.SetActive(active);
        }
    }

    /// <summary>
    /// Hides the current panel, reparents every registered button to the other layout's content
    /// panel, shows that panel and flips isHorizontal.
    /// </summary>
    private void ChangeVerticalHorizontal()
    {
        // change buttons
        // move all butons to other content pane
        if (isHorizontal)
        {
            horizontalLibraryPanel.SetActive(false);
            foreach (var button in allLibraryButtons.Values)
            {
                button.gameObject.transform.SetParent(libraryVerticalContentPanel.transform);
            }
            verticalLiabraryPanel.SetActive(true);
        }
        else
        {
            verticalLiabraryPanel.SetActive(false);
            foreach (var button in allLibraryButtons.Values)
            {
                button.gameObject.transform.SetParent(libraryHorizontalContentPanel.transform);
            }
            horizontalLibraryPanel.SetActive(true);
        }
        isHorizontal = !isHorizontal;
    }

    public Texture2D LoadTexture(string FilePath)
    {
        // Load a PNG or JPG file from disk to a Texture2D
        // Returns null if load fails

        if (File.Exists(FilePath))
        {
            var FileData = File.ReadAllBytes(FilePath);
            var Tex2D = new Texture2D(2, 2);
            if (Tex2D.LoadImage(FileData))           // Load the imagedata into the texture (size is set automatically)
                return Tex2D;                 // If data = readable -> return texture
        }
        return null;                     // Return null if load failed
    }

    /// <summary>
    /// Makes a button for a template. Objects whose name contains ".obj" get none.
    /// </summary>
    internal void CreateLibraryButton(Transform transformOfObject)
    {

        Sprite sprite;

        //check if loaded object is a hiden collider, if yes dont show button
        if (!transformOfObject.gameObject.name.Contains(".obj"))
        {
            var pixelsPerUnit = 100.0f;
            var libraryButtonTemp = Instantiate(libraryButtonPrefab);

            // Load image if jpg and png exist
            if (File.Exists(Config.IMPORT_PATH + "/" + Path.GetFileNameWithoutExtension(transformOfObject.gameObject.GetComponent<ComponentScript>().GetFileName()) + ".png"))
            {
                // The preview is found from the template's file name with the extension swapped,
                // png before jpg: "012_Kurve.obj" looks for "012_Kurve.png", then "012_Kurve.jpg".
                // With a picture, the label text is cleared.
                Texture2D LoadedTexture = LoadTexture(Config.IMPORT_PATH + "/" + Path.GetFileNameWithoutExtension(transformOfObject.gameObject.GetComponent<ComponentScript>().GetFileName()) + ".png");
                // The sprite covers the whole texture, has its pivot at the lower-left corner and
                // uses 100 pixels per unit.
                sprite = Sprite.Create(LoadedTexture, new Rect(0.0f, 0.0f, LoadedTexture.width, LoadedTexture.height), new Vector2(0, 0), pixelsPerUnit);
                libraryButtonTemp.GetComponentInChildren<Image>().sprite = sprite;
                libraryButtonTemp.GetComponentInChildren<Text>().text = "";
            }
            else if (File.Exists(Config.IMPORT_PATH + "/" + Path.GetFileNameWithoutExtension(transformOfObject.gameObject.GetComponent<ComponentScript>().GetFileName()) + ".jpg"))
            {
                Texture2D LoadedTexture = LoadTexture(Config.IMPORT_PATH + "/" + Path.GetFileNameWithoutExtension(transformOfObject.gameObject.GetComponent<ComponentScript>().GetFileName()) + ".jpg");
                sprite = Sprite.Create(LoadedTexture, new Rect(0.0f, 0.0f, LoadedTexture.width, LoadedTexture.height), new Vector2(0, 0), pixelsPerUnit);
                libraryButtonTemp.GetComponentInChildren<Image>().sprite = sprite;
                libraryButtonTemp.GetComponentInChildren<Text>().text = "";
            }
            else
            {
                // Without a picture the label shows the object's name; the connector is labelled
                // "Winkelelement" instead.
                libraryButtonTemp.GetComponentInChildren<Text>().text = transformOfObject.gameObject.name;
                if (transformOfObject.gameObject.name.Contains("Kupplung"))
                {
                    libraryButtonTemp.gameObject.GetComponentInChildren<Text>().text = "Winkelelement";
                }
            }

            // add Action to Button
            libraryButtonTemp.GetComponent<Button>().onClick.AddListener(delegate ()
            {
                // The name is checked when the button is clicked. The connector goes to
                // ConnectorController, and every other part goes to PositioningController, each
                // with the template.
                if (transformOfObject.gameObject.name.Contains("Kupplung"))
                {
                    gameObject.GetComponent<ConnectorController>().CreateAngleElement(transformOfObject.gameObject);
                }
                else
                {
                    gameObject.GetComponent<PositioningController>().PositioningNewObject(transformOfObject.gameObject);
                }
            });

            // add button to gameobject
            libraryButtonTemp.transform.SetParent(libraryHorizontalContentPanel.transform);
            // The button is also stored on the template's ComponentScript, so SwitchToArchive can
            // destroy it starting from the template.
            transformOfObject.gameObject.GetComponent<ComponentScript>().SetLibraryButtonObject(libraryButtonTemp);

            // add button to list
            allLibraryButtons.Add(transformOfObject.gameObject, libraryButtonTemp.GetComponent<Button>());
        }
    }

    /// <summary>
    /// Finds the rectangular 20 by 12 faces where parts join and stores them in the template's
    /// ComponentScript.interfaces. Vertices are deduplicated, and pairs about 20 apart become
    /// candidate edges. Two edges whose four cross distances include exactly two near 12 form a
    /// rectangle. Rectangles with all vertices on one side of them are kept, along with their
    /// center and an outward test point. Any exception is logged, and the array is returned as far
    /// as it got.
    /// </summary>
    public ComponentInterface[] FindInterfaces(Mesh mesh, GameObject go)
    {
        ComponentScript componentScript = go.GetComponent<ComponentScript>();

        try
        {
            //Vertices und Triangles ausgeben 
            Vector3[] unsortedvertices = mesh.vertices;
            // A loaded mesh can repeat a position, for example where faces meet; duplicates would
            // create the same edge more than once.
            Vector3[] vertices = DeleteMultipleVertices(unsortedvertices);

            int[] triangles = mesh.triangles;
            Array.Sort(triangles);

            Dictionary<int, string> savedIndices = new Dictionary<int, string>();
            int counter1 = 0;

            //Alle Indizzes der Vertices die die richtige Länge haben vom richtigen Winkel in ein Dictionary
            for (int i = 0; i < vertices.Length; i++)
            {
                // Measures every unordered pair of distinct vertices, n(n-1)/2 checks for n
                // vertices. Pairs about 20 apart are stored as "i,j" strings under a running
                // counter.
                for (int j = i + 1; j < vertices.Length; j++)
                {
                    float distance = Vector3.Distance(vertices[i], vertices[j]);
                    if (distance < lengthOfInterface1 && distance > lengthOfInterface2)
                    {
                        savedIndices.Add(counter1++, i.ToString() + "," + j.ToString());
                    }
                }
            }

            Dictionary<int, string> indices = new Dictionary<int, string>();
            int counter2 = 0;

            List<string> indexList = new List<string>();

            foreach (var kvPair in savedIndices)
            {
                indexList.Add(kvPair.Value);
            }

            string[] indexArray = indexList.ToArray();

            //Überprüfen, welche der indizzes die gegenüberliegende Länge haben
            for (int i = 0; i < indexArray.Length; i++)
            {
                // For each pair of candidate edges, the four cross distances a-c, a-d, b-c and b-d
                // are tested. Exactly two near 12 means opposite sides of a 20 by 12 rectangle,
                // for example a-c and b-d at 12 with a-d and b-c on the diagonal at about 23.32,
                // the square root of 544.
                for (int j = i + 1; j < indexArray.Length; j++)
                {
                    int count3 = 0;
                    int a = Convert.ToInt32(indexArray[i].Split(',')[0]);
                    int b = Convert.ToInt32(indexArray[i].Split(',')[1]);
                    int c = Convert.ToInt32(indexArray[j].Split(',')[0]);
                    int d = Convert.ToInt32(indexArray[j].Split(',')[1]);

                    float distance1 = Vector3.Distance(vertices[a], vertices[c]);
                    if (distance1 > heightOfInterfaces1 && distance1 < heightOfInterfaces2)
                    {
                        count3++;
                    }

                    float distance2 = Vector3.Distance(vertices[a], vertices[d]);
                    if (distance2 > heightOfInterfaces1 && distance2 < heightOfInterfaces2)
                    {
                        count3++;
                    }

                    float distance3 = Vector3.Distance(vertices[b], vertices[c]);
                    if (distance3 > heightOfInterfaces1 && distance3 < heightOfInterfaces2)
                    {
                        count3++;
                    }

                    float distance4 = Vector3.Distance(vertices[b], vertices[d]);
                    if (distance4 > heightOfInterfaces1 && distance4 < heightOfInterfaces2)
                    {
                        count3++;
                    }

                    if (count3 == 2)
                    {
                        indices.Add(counter2++, a.ToString() + "," + b.ToString() + "," + c.ToString() + "," + d.ToString());
                    }

                }
            }

            // With fewer than two rectangles nothing is written; the array is returned as it was,
            // and the count is logged.
            if (indices.Count >= minNumberOfInterfaces)
            {
                int interfaceIndex = 0;
                for (int counter3 = 0; counter3 < indices.Count; counter3++)
                {

                    // Find indexes of interface-points
                    string[] cornerIndices = indices[counter3].Split(',');

                    // Create 3D coords for the points
                    Vector3 vertice00 = vertices[Convert.ToInt32(cornerIndices[0])];
                    Vector3 vertice01 = vertices[Convert.ToInt32(cornerIndices[1])];
                    Vector3 vertice10 = vertices[Convert.ToInt32(cornerIndices[2])];
                    Vector3 vertice11 = vertices[Convert.ToInt32(cornerIndices[3])];

                    // The center of the face is the average of its four corners.
                    Vector3 middlePointOfInterface = (vertice00 + vertice01 + vertice10 + vertice11) / 4;

                    // CALC plane
                    Vector3 p1p0 = vertice00 - middlePointOfInterface;
                    Vector3 p2p0 = vertice01 - middlePointOfInterface; // WICHTIG: p2p0 = NICHT vertice10  !!!
                    // Plane through one edge's two corners and the center. The normalized cross
                    // product of their offsets is its normal, and testPoint starts one unit from
                    // the center along that normal.
                    Plane plane = new Plane(vertice00, vertice01, middlePointOfInterface);

                    Vector3 cross = Vector3.Cross(p1p0, p2p0);
                    cross = cross.normalized;
                    Vector3 testPoint = new Vector3(middlePointOfInterface.x + cross.x, middlePointOfInterface.y + cross.y, middlePointOfInterface.z + cross.z);

                    // If that point lies on the mesh's side, it is moved to the opposite side, so
                    // testPoint ends one unit outside the part.
                    if (CheckPointInsideMesh(plane, testPoint, vertices))
                    {
                        testPoint = new Vector3(middlePointOfInterface.x - cross.x, middlePointOfInterface.y - cross.y, middlePointOfInterface.z - cross.z);
                    }

                    bool leftPoint = false;
                    bool rightPoint = false;
                    // A second plane through three corners, built in world space, so the 0.05
                    // margin is measured after scale, mirror and rotation. A rectangle is kept
                    // only if vertices beyond the margin lie on at most one side, that is an outer
                    // face rather than a cut through the part.
                    Plane transformedPlane = new Plane(go.transform.TransformPoint(vertice00), go.transform.TransformPoint(vertice01), go.transform.TransformPoint(vertice10));
                    foreach (var vertice in vertices)
                    {
                        Vector3 transformedPoint = go.transform.TransformPoint(vertice);
                        if (transformedPlane.GetDistanceToPoint(transformedPoint) > 0.05)
                        {
                            leftPoint = true;
                        }
                        else if (transformedPlane.GetDistanceToPoint(transformedPoint) < -0.05)
                        {
                            rightPoint = true;
                        }
                    }

                    if (!leftPoint || !rightPoint)
                    {
                        Vector3[] points;
                        // Corners are ordered so that the edge whose first corner has the larger
                        // local x comes first. The center and testPoint follow, six points in all.
                        if (vertice00.x > vertice10.x)
                        {
                            points = new Vector3[] { vertice00, vertice01, vertice10, vertice11, middlePointOfInterface, testPoint };
                        }
                        else
                        {
                            points = new Vector3[] { vertice10, vertice11, vertice00, vertice01, middlePointOfInterface, testPoint };
                        }

                        componentScript = go.GetComponent<ComponentScript>();
                        ComponentInterface componentInterface = new ComponentInterface(points);
                        // Kept rectangles fill the array from slot 0 in the order they were found.
                        componentScript.interfaces[interfaceIndex] = componentInterface;
                        interfaceIndex++;
                    }
                }
            }
            else
            {
                Debug.Log("Objekt \"" + go.name + "\" hat " + indices.Count + " Schnittstellen. Es müssen aber zwischen " + minNumberOfInterfaces + " und " + maxNumberOfInterfaces + " sein.");
            }
        }
        catch (Exception e)
        {
            // This also catches the exception PositiveDistance throws when every vertex lies
            // within 0.01 of the plane.
            Debug.Log("FindInterfaces: " + e);
        }
        return componentScript.interfaces;
    }

    /// <summary>
    /// True when testPoint lies on the same side of the plane as the mesh. The side is judged by
    /// the first vertex more than 0.01 away from the plane. Example: if that vertex is at distance
    /// -3 and testPoint at -1, the point counts as inside.
    /// </summary>
    private bool CheckPointInsideMesh(Plane plane, Vector3 testPoint, Vector3[] vertices)
    {
        float distanceOfTestPoint = plane.GetDistanceToPoint(testPoint);
        if (PositiveDistance(plane, vertices))
        {
            return distanceOfTestPoint > 0;
        }
        else
        {
            return distanceOfTestPoint < 0;
        }
    }

    /// <summary>
    /// Returns the sign of the first vertex found more than 0.01 from the plane. It throws when
    /// there is none, that is when all vertices lie on the plane.
    /// </summary>
    private bool PositiveDistance(Plane plane, Vector3[] vertices)
    {
        foreach (Vector3 vertice in vertices)
        {
            float distanceOfVertice = plane.GetDistanceToPoint(vertice);
            if (Mathf.Abs(distanceOfVertice) > 0.01)
            {
                return distanceOfVertice > 0;
            }
        }
        throw new Exception("Kein Punkt ausserhalb der Fläche gefunden");
    }

    private Vector3[] DeleteMultipleVertices(Vector3[] unsortedvertices)
    {
        // Keeps the first occurrence of each position in its original order. List.Contains
        // compares with Vector3's Equals, and the scan costs quadratic time in the vertex count.
        List<Vector3> sortedVertices = new List<Vector3>();
        foreach (Vector3 vertice in unsortedvertices)
        {
            if (!sortedVertices.Contains(vertice))
            {
                sortedVertices.Add(vertice);
            }
        }
        return sortedVertices.ToArray();
    }

    private void WriteLibraryJson()
    {
        // Serializes the whole library and replaces the file's contents.
        string json = JsonUtility.ToJson(library);
        File.WriteAllText(Config.LIBRARY_FILE, json);
    }

    // open Dialog
    public static void OpenDialog(List<string> errors)
    {
        // Static, but it relies on the panel references that Start fills. The text is rebuilt from
        // a fixed heading plus one line per message.
        ErrorText.text = "Beim Importieren der Bahnkomponente sind Fehler aufgetreten: \n" +
                        " \n";
        foreach (var error in errors)
        {
            ErrorText.text += error + "\n";
        }

        // Old listeners are removed first, so repeated dialogs don't stack handlers on the OK
        // button, whose only action is to hide the panel.
        buttonOk.onClick.RemoveAllListeners();
        buttonOk.onClick.AddListener(delegate ()
        {
            ErrorPanel.SetActive(false);
        });

        ErrorPanel.SetActive(true);
    }

}
