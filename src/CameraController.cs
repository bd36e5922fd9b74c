using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Exactly one view camera is enabled and tagged MainCamera at a time, and previous always holds
/// it.
/// </summary>
public class CameraController : MonoBehaviour {
    
    //GameObject which shows the actual selected camera perspective in the right bottom corner of the screen
    public GameObject cameraPositionOverview;

    //Sprites for the GameObject cameraPositionOverview to show the corresponding camera perspective
    public Sprite cameraPosition1;
    public Sprite cameraPosition2;
    public Sprite cameraPosition3;
    public Sprite cameraPosition4;
    public Sprite cameraPosition5;
    public Sprite cameraPosition6;

    //Cameras
    public Camera cameraCornerOne;
    public Camera cameraCornerTwo;
    public Camera cameraCornerThree;
    public Camera cameraCornerFour;
    public Camera cameraBall;
    public Camera cameraTop;
    public Camera cameraFree;

    //CameraSlider in editing perspective view to change the height of the camrea on the y-axis
    public Slider heightSlider;

    //Label of the CameraSlider which shows the actual value (the cameraheight on the y-axis in cm)
    public Text hightText;

    public Button CameraOneButton;
    public Button CameraTwoButton;
    public Button CameraThreeButton;
    public Button CameraFourButton;
    public Button CameraFiveButton;

    private Camera previous;
    private Image image;

    private PositioningController positioningController;
    private UIController uiController;

    /// <summary>
    /// Start the script
    /// </summary>
    void Start () {
        positioningController = gameObject.GetComponent<PositioningController>();
        uiController = gameObject.GetComponent<UIController>();
        //Setup the default camera (cornerFour)
        cameraCornerFour.tag = "MainCamera";
        cameraCornerFour.enabled = true;
        // ChangeCamera dereferences previous, so previous must be set before any listener or key
        // can call it.
        previous = cameraCornerFour;

        //Get the image of the gameObject where to show the actual perspective and set the sprite for the default camera (cornerFour)
        image = cameraPositionOverview.GetComponent<Image>();
        image.sprite = cameraPosition4;

        //Set ButtonListeners for the choice of the different perspectives
        CameraOneButton.onClick.AddListener(() => ChangeCamera(cameraCornerOne));
        CameraTwoButton.onClick.AddListener(() => ChangeCamera(cameraCornerTwo));
        CameraThreeButton.onClick.AddListener(() => ChangeCamera(cameraCornerThree));
        CameraFourButton.onClick.AddListener(() => ChangeCamera(cameraCornerFour));
        CameraFiveButton.onClick.AddListener(() => ChangeCamera(cameraTop));

        //Set ChangeHeigh after a value changed in the slider
        heightSlider.onValueChanged.AddListener(delegate {
            ChangeHeight();
        });
    }
	
	/// <summary>
    /// Update is called every frame
    /// </summary>
	void Update()
    {
        // Number keys switch views in every state except Save and Connector.
        if (uiController.GetUIState() != UIController.UI_State.Save && uiController.GetUIState() != UIController.UI_State.Connector)
        {
            //Set ChangeCamera to one while the KeyCode Alpha1 was pressed
            if (Input.GetKeyDown(KeyCode.Alpha1) || Input.GetKeyDown(KeyCode.Keypad1))
            {
                ChangeCamera(cameraCornerOne);
            }
            //Set ChangeCamera to two while the KeyCode Alpha2 was pressed
            if (Input.GetKeyDown(KeyCode.Alpha2) || Input.GetKeyDown(KeyCode.Keypad2))
            {
                ChangeCamera(cameraCornerTwo);
            }
            //Set ChangeCamera to three while the KeyCode Alpha3 was pressed
            if (Input.GetKeyDown(KeyCode.Alpha3) || Input.GetKeyDown(KeyCode.Keypad3))
            {
                ChangeCamera(cameraCornerThree);
            }
            //Set ChangeCamera to four while the KeyCode Alpha4 was pressed
            if (Input.GetKeyDown(KeyCode.Alpha4) || Input.GetKeyDown(KeyCode.Keypad4))
            {
                ChangeCamera(cameraCornerFour);
            }
            //Set ChangeCamera to top while the KeyCode Alpha5 was pressed
            if (Input.GetKeyDown(KeyCode.Alpha5) || Input.GetKeyDown(KeyCode.Keypad5))
            {
                ChangeCamera(cameraTop);
            }
        }
    }

    
    /// <summary>
    /// Plays the animation from the ball camera
    /// </summary>
    internal void PlayAnimation()
    {
        ChangeCamera(cameraBall);
        cameraBall.GetComponent<BallCamera>().Activate();
    }

    /// <summary>
    /// Stops the ball camera animation
    /// </summary>
    internal void StopAnimation()
    {
        // Always returns to corner one, not to the view that was active before the animation.
        ChangeCamera(cameraCornerOne);
        cameraBall.GetComponent<BallCamera>().Deactivate();
    }

    /// <summary>
    /// Change the camera
    /// </summary>
    /// <param name="newCamera">the camera to display</param>
    private void ChangeCamera(Camera newCamera)
    {
        //New camera cannot be previous camera
        if (newCamera == previous)
        {
            return;
        }

        //Setup tags and status of the cameras
        newCamera.tag = "MainCamera";
        newCamera.enabled = true;
        previous.tag = "Untagged";
        previous.enabled = false;
        previous = newCamera;

        //If the height is changed while the perspective is changed, ChangeHeight makes sure that the actual height will be set to the new perspective
        ChangeHeight();

        //If currently a Component is selected, it should be focused after the perspective changed
        //->If is necessary to recrreate the outline effect
        if(positioningController.GetObject() != null)
        {
            // DestroyImmediate removes the old Outline now instead of at the end of the frame, so
            // the object never holds two Outlines when the new one is added.
            DestroyImmediate(positioningController.GetObject().GetComponent<cakeslice.Outline>());
            positioningController.GetObject().AddComponent<cakeslice.Outline>();
        }


        //Show a preview of the camera perspective in the right buttom corner of the screen
        if (newCamera == cameraCornerOne)
        {
            image.sprite = cameraPosition1;
        }
        else if (newCamera == cameraCornerTwo)
        {
            image.sprite = cameraPosition2;
        }
        else if (newCamera == cameraCornerThree)
        {
            image.sprite = cameraPosition3;
        }
        else if (newCamera == cameraCornerFour)
        {
            image.sprite = cameraPosition4;
        }
        else if (newCamera == cameraTop)
        {
            image.sprite = cameraPosition5;
        }
    }


    /// <summary>
    /// Change the height of the actual camera on the y-axis
    /// </summary>
    private void ChangeHeight()
    {
        //Get value of the slider
        float value = heightSlider.value;

        // Only y is replaced, and x and z are kept from the camera's current position.
        Vector3 position = previous.gameObject.transform.position;

        //Output the actual height value next to the slider
        hightText.text = "Kamerahöhe: " + value + "cm";

        //If top perspective was choosen add extra height of 51.85
        if(previous == cameraTop)
        {
            // The top camera sits 51.85 above the slider value. Slider 20 puts it at y 71.85 while
            // the label shows 20cm.
            value += 51.85f;
        }

        //Change the height in the actual camera
        previous.gameObject.transform.position = new Vector3(position.x, value, position.z);
    }
}
