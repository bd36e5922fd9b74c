/*
 * Writes the playground's parts and interfaces to a named save file and rebuilds the playground
 * from such a file. Save collects seven parallel lists from the parts found under
 * Playground_Objects, one string per interface and two counters, and writes them with ES2 under
 * fixed keys. Load reads the same keys back, pairs the lists by index, places each part from its
 * library template, and uses a flag kept across loop iterations to group connector parts in pairs.
 * Start wires the save and load panels' buttons, dropdowns and name input, and Update maps Escape
 * to the close buttons.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Eppy;
using System;
using System.Linq;

public class SaveLoadController : MonoBehaviour
{
    #region variables

    /// <summary>
    /// List of all object names
    /// </summary>
    private List<string> libraryObjectNames;

    /// <summary>
    /// List of all Object Names
    /// </summary>
    private List<string> objectNames;

    /// <summary>
    /// List of positions
    /// </summary>
    private List<Vector3> positions;

    /// <summary>
    /// List of boostStrengths
    /// </summary>
    private List<float> boostStrengths;

    /// <summary>
    /// List of neighbours-Strings
    /// </summary>
    private List<string> neighboursList;

    /// <summary>
    /// List of playgroundInterfaces
    /// </summary>
    private List<string> playgroundInterfacesList;

    /// <summary>
    /// List of rotations
    /// </summary>
    private List<Quaternion> rotations;

    /// <summary>
    /// List of connectorAngles
    /// </summary>
    private List<float> connectorAngles;

    /// <summary>
    /// Counter for the new Objects in playground
    /// </summary>
    private int objectCounter;

    /// <summary>
    /// Counter for the new Interfaces in playground
    /// </summary>
    private int interfaceCounter;

    /// <summary>
    /// Loaded Connectorobjects
    /// </summary>
    private List<GameObject> connectorLoadedObjects = new List<GameObject>();

    /// <summary>
    /// Close Button for Loading
    /// </summary>
    public Button closeLoad;

    /// <summary>
    /// Load Button for Loading
    /// </summary>
    public Button load;

    /// <summary>
    /// List all Saved Games by Names
    /// </summary>
    public Dropdown loadDropdown;

    /// <summary>
    /// Close Button for Saving
    /// </summary>
    public Button closeSave;

    /// <summary>
    /// Save Button for Saving
    /// </summary>
    public Button save;

    /// <summary>
    /// SaveGame delete Button
    /// </summary>
    public Button deleteSaveGameButton;

    /// <summary>
    /// List to Select an Option
    /// </summary>
    public Dropdown saveDropdown;

    /// <summary>
    /// Input Option for SaveName
    /// </summary>
    public InputField saveInput;

    /// <summary>
    /// Saveloadpanel
    /// </summary>
    public GameObject LoadPanel;

    #region local variables

    /// <summary>
    /// Object for positioning
    /// </summary>
    private PositioningController positioningController;

    /// <summary>
    /// UIController
    /// </summary>
    private UIController uiController;

    /// <summary>
    /// MenuController
    /// </summary>
    private MenuController menuController;

    /// <summary>
    /// DialogController
    /// </summary>
    private ConfirmDialogController dialogController;

    /// <summary>
    /// InterfaceController
    /// </summary>
    private InterfaceController interfaceController;

    /// <summary>
    /// Connector Controller
    /// </summary>
    private ConnectorController connectorController;

    /// <summary>
    /// Helper
    /// </summary>
    private Helper helper;

    #endregion

    #region constants

    /// <summary>
    /// Path to Save
    /// </summary>
    private const string PATH_FOLDER = "MarbleRun_Saves/";

    /// <summary>
    /// Fileextension
    /// </summary>
    private const string FILE_EXTENSION = ".txt";

    /// <summary>
    /// ConnectorLoaded
    /// </summary>
    private bool connectorLoaded;

    #endregion

    #endregion

    #region Unity functions

    /// <summary>
    /// Start function Managers to load sceen
    /// </summary>
    void Start()
    {
        //Load ManagerObjects from GameObject Manager
        positioningController = gameObject.GetComponent<PositioningController>();
        // All collaborators are looked up on this same GameObject, so they must sit beside this
        // component; a missing one leaves its field null.
        uiController = gameObject.GetComponent<UIController>();
        menuController = gameObject.GetComponent<MenuController>();
        interfaceController = gameObject.GetComponent<InterfaceController>();
        connectorController = gameObject.GetComponent<ConnectorController>();
        dialogController = gameObject.GetComponent<ConfirmDialogController>();
        helper = gameObject.GetComponent<Helper>();

        closeLoad.onClick.AddListener(() =>
        {
            Close(false);
        });

        closeSave.onClick.AddListener(() =>
        {
            Close(false);
        });

        // Index 0 is the "Neu ..." entry that FillSaveNames always puts first, so only that entry
        // shows the name input. The input is cleared on every change, and the last line then
        // leaves Save enabled for every index except 0.
        saveDropdown.onValueChanged.AddListener((index) =>
        {
            Debug.Log(index);
            saveInput.gameObject.SetActive(index == 0);
            saveInput.text = string.Empty;
            save.interactable = !(index == 0 && saveInput.text.IsNullOrEmpty());
        });

        // A typed name takes priority; otherwise the text of the selected existing entry, which
        // has no extension, is reused so the file is overwritten.
        save.onClick.AddListener(() =>
        {
            if (!saveInput.text.IsNullOrEmpty())
            {
                // Closed first: the state switch clears the message field, which Save then fills.
                Close(false);
                Save(saveInput.text);
            }
            else if (saveDropdown.value != 0)
            {
                Close(false);
                Save(saveDropdown.options[saveDropdown.value].text);
            }
        });

        load.onClick.AddListener(() =>
        {
            // Closed first, so the state switch does not clear the message Load sets.
            Close(true);
            Load(loadDropdown.options[loadDropdown.value].text);
        });

        // Save is enabled only for a non-empty name that contains no character the platform
        // forbids in file names; for example, "a/b" disables it.
        saveInput.onValueChanged.AddListener((value) =>
        {
            save.interactable = !(value.IsNullOrEmpty() || !IsValidFilename(value));
        });

        // The load panel stays hidden while the dialog is open and comes back on either answer.
        // The entry deleted is the one selected at the moment Yes is pressed, because the dropdown
        // is read inside the closure.
        deleteSaveGameButton.onClick.AddListener(() =>
        {
            LoadPanel.SetActive(false);
            dialogController.OpenDialog("Wollen Sie diesen Spielstand wirklich Löschen?", () =>
              {
                  DeleteSaveGame(loadDropdown.options[loadDropdown.value].text);
                  LoadPanel.SetActive(true);
              }, () =>
              {
                  LoadPanel.SetActive(true);
              });
        });

    }

    /// <summary>
    /// Update Function for Closing
    /// </summary>
    private void Update()
    {

        // Escape acts like the close button of whichever panel matches the current UI state, and
        // both close buttons lead to the main menu.
        if (uiController.GetUIState() == UIController.UI_State.Save)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                closeSave.onClick.Invoke();
            }
        }

        if (uiController.GetUIState() == UIController.UI_State.Load)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                closeLoad.onClick.Invoke();
            }
        }

    }

    #endregion

    #region save

    /// <summary>
    /// Fills the DropDown with Option
    /// </summary>
    /// <param name="load">List either loads</param>
    internal void FillSaveNames(bool load)
    {
        // Both dropdowns are cleared on every call, but only one is refilled, so the other stays
        // empty until it is filled by its own call. A missing save folder is logged and treated as
        // having no saves.
        loadDropdown.ClearOptions();
        saveDropdown.ClearOptions();
        string[] filesInFolder = null;
        try
        {
            filesInFolder = ES2.GetFiles(PATH_FOLDER, "*" + FILE_EXTENSION);
        }
        catch (System.IO.DirectoryNotFoundException d)
        {
            Debug.Log(d);
        }

        //Add first option to save
        if (!load)
        {
            // Keeps "Neu ..." as option 0 of the save list, and disables Save until a name is
            // typed or an existing entry is chosen.
            saveDropdown.AddOptions(new List<string> { "Neu ..." });
            saveInput.text = string.Empty;
            save.interactable = false;
        }

        if (filesInFolder != null)
        {
            for (int i = 0; i < filesInFolder.Length; i++)
            {
                // Strips the extension, so "track1.txt" becomes "track1"; Load and DeleteSaveGame
                // add it back.
                filesInFolder[i] = filesInFolder[i].Remove(filesInFolder[i].Length - FILE_EXTENSION.Length);
            }

            List<string> options = new List<string>(filesInFolder);
            // The default string sort orders the saves alphabetically by name.
            options.Sort();

            if (load)
            {
                loadDropdown.AddOptions(options);
                if (options.Count > 0)
                    loadDropdown.value = 0;
            }
            else
            {
                saveDropdown.AddOptions(options);

                if (options.Count > 0)
                    saveDropdown.value = 0;
            }
        }


        // Load and Delete depend only on the load list. After a save-list fill, that list has just
        // been cleared, so both buttons are disabled.
        if (loadDropdown.options.Count == 0)
        {
            this.load.interactable = false;
            this.deleteSaveGameButton.interactable = false;
        }
        else
        {
            this.load.interactable = true;
            this.deleteSaveGameButton.interactable = true;
        }

    }

    /// <summary>
    /// Closes the save or load panel
    /// </summary>
    /// <param name="fromLoad">Close Load or Save</param>
    private void Close(bool fromLoad)
    {
        // A load continues in the Positioning state; every other close, including the one before
        // Save, returns to MainMenu.
        if (fromLoad)
        {
            uiController.SetUIState(UIController.UI_State.Positioning);
        }
        else
        {
            uiController.SetUIState(UIController.UI_State.MainMenu);
        }
    }

    /// <summary>
    /// Saves it
    /// </summary>
    /// <param name="saveName">Name it save to</param>
    private void Save(string saveName)
    {
        try
        {
            // Names taken from the dropdown have no extension, and typed ones may already have it;
            // either way the name ends with exactly one .txt, so "track" and "track.txt" both
            // become "track.txt".
            if (!saveName.EndsWith(FILE_EXTENSION))
            {
                saveName += FILE_EXTENSION;
            }

            // The lists are recreated each time so a second save does not append to the first;
            // SavePlaygroundObjects must fill them before the writer runs.
            objectNames = new List<string>();
            libraryObjectNames = new List<string>();
            positions = new List<Vector3>();
            rotations = new List<Quaternion>();
            neighboursList = new List<string>();
            playgroundInterfacesList = new List<string>();
            boostStrengths = new List<float>();
            connectorAngles = new List<float>();

            //Function handles all things in Playground

            SavePlaygroundObjects();

            // Every key written here must match the key Load reads, and list lengths must agree,
            // because Load pairs the lists by index.
            using (ES2Writer writer = ES2Writer.Create(PATH_FOLDER + saveName))
            {
                writer.Write(objectNames, "names");
                writer.Write(positions, "positions");
                writer.Write(rotations, "rotations");
                writer.Write(libraryObjectNames, "libraryNames");
                writer.Write(neighboursList, "neighboursList");
                writer.Write(playgroundInterfacesList, "playgroundInterfacesList");
                writer.Write(objectCounter, "objCounter");
                writer.Write(interfaceCounter, "intCounter");
                writer.Write(boostStrengths, "boostStrengths");
                writer.Write(connectorAngles, "connectorAngles");

                writer.Save(false);
            }

            // Reached only when writing succeeds; any exception skips the saved flag and the
            // message, and is only traced.
            menuController.SetSaved(true);

            MessageController.SetMessage("Deine Bahn wurde unter " + saveName + " gespeichert.", false);
        }
        catch (Exception e)
        {
            Dbg.Trace(e.ToString());
        }
    }

    /// <summary>
    /// Method to Load saved Level
    /// </summary>
    /// <param name="loadName">Savename without full directory</param>
    /// <param name="fullPath">Fullpath (will ignore loadName)</param>
    public void Load(string loadName, string fullPath = "")
    {
        try
        {
            // A load that stopped inside a connector pair leaves no open pair for this one.
            connectorLoaded = false;

            // Indexes every library template by GameObject name, inactive ones included. A
            // duplicate name makes Add throw, and the whole load then ends in the catch.
            GameObject lib = GameObject.Find("Library");

            Dictionary<string, GameObject> libDic = new Dictionary<string, GameObject>();

            foreach (var item in lib.GetComponentsInChildren<ComponentScript>(true))
            {
                libDic.Add(item.gameObject.name, item.gameObject);
            }

            // The playground is reset before the file is opened, so a missing or unreadable file
            // leaves an empty playground.
            uiController.ResetPlayground();
            menuController.SetButtonsResumeAndSave(true);

            string filePath;
            // A non-empty fullPath is used as given and suppresses the success message; otherwise
            // the save name is placed under PATH_FOLDER with .txt appended.
            if (!fullPath.IsNullOrEmpty())
            {
                filePath = fullPath;
            }
            else
            {
                filePath = PATH_FOLDER + loadName + FILE_EXTENSION;
            }

            using (ES2Reader reader = ES2Reader.Create(filePath))
            {
                objectNames = reader.ReadList<string>("names");
                positions = reader.ReadList<Vector3>("positions");
                rotations = reader.ReadList<Quaternion>("rotations");
                libraryObjectNames = reader.ReadList<string>("libraryNames");
                neighboursList = reader.ReadList<string>("neighboursList");
                playgroundInterfacesList = reader.ReadList<string>("playgroundInterfacesList");
                boostStrengths = reader.ReadList<float>("boostStrengths");
                connectorAngles = reader.ReadList<float>("connectorAngles");

                // Entry i of each list describes one part, and its library name selects the
                // template to copy. A name not found in libDic throws, which stops the load with
                // the parts placed so far left in place.
                for (int i = 0; i < objectNames.Count; i++)
                {
                    SaveObjectClass save = new SaveObjectClass();
                    save.objectName = objectNames[i];
                    save.libraryObjectName = libraryObjectNames[i];
                    save.position = positions[i];
                    save.rotation = rotations[i];
                    save.neighboursString = neighboursList[i];
                    save.boostStrength = boostStrengths[i];
                    save.connectorAngle = connectorAngles[i];

                    GameObject addedObject = positioningController.PositioningSavedObject(save, libDic[libraryObjectNames[i]]);

                    // While a connector group is open, every placed object joins it, including
                    // ordinary parts and the connector that closes the group.
                    if (connectorLoaded)
                    {
                        connectorLoadedObjects.Add(addedObject);
                    }

                    // A non-zero saved angle marks a connector. Its Bend child gets the negated
                    // curvature computed from that angle, targets the part itself, and reapplies
                    // the deformation.
                    if (save.connectorAngle != 0f)
                    {
                        Bend bend = addedObject.GetComponentInChildren<Bend>();
                        if (bend != null)
                        {
                            bend.curvature = -connectorController.CalculateCurvature(save.connectorAngle);
                            bend.moves[0] = addedObject;
                            bend.ProjectTargets();
                            bend.LoadDeform();

                            // Connectors pair up in save order: the first opens a new group and
                            // the second closes it. For connector A, a plain part B, then
                            // connector C, all three receive the same array [A, B, C].
                            if (!connectorLoaded)
                            {
                                connectorLoaded = true;
                                connectorLoadedObjects = new List<GameObject>();
                                connectorLoadedObjects.Add(addedObject);
                            }
                            else
                            {
                                // The closing object is already in the list (added above).
                                foreach (GameObject item in connectorLoadedObjects)
                                {
                                    item.GetComponent<ComponentScript>().allObjectsOfConnector = connectorLoadedObjects.ToArray();
                                }
                                connectorLoaded = false;
                            }
                        }
                    }
                }

                // DestroyImmediate removes the existing interface objects now instead of at frame
                // end, before the saved interfaces are added.
                foreach (GameObject item in GameObject.FindGameObjectsWithTag("Interface"))
                {
                    DestroyImmediate(item);
                }

                var newInterfaces = new List<Tuple<Vector3[], string, string>>();

                // Each entry is split back into the vector string, component name and interface
                // name that SavePlaygroundObjects joined with ';'. The controller's interface list
                // is then replaced with what AddInterfaceObject returns.
                foreach (var entry in playgroundInterfacesList)
                {
                    var parts = entry.Split(';');
                    newInterfaces.Add(positioningController.AddInterfaceObject(helper.StringToVectorArray(parts[0]), parts[1], parts[2]));
                }

                interfaceController.interfaces = newInterfaces;

                // The counters are read after all parts and interfaces are placed, and they
                // overwrite the positioning controller's values.
                positioningController.objectCounter = reader.Read<int>("objCounter");
                positioningController.interfaceCounter = reader.Read<int>("intCounter");

                if (fullPath.IsNullOrEmpty())
                {
                    MessageController.SetMessage("Die Bahn " + loadName + " wurde geladen.", false);
                }
            }
        }
        catch (Exception e)
        {
            Dbg.Trace(e.ToString());
        }
    }

    /// <summary>
    /// Delete existing Savegame
    /// </summary>
    /// <param name="saveName">Savename</param>
    private void DeleteSaveGame(string saveName)
    {
        // Deletes the file for the display name plus .txt, then refills only the load list, which
        // also re-enables or disables Load and Delete.
        ES2File.Delete(PATH_FOLDER + saveName + FILE_EXTENSION);
        FillSaveNames(true);
    }

    #endregion

    #region helper

    private void SavePlaygroundObjects()
    {
        // GetComponentsInChildren is called without includeInactive, so only active parts are
        // stored, and their order becomes the shared index of all seven lists.
        GameObject playgroundObject = GameObject.Find("Playground_Objects");

        foreach (ComponentScript script in playgroundObject.GetComponentsInChildren<ComponentScript>())
        {
            SaveObjectClass save = script.GetSaveObject();

            objectNames.Add(save.objectName);
            libraryObjectNames.Add(save.libraryObjectName);
            rotations.Add(save.rotation);
            positions.Add(save.position);
            neighboursList.Add(save.neighboursString);
            boostStrengths.Add(save.boostStrength);
            connectorAngles.Add(save.connectorAngle);
        }

        List<Tuple<Vector3[], string, string>> interfaces = interfaceController.interfaces;

        foreach (var item in interfaces)
        {
            Vector3[] vectors;
            string componentName, interfaceName;
            item.Unpack(out vectors, out componentName, out interfaceName);

            // A vector string V, component "c" and interface "i" are stored as "V;c;i", the order
            // Load expects when splitting.
            playgroundInterfacesList.Add(helper.VectorArrayToString(vectors) + ";" + componentName + ";" + interfaceName);
        }

        objectCounter = positioningController.objectCounter;
        interfaceCounter = positioningController.interfaceCounter;
    }

    /// <summary>
    /// Returns if SaveFilename is a valid filename
    /// </summary>
    /// <param name="testName">Name to check</param>
    /// <returns>Validity of Name</returns>
    private bool IsValidFilename(string testName)
    {
        // Builds a regex character class from every character the platform forbids in file names,
        // escaped; a single match rejects the name.
        System.Text.RegularExpressions.Regex containsABadCharacter = new System.Text.RegularExpressions.Regex("[" + System.Text.RegularExpressions.Regex.Escape(new string(System.IO.Path.GetInvalidFileNameChars())) + "]");
        if (containsABadCharacter.IsMatch(testName)) { return false; };
        return true;
    }

    #endregion
}

#region SaveObjectClass

/// <summary>
/// Object to be Saved
/// </summary>
public class SaveObjectClass
{
    /// <summary>
    /// One part's record; each field maps to one of the parallel lists that Save writes and Load
    /// reads back at the same index.
    /// </summary>
    public string objectName;
    public string libraryObjectName;
    public string neighboursString;
    public Vector3 position;
    public Quaternion rotation;
    public float boostStrength;
    /// <summary>
    /// Zero means a plain part; any other value makes Load treat the part as a connector and bend
    /// it.
    /// </summary>
    public float connectorAngle;
}

#endregion
