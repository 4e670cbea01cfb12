/*
 * Starts OpenBarrier when the player enters this trigger and CloseBarrier when the player leaves
 * it. Each coroutine waits one frame and does nothing else.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class OpenCloseBarrier : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            StopCoroutine(CloseBarrier());
            StartCoroutine(OpenBarrier());
        }
    }

    /// <summary>
    /// Yields one frame and ends, with no effect on the scene.
    /// </summary>
    IEnumerator OpenBarrier()
    { 
        yield return null;
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.tag == "Player")
        {
            StopCoroutine(OpenBarrier());
            StartCoroutine(CloseBarrier());
        }
    }

    /// <summary>
    /// Yields one frame and ends, with no effect on the scene.
    /// </summary>
    IEnumerator CloseBarrier()
    {
        yield return null;
    }
}
