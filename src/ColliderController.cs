using UnityEngine;

/// <summary>
/// Switches the playground's mesh colliders between editing mode and animation mode. Editing mode
/// uses convex triggers for overlap detection. Animation mode uses solid, non-convex colliders for
/// the ball to roll on.
/// </summary>
public class ColliderController : MonoBehaviour {
	
    /// <summary>
    /// Add a Collider to the given gameObject
    /// </summary>
    /// <param name="obj">game object</param>
    /// <param name="comp">ComponentScript of the game object -> to get information about the component</param>
    public void AddCollider(GameObject obj, ComponentScript comp)
    {
        MeshCollider collider = obj.AddComponent<MeshCollider>();
        //create a convex Collider -> only on convex colliders the tigger function works
        collider.convex = true;
        //it should work like a trigger, not like a collider
        collider.isTrigger = true;

        //if its a speedChanger -> set inflateMesh true to create a bigger collider
        if (comp.IsSpeedChanger())
        {
            // Grows the speed changer's collider beyond its visible mesh by the configured buffer
            // size.
            collider.inflateMesh = true;
            collider.skinWidth = Config.GetConfig().standardBufferSize;
        }
    }

    /// <summary>
    /// Prepares collider for the animation
    /// </summary>
    internal void PrepareColliderForAnimation()
    {
        //Get all Connectors in the playground
        MeshCollider[] connectors = GameObject.Find("Playground_Objects").GetComponentsInChildren<MeshCollider>();
        foreach (MeshCollider con in connectors)
        {
            //to make the collider work like a normal collider, it should not be a trigger anymore
            con.isTrigger = false;
            //to make the collider work like a normal collider, it should not be a convex collider
            con.convex = false;
        }
    }

    /// <summary>
    /// Resets the colliders after animation
    /// </summary>
    internal void ResetCollidersAfterAnimation()
    {
        //Get all Connectors in the playground
        MeshCollider[] connectors = GameObject.Find("Playground_Objects").GetComponentsInChildren<MeshCollider>();
        foreach (MeshCollider con in connectors)
        {
            //to make the collider work like a trigger, it should be convex
            con.convex = true;
            //to make the collider work like a trigger, it should assume isTrigger true
            con.isTrigger = true;
        }
    }

    /// <summary>
    /// Reset the collider after mesh changed
    /// </summary>
    /// <param name="obj">object like gameObject</param>
    /// <param name="comp">ComponentScript to get the information about the component</param>
    internal void ResetColliderAfterChangingMesh(GameObject obj, ComponentScript comp)
    {
        //Destroy the old collider on image changed and add a new one
        DestroyImmediate(obj.gameObject.GetComponent<MeshCollider>());
        AddCollider(obj, comp);
    }

}
