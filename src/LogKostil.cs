/*
 * Adds physics to a set of logs only after their vehicle has been coupled for a while, and removes
 * it again when the vehicle is decoupled. FixedUpdate reads the CarEvacuation state on the same
 * object, counts fixed time while coupled and uses a flag so the rigidbodies are added and removed
 * just once each cycle.
 */
using UnityEngine;

public class LogKostil : MonoBehaviour
{
    /// <summary>
    /// Taken from this object in Start; if it is absent, FixedUpdate does nothing.
    /// </summary>
    CarEvacuation carEvacuation;

    public GameObject[] logGameobjects;

    bool logsWithRigidbody;

    float timerForRBEnabling;

    void Start()
    {
        logsWithRigidbody = false;

        carEvacuation = GetComponent<CarEvacuation>();

        timerForRBEnabling = 0;
    }

    void FixedUpdate()
    {
        if (carEvacuation && carEvacuation.State == EvacuationState.Coupled)
        {
            // The timer keeps running while coupled, even after the rigidbodies exist, and is
            // reset only on decoupling.
            timerForRBEnabling += Time.fixedDeltaTime;

            // With a fixed step of 0.02 s the rigidbodies appear after about 150 coupled steps,
            // that is just over 3 seconds.
            if (!logsWithRigidbody && timerForRBEnabling > 3)
            {
                logsWithRigidbody = true;

                foreach (var g in logGameobjects)
                {
                    // AddComponent is used with no check, so each log object must not already have
                    // a Rigidbody when this runs.
                    Rigidbody r = g.AddComponent<Rigidbody>();
                    r.mass = 300;
                    r.drag = 1.76f;
                    r.angularDrag = 0.05f;
                    r.useGravity = true;
                    r.isKinematic = false;
                    r.interpolation = RigidbodyInterpolation.Interpolate;
                    r.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
                }
            }
        }
        else if (carEvacuation && carEvacuation.State == EvacuationState.Decoupled)
        {
            timerForRBEnabling = 0;
            if (logsWithRigidbody)
            {
                foreach (var g in logGameobjects)
                {
                    // Destroy takes effect at the end of the frame, so the flag is cleared here
                    // straight away and the objects are not handled twice.
                    Destroy(g.GetComponent<Rigidbody>());
                }

                logsWithRigidbody = false;
            }
        }
    }
}
