/*
 * Marks an object as a tractor instrument of a given type and caches its joint's connected anchor
 * at Start, which FieldsController restores on plugging. On each enable, a coroutine waits one
 * frame and makes this the current instrument if it has no ConfigurableJoint and sits under the
 * player's transform. BlockInstrumentCr holds the body kinematic for one second and frees it only
 * if the current instrument still has this type.
 */
using System.Collections;
using UnityEngine;

public class TraktorInstrument : MonoBehaviour
{
    public TraktorInstrumentType type;
    [HideInInspector] public Vector3 jointConnectedAnchorSettings;

    void Start()
    {
        ConfigurableJoint thisJoint = this.GetComponent<ConfigurableJoint>();
        if (thisJoint)
        {
            jointConnectedAnchorSettings = thisJoint.connectedAnchor;
        }
    }

    void OnEnable()
    {
        StartCoroutine(ChangeInstrument());
    }

    private void BlockInstrument()
    {
        if (!this.GetComponent<Rigidbody>().isKinematic)
        {
            StartCoroutine(BlockInstrumentCr());
        }
    }

    private System.Collections.IEnumerator BlockInstrumentCr()
    {
        GetComponent<Rigidbody>().isKinematic = true;
        yield return new WaitForSeconds(1.0f);
        if (GameManager.instance.fieldsController.currentInstrument.type == this.type)
        {
            GetComponent<Rigidbody>().isKinematic = false;
        }
    }

    System.Collections.IEnumerator ChangeInstrument()
    {
        yield return null;
        if (this.GetComponent<ConfigurableJoint>() == null && transform.IsChildOf(GameManager.instance.playerTransform))
        {
            GameManager.instance.fieldsController.ChangeInstrument(type);
        }
    }
}
