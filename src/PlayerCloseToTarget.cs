/*
 * Hides this object's mesh while a Player-tagged collider is inside its trigger and shows it again
 * when the player leaves.
 */
using UnityEngine;

public class PlayerCloseToTarget : MonoBehaviour
{
    MeshRenderer mesh;

    void Start()
    {
        // The MeshRenderer must be on this same object, or the trigger handlers throw.
        mesh = GetComponent<MeshRenderer>();
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            mesh.enabled = false;
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.tag == "Player")
        {
            mesh.enabled = true;
        }
    }
}
