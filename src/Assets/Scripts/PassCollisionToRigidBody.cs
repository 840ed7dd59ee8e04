/*
 * Relays each 2D collision to the incoming Rigidbody2D's GameObject through SendMessage.
 */
using UnityEngine;

public class PassCollisionToRigidBody : MonoBehaviour {
    private void OnCollisionEnter2D(Collision2D collision)
    {
        collision.rigidbody.SendMessage("OnCollisionEnter2D", collision);
    }
}
