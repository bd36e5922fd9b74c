using UnityEngine;

public class AddBend : MonoBehaviour {

	private GameObject bendDeformer;

	// Use this for initialization
	void Start () {
        bendDeformer = new GameObject();
        bendDeformer.name = "MyBend";
        bendDeformer.AddComponent(typeof(Bend));

        // The deformer moves only this object.
        bendDeformer.GetComponent<Bend>().moves = new GameObject[1] { this.gameObject };

        // worldPositionStays false keeps the deformer at the object's local origin.
        bendDeformer.transform.SetParent(this.transform, false);

		if (this.gameObject.GetComponent<Collider> () == null)
		{
			this.gameObject.AddComponent(typeof(BoxCollider));
			// We scale because of the parents (opera glasses).
            bendDeformer.GetComponent<Bend>().length = this.gameObject.GetComponent<Collider>().bounds.size.y/ this.gameObject.transform.localScale.y;
			// The temporary BoxCollider exists only to read bounds, so it is removed right after;
			// bounds.size.y is the world-space height, dividing by localScale.y gives length.
			Destroy(this.gameObject.GetComponent<BoxCollider>());
		}
		else
		{
			// We scale because of the parents (opera glasses).
           bendDeformer.GetComponent<Bend>().length = this.gameObject.GetComponent<Collider>().bounds.size.y/ this.gameObject.transform.localScale.y;
		}


	}
	
	// Update is called once per frame
	void Update () {
	}
}
