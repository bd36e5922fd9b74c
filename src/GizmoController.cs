/*
 * Keeps the transform gizmo of each of CameraController's six cameras in one list. It applies the
 * same target and transform type to all of them, so the gizmo matches whichever camera is in use.
 * Start reads the cameras from a CameraController on the same object, which must already have all
 * six assigned. The methods below only loop over the list, so they affect nothing until Start has
 * filled it.
 */
using RuntimeGizmos;
using System.Collections.Generic;
using UnityEngine;

public class GizmoController : MonoBehaviour
{
    private Camera cameraCornerOne;
    private Camera cameraCornerTwo;
    private Camera cameraCornerThree;
    private Camera cameraCornerFour;
    private Camera cameraTop;
    private Camera cameraFree;
    /// <summary>
    /// The list holds one gizmo per camera, in the order they are added in Start.
    /// </summary>
    List<TransformGizmo> gizmoScripts = new List<TransformGizmo>();

    // Use this for initialization
    void Start ()
    {
        this.cameraCornerOne = this.gameObject.GetComponent<CameraController>().cameraCornerOne;
        this.cameraCornerTwo = this.gameObject.GetComponent<CameraController>().cameraCornerTwo;
        this.cameraCornerThree = this.gameObject.GetComponent<CameraController>().cameraCornerThree;
        this.cameraCornerFour = this.gameObject.GetComponent<CameraController>().cameraCornerFour;
        this.cameraTop = this.gameObject.GetComponent<CameraController>().cameraTop;
        this.cameraFree = this.gameObject.GetComponent<CameraController>().cameraFree;

        // Each camera must carry a TransformGizmo, or null is added and the loops below fail on
        // it.
        this.gizmoScripts.Add(this.cameraCornerOne.GetComponent<TransformGizmo>());
        this.gizmoScripts.Add(this.cameraCornerTwo.GetComponent<TransformGizmo>());
        this.gizmoScripts.Add(this.cameraCornerThree.GetComponent<TransformGizmo>());
        this.gizmoScripts.Add(this.cameraCornerFour.GetComponent<TransformGizmo>());
        this.gizmoScripts.Add(this.cameraTop.GetComponent<TransformGizmo>());
        this.gizmoScripts.Add(this.cameraFree.GetComponent<TransformGizmo>());
    }

    // Update is called once per frame
    void Update ()
    {
    }

    internal void SetGizmoToTarget(GameObject t)
    {
        foreach(TransformGizmo tr in gizmoScripts)
        {
            // t must not be null, because its transform is read directly.
            tr.SetTarget(t.transform);
        }
    }

    internal void SetGizmosInactive()
    {
        foreach (TransformGizmo tr in gizmoScripts)
        {
            // A null target clears the gizmo on every camera.
            tr.SetTarget(null);
        }
    }

    internal void SetTransformType(TransformType t)
    {
        foreach (TransformGizmo tr in gizmoScripts)
        {
            // The transform type is changed on all six gizmos together.
            tr.type = t;
        }
    }
}
