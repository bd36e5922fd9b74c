using UnityEngine;

/// <summary>
/// Follow camera that trails the ball while active. Deactivate restores the pose captured in Start.
/// </summary>
public class BallCamera : MonoBehaviour
{
    public GameObject ball;
    public Transform target;
    public float distance = 5.0f;
    public float height = 3.0f;
    public float heightDamping = 8.0f;
    public float rotationDamping = 0.05f;
    private bool active = false;
    private Vector3 postion;
    private Quaternion rotation;

    /// <summary>
    /// Starts the Script
    /// </summary>
	public void Start()
    {
        target = ball.transform;
        // Deactivate restores the pose read here, so the camera's placement when the scene starts
        // is its resting view.
        postion = transform.position;
        rotation = transform.rotation;
    }

    /// <summary>
    /// Activates the script
    /// </summary>
    internal void Activate()
    {
        active = true;
    }

    /// <summary>
    /// Deactivates the script
    /// </summary>
    internal void Deactivate()
    {
        active = false;
        transform.position = postion;
        transform.rotation = rotation;
    }

    /// <summary>
    /// LateUpdate is called once per frame
    /// </summary>
    void LateUpdate()
    {
        // Runs in LateUpdate so the ball has already moved this frame before the camera follows.
        if (active)
        {
            // Early out if we don't have a target
            if (!target)
                return;

            // Calculate the current rotation angles
            var wantedRotationAngle = target.eulerAngles.y;
            var wantedHeight = target.position.y + height;

            var currentRotationAngle = transform.eulerAngles.y;
            var currentHeight = transform.position.y;

            // Damp the rotation around the y-axis
            currentRotationAngle = Mathf.LerpAngle(currentRotationAngle, wantedRotationAngle, rotationDamping * Time.deltaTime);

            // Damp the height
            currentHeight = Mathf.Lerp(currentHeight, wantedHeight, heightDamping * Time.deltaTime);

            // Convert the angle into a rotation
            var currentRotation = Quaternion.Euler(0, currentRotationAngle, 0);

            // Set the position of the camera on the x-z plane to:
            // distance meters behind the target
            transform.position = target.position;
            // Only the yaw is used, so the camera sits distance units behind the ball on the XZ
            // plane whatever the ball's pitch.
            transform.position -= currentRotation * Vector3.forward * distance;

            // Set the height of the camera
            transform.position = new Vector3(transform.position.x, currentHeight, transform.position.z);

            // Always look at the target
            transform.LookAt(target);
        }
    }
}
