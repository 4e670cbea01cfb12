/*
 * Passes the player's entering and leaving of this object's collider on to the linked
 * PlayerTrigger. It ignores colliders not tagged Player, and does nothing while no PlayerTrigger
 * is set.
 */
using UnityEngine;

// Часть триггера PlayerTrigger: сообщает ему о входе и выходе игрока.
[RequireComponent(typeof(Collider))]
public class PlayerTriggerPart : MonoBehaviour
{
    public PlayerTrigger playerTrigger;

    private const string playerTag = "Player";

    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == playerTag && playerTrigger != null)
        {
            playerTrigger.PlayerEnteredTrigger();
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.tag == playerTag && playerTrigger != null)
        {
            playerTrigger.PlayerExitedTrigger();
        }
    }
}
