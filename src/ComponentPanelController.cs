using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.IO;

public class ComponentPanelController : MonoBehaviour
{

    /// <summary>
    /// Button to close
    /// </summary>
    public Button closeButton;

    /// <summary>
    /// Add btn
    /// </summary>
    public Button addButton;

    /// <summary>
    /// Button to automatically archive a new component
    /// </summary>
    public Button addArchivButton;

    /// <summary>
    /// Contains all items after adding a new object
    /// </summary>
    public Dropdown componentDropdown;

    //button to close archive panel
    public Button closeArchivButton;
    //Button to import Archived component into library
    public Button reimportArchivButton;
    //button to delete archived component completely
    public Button deleteArchivButton;
    //contains all archived components
    public Dropdown archivDropdown;

    //the UI Controller
    private UIController uiController;

    //controller for library stuff
    private LibraryController libraryController;

    // Use this for initialization
    void Start()
    {
        uiController = gameObject.GetComponent<UIController>();
        libraryController = gameObject.GetComponent<LibraryController>();

        //Defines what to do if those buttons are pressed

        closeButton.onClick.AddListener(() =>
        {
            uiController.SetUIState(UIController.UI_State.Settings);
        });

        addButton.onClick.AddListener(() =>
        {
            uiController.SetUIState(UIController.UI_State.FileBrowser);
        });

        addArchivButton.onClick.AddListener(() =>
        {
            //get id of "42 - name" string and convert it to only id
            string item = componentDropdown.options[componentDropdown.value].text;
            int id = int.Parse(item.Split('-')[0].Trim());

            libraryController.SwitchToArchive(id);
            FillDropdown(false);
            MessageController.SetMessage("Bahnkomponente wurde archiviert.", false);
        });

        closeArchivButton.onClick.AddListener(() =>
        {
            uiController.SetUIState(UIController.UI_State.Settings);
        });

        reimportArchivButton.onClick.AddListener(() =>
        {
            string item = archivDropdown.options[archivDropdown.value].text;
            int id = int.Parse(item.Split('-')[0].Trim());

            libraryController.SwitchToActive(id);
            FillDropdown(true);
            MessageController.SetMessage("Bahnkomponente wurde aus dem Archiv wieder aufgenommen.", false);

        });

        deleteArchivButton.onClick.AddListener(() =>
        {
            string item = archivDropdown.options[archivDropdown.value].text;
            int id = int.Parse(item.Split('-')[0].Trim());

            libraryController.DeleteFromArchiv(id);
            FillDropdown(true);
            MessageController.SetMessage("Bahnkomponente wurde aus dem Archiv entfernt.", false);

        });

    }

    /// <summary>
    /// If panel is open, allow esc for closing
    /// </summary>
    private void Update()
    {
        if (uiController.GetUIState() == UIController.UI_State.Component)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                closeButton.onClick.Invoke();
            }
        }
    }

    /// <summary>
    /// Fills the Dropdown
    /// </summary>
    internal void FillDropdown(bool forArchivDropdown)
    {
        List<string> items = new List<string>();
        List<LibraryController.LibraryObjectClass> list;

        //get either active or archived components
        if (forArchivDropdown)
        {
            list = libraryController.GetArchivedObjects();
        }
        else
        {
            list = libraryController.GetActiveObjects();
        }

        foreach (LibraryController.LibraryObjectClass obj in list)
        {
            // The id is zero-padded to three digits, e.g. 7 becomes "007"; the button handlers
            // rely on the " - " separator to read it back.
            items.Add(String.Format("{0:D3}", obj.objectNumber) + " - " + obj.objectName);
        }

        //fill dropdown
        if (forArchivDropdown)
        {
            archivDropdown.ClearOptions();
            archivDropdown.AddOptions(items);
            deleteArchivButton.interactable = !(items.Count == 0);
            reimportArchivButton.interactable = !(items.Count == 0);
        }
        else
        {
            componentDropdown.ClearOptions();
            componentDropdown.AddOptions(items);
            addArchivButton.interactable = !(items.Count == 0);
        }
    }

    /// <summary>
    /// Handler for adding a new .obj file
    /// </summary>
    /// <param name="file">the file</param>
    public void AddFileToLibrary(FileInfo file)
    {
        try
        {
            // AddToLibrary returns true on failure; its errors are then logged from errorString.
            if (libraryController.AddToLibrary(file))
            {
                foreach (string error in libraryController.errorString)
                {
                    Debug.LogError(error);
                }
                MessageController.SetMessage("Es gab einen Fehler beim Hinzufügen der neuen Bahnkomponente", true);
            }
            else
            {
                MessageController.SetMessage("Bahnkomponente wurde hinzugefügt.", false);
                //copy .obj to import path
                File.Copy(file.FullName, Path.Combine(Config.IMPORT_PATH, file.Name));

                //get filename without extension for checking if image exists 
                string filenameWithoutExt = file.FullName.Substring(0, file.FullName.Length - 4);
                if (File.Exists(filenameWithoutExt + ".png"))
                {
                    File.Copy(filenameWithoutExt + ".png", Path.Combine(Config.IMPORT_PATH, Path.GetFileNameWithoutExtension(filenameWithoutExt) + ".png"));
                }
                else if (File.Exists(filenameWithoutExt + ".jpg"))
                {
                    File.Copy(filenameWithoutExt + ".jpg", Path.Combine(Config.IMPORT_PATH, Path.GetFileNameWithoutExtension(filenameWithoutExt) + ".jpg"));
                }

                FillDropdown(false); //refresh dropdown

                //archive and activate again the just imported
                int id = Convert.ToInt32(file.Name.Split('_')[0]);
                libraryController.SwitchToArchive(id);
                libraryController.SwitchToActive(id);
            }
        }
        catch (Exception ex)
        {
            Debug.Log(ex.ToString());
            MessageController.SetMessage("Bibliothek enthält bereits ein Objekt mit diesem Namen. Sie müssen dieses zuerst entfernen oder dem neuen Element einen anderer Namen geben.", true);
        }
    }
}
