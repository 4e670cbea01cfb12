using UnityEngine;

public class Log : MonoBehaviour
{
    private void OnCollisionEnter(Collision collision)
    {
        if (collision.collider.name == "Terrain")
        {
            GameManager.instance.GameOver();
            GameManager.instance.lostLogMessage.SetActive(true);
            var logs = GameObject.FindObjectsOfType<Rope>();
            foreach (Rope log in logs)
            {
                log.lr.enabled = false;
            }
          
        }
    }
}
