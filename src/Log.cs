/*
 * Ends the game when this log hits a collider named "Terrain", then shows the lost-log message and
 * turns off every rope's line renderer.
 */
using UnityEngine;

public class Log : MonoBehaviour
{
    private void OnCollisionEnter(Collision collision)
    {
        if (collision.collider.name == "Terrain")
        {
            GameManager.instance.GameOver();
            GameManager.instance.lostLogMessage.SetActive(true);
            // Searches the whole scene, so each Rope's line is hidden, not only the ropes tied to
            // this log.
            var ropes = GameObject.FindObjectsOfType<Rope>();
            foreach (Rope rope in ropes)
            {
                rope.lr.enabled = false;
            }
          
        }
    }
}
