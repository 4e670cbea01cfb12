/*
 * Calls the game-over routine whenever a Player-tagged collider enters this trigger.
 */
using UnityEngine;

public class LoseTrigger : MonoBehaviour
{
    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            GameManager.instance.GameOver();
        }
    }
}
