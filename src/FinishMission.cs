/*
 * Ends the current task when the player enters, and sends the end to the mission or free-ride
 * controller according to the saved game mode.
 */
using UnityEngine;

public class FinishMission : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            if (PlayerData.GameRegime == GameRegime.Main)
            {
                GameManager.instance.taskController.CompleteMission();
                
            }
            else if (PlayerData.GameRegime == GameRegime.Free)
            {
                GameManager.instance.freeRideTaskController.CompleteTask();
            }
            
        }
    }
}
