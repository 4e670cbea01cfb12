/*
 * Sets GameManager.inDirt while a Player-tagged collider is inside this trigger and clears it on
 * exit.
 */
using UnityEngine;

public class SnowTrigger : MonoBehaviour {

    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            GameManager.instance.inDirt = true;
        }
    }
    /// <summary>
    /// Setting the flag on every stay step puts it back if another zone's exit cleared it while the
    /// player is still here.
    /// </summary>
    void OnTriggerStay(Collider other)
    {
        if (other.tag == "Player")
        {
            GameManager.instance.inDirt = true;
        }
    }
    void OnTriggerExit(Collider other)
    {
        if (other.tag == "Player")
        {
            GameManager.instance.inDirt = false;
        }
    }
}
