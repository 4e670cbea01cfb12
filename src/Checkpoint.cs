/*
 * Trigger for one step of a checkpoint chain: the first time the player enters, it hands the task
 * arrow to the next checkpoint, or hides the arrow if there is none.
 */
using UnityEngine;

public class Checkpoint : MonoBehaviour
{
    [SerializeField] Transform newTarget;

    bool reached;

    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player" && !reached)
        {
            // Set first so that a later player entry does nothing, even while this object stays
            // active.
            reached = true;


            // With no next target this is the last checkpoint, so only the arrow is hidden and
            // this object stays active.
            if (newTarget == null)
            {
                GameManager.instance.taskController.arrow.gameObject.SetActive(false);
            }
            else
            {
                GameManager.instance.taskController.SetNewTarget(newTarget);
                newTarget.gameObject.SetActive(true);

                gameObject.SetActive(false);
            }
        }
    }
}
