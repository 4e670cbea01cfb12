using UnityEngine;

public class LogKostil : MonoBehaviour
{
    CarEvacuation ce;

    public GameObject[] logGameobjects;

    bool logsWithRigidbody;

    float timerForRBEnabling;

    void Start()
    {
        logsWithRigidbody = false;

        ce = GetComponent<CarEvacuation>();

        timerForRBEnabling = 0;
    }

    void FixedUpdate()
    {
        if (ce && ce.State == EvacuationState.Coupled)
        {
            timerForRBEnabling += Time.fixedDeltaTime;

            if (!logsWithRigidbody && timerForRBEnabling > 3)
            {
                logsWithRigidbody = true;

                foreach (var g in logGameobjects)
                {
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
        else if (ce && ce.State == EvacuationState.Decoupled)
        {
            timerForRBEnabling = 0;
            if (logsWithRigidbody)
            {
                foreach (var g in logGameobjects)
                {
                    Destroy(g.GetComponent<Rigidbody>());
                }

                logsWithRigidbody = false;
            }
        }
    }
}
