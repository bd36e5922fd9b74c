using UnityEngine;

public class BallCollider : MonoBehaviour {

    //ForceMode for adding force to the ball -> set in the editor
    public ForceMode forceMode;
    
    private Rigidbody rigid;

    //TextMesh which shows the speed of the ball
    public GameObject speedText;

    void Start()
    {
        rigid = gameObject.GetComponent<Rigidbody>();
    }

    void OnCollisionEnter(Collision collision)
    {
        ComponentScript comp = collision.gameObject.GetComponent<ComponentScript>();
        if(comp != null)
        {
            if (comp.IsSpeedChanger())
            {
                //if collision with accelerating/ decelerating component -> apply the speedStrength of the other object to the actual velocity of the ball
                Vector3 actualVelocty = rigid.velocity;
                // The force is proportional to the current velocity. Velocity (2,0,0) with
                // speedStrength 0.5 adds (1,0,0). A negative strength pushes against the motion.
                rigid.AddForce(actualVelocty * comp.speedStrength, forceMode);
            }
        }
    }
}
