using UnityEngine;

/// <summary>
/// The interface vectors of one component. The array is stored as passed, so caller changes show
/// through InterfaceVectors. Used marks an interface that is already connected.
/// </summary>
public class ComponentInterface {

    private Vector3 [] _interfaceVectors;
    public ComponentInterface(Vector3 [] interfaceVectors)
    {
        _interfaceVectors = interfaceVectors;
    }

    public Vector3[] InterfaceVectors
    {
        get { return _interfaceVectors; }
    }
    //Status whether the Interface is already connected to another Component
    public bool Used
    {
        get; set;
    }
}
