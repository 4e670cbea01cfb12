/*
 * Breaks a tree when this trigger touches a collider tagged "Tree". The tree takes its siblings as
 * children, gets a heavy Rigidbody so they fall as one, the winch is closed through its button, a
 * break sound plays, and after five seconds the Rigidbody and the tree's collider are removed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Collider))]
public class ObjectBreaker : MonoBehaviour
{
    const string COLLIDERTAG = "Tree";

    public Button winchButtonClose;

    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == COLLIDERTAG)
        {
            Rigidbody rb = other.gameObject.GetComponent<Rigidbody>();

            // A tree that already has a Rigidbody is already falling, so later contacts during the
            // fall are ignored.
            if (rb != null)
            {
                return;
            }

            other.gameObject.GetComponent<Collider>().enabled = true;

            int siblingIndex = other.gameObject.transform.GetSiblingIndex();
            
            // The loop runs backwards, so moving child i out of the parent never shifts the
            // indices still to be visited.
            for (int i = other.gameObject.transform.parent.GetChildCount() - 1; i >= 0; i--)
            {
                if (siblingIndex != i)
                {
                    Transform t = other.gameObject.transform.parent.GetChild(i);
                    t.SetParent(other.gameObject.transform);
                }
            }

            rb = other.gameObject.AddComponent<Rigidbody>();
            rb.mass = 2000;

            // Runs the close button's listeners as if it had been pressed.
            winchButtonClose.onClick.Invoke();

            GameManager.instance.treeBreak.Play();

            StartCoroutine(Destroy(rb, other.gameObject.GetComponent<Collider>()));
        }
    }

    /// <summary>
    /// Removes the physics after the fall, which leaves the tree where it came to rest.
    /// </summary>
    IEnumerator Destroy(Rigidbody rb, Collider col)
    {
        yield return new WaitForSeconds(5f);
        Destroy(rb);
        Destroy(col);
    }


    private void OnTriggerExit(Collider other)
    {
    }
}
