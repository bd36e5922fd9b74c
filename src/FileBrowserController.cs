using UnityEngine;
using System.IO;

public class FileBrowserController : MonoBehaviour
{
    /// <summary>
    /// Backtexture to navigate upwards
    /// </summary>
    public Texture2D back;

    /// <summary>
    /// file title and bg texture
    /// </summary>
    public Texture2D file;

    /// <summary>
    /// dir title and bg texture
    /// </summary>
    public Texture2D dir;

    /// <summary>
    /// drive title and bg texture
    /// </summary>
    public Texture2D driv;

    //the file browser
    FileBrowser fb;
    //controller to handle screen
    private UIController uiController;
    //controller to handle function after filebrowsing
    private ComponentPanelController componentPanelController;

    // Use this for initialization
    void Start()
    {
        uiController = GameObject.Find("GameObjectController").GetComponent<UIController>();
        componentPanelController = GameObject.Find("GameObjectController").GetComponent<ComponentPanelController>();

        fb = new FileBrowser();                 //create a new file browser instance
        fb.searchPattern = "*.obj";             //only search for *.obj files
        fb.backTexture = back;                  //set the back button texture
        fb.driveTexture = driv;                 //set the drive icon texture
        fb.directoryTexture = dir;              //set the directory icon texture
        fb.fileTexture = file;                  //set the file icon texture
    }

    //file browsing things
    void OnGUI()
    {
        // draw() returns true once the user has picked a file or cancelled; a null outputFile
        // means cancel.
        if (fb.draw())                          //if the fb.draw() is true, do this
        {
            if (fb.outputFile == null)          //test to see if the output file is null
            {
                Debug.Log("Cancel hit");        //print cancel hit if null
                uiController.SetUIState(UIController.UI_State.Component);

            }
            else
            {
                //if the output file is not null, return the name of the file  
                Debug.Log("Ouput File = \"" + fb.outputFile + "\"");
                componentPanelController.AddFileToLibrary(fb.outputFile);
                uiController.SetUIState(UIController.UI_State.Component);
            }
        }
    }
}
