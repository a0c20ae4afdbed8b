using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class TracerController : MonoBehaviour
{
    private Rigidbody myRigidbody;
    public float baseVelocity = 5.0f;

    // In Unity wird bauptsaechlich Start verwendet, der den Skriptvariablen Werte zuweist,
    // bzw Logik verwendet, wenn bestimmte Unityobjekte geladen werden
	private void Start()
    {
        myRigidbody = GetComponent<Rigidbody>();
        // Velocity is set once and never resent on its own, so drag or collisions can slow the
        // object until the next turn.
        myRigidbody.velocity = transform.forward * baseVelocity;
    }
	
    private void Update()
    {
        float rotateAmount = 0f;
        if (Input.GetKeyDown(KeyCode.LeftArrow))
        {
            rotateAmount = -90.0f;
        }
        else if (Input.GetKeyDown(KeyCode.RightArrow))
        {
            rotateAmount = 90.0f;
        }

        if (rotateAmount != 0.0f)
        {
            transform.Rotate(0f, rotateAmount, 0f);
            // Velocity does not follow the rotation, so it is reassigned along the new forward
            // direction after each 90 degree turn.
            myRigidbody.velocity = transform.forward * baseVelocity;
        }
    }
}
