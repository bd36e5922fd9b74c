/*
 * Runs a physics demo of the ball. StartAnimation hides every active object tagged Interface or
 * SpeedBuffer, switches to the ball camera when the config allows it, then shows the ball and
 * pushes it with startForce. StopAnimation reverses these steps. Update turns Escape and Space
 * into clicks on the UI's stop and start buttons, so keys and buttons run the same listeners.
 */
using UnityEngine;

public class AnimationController : MonoBehaviour {

    public GameObject animationBall;
    public ForceMode startForceMode;
    public Vector3 startForce;
    public Vector3 ballStartPoint = new Vector3(3, 52, 5);

    /// <summary>
    /// Filled by StartAnimation and read by StopAnimation, so StopAnimation expects StartAnimation
    /// to have run first. FindGameObjectsWithTag returns only active objects, so these arrays are
    /// the only way to reach the hidden objects again.
    /// </summary>
    private GameObject[] interfaces = null;
    private GameObject[] buffers = null;
    private CameraController cameraController;
    private UIController uiController;

    void Start () {
        cameraController = gameObject.GetComponent<CameraController>();
        uiController = gameObject.GetComponent<UIController>();
    }
	
	// Update is called once per frame
	void Update () {
        if(uiController.GetUIState () == UIController.UI_State.Animation)
        {
            if(Input.GetKeyDown(KeyCode.Escape))
            {
                uiController.stopAnimation.onClick.Invoke();
            }
        }
        if (uiController.GetUIState() == UIController.UI_State.Positioning)
        {
            if (Input.GetKeyDown(KeyCode.Space))
            {
                uiController.startAnimation.onClick.Invoke();
            }
        }
    }

    /// <summary>
    /// Starts the animation
    /// </summary>
    internal void StartAnimation()
    {
        interfaces = GameObject.FindGameObjectsWithTag("Interface");
        foreach(GameObject obj in interfaces)
        {
            obj.SetActive(false);
        }

        buffers = GameObject.FindGameObjectsWithTag("SpeedBuffer");
        foreach (GameObject obj in buffers)
        {
            obj.SetActive(false);
        }
        if (Config.GetConfig().animationCameraOn)
        {
            cameraController.PlayAnimation();
        }
        animationBall.SetActive(true);
        animationBall.GetComponent<Rigidbody>().AddForce(startForce, startForceMode);
    }

    
    /// <summary>
    /// Stops the animation
    /// </summary>
    internal void StopAnimation()
    {
        if (Config.GetConfig().animationCameraOn)
        {
            cameraController.StopAnimation();
        }
        animationBall.SetActive(false);
        // Zeroing the velocity and moving the ball means the next start begins at rest from
        // ballStartPoint.
        animationBall.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 0);
        animationBall.transform.position = ballStartPoint;
        foreach (GameObject obj in interfaces)
        {
            obj.SetActive(true);
        }

        foreach (GameObject obj in buffers)
        {
            obj.SetActive(true);
        }
    }
}
