/*
 * Sets GameManager.instance.inDirt while a Player-tagged collider is inside this trigger and
 * clears it on exit; the stay callback sets the flag again on every physics step.
 */
using UnityEngine;

public class DirtTrigger : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
    {
        if(other.tag == "Player")
        {
            GameManager.instance.inDirt = true;
        }
    }

    private void OnTriggerStay(Collider other)
    {
        if (other.tag == "Player")
        {
            GameManager.instance.inDirt = true;
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.tag == "Player")
        {
            GameManager.instance.inDirt = false;
        }
    }
}
