/*
 * Turns this object toward target in each LateUpdate, after the frame's movement. It turns
 * smoothly when smooth is set; otherwise it snaps so that its back faces the target.
 */
using UnityEngine;

[AddComponentMenu("Camera-Control/Smooth Look At CS")]
public class SmoothLookAt : MonoBehaviour
{
    public Transform target;
    private Color color;
    public float damping = 6.0f;
    public bool smooth = true;
    public float minDistance = 10f;
    public string property = string.Empty;
    float alpha = 1f;
    Transform _myTransform;
    
    void Awake()
    {
        _myTransform = this.transform;
    }

    void LateUpdate()
    {
        if (target)
        {
            if (smooth)
            {
                Quaternion rotation = Quaternion.LookRotation(target.position - _myTransform.position);
                // Covers a fraction deltaTime times damping of the remaining turn each frame, for
                // example 0.1 at 60 fps with damping 6, so the turn eases out.
                _myTransform.rotation = Quaternion.Slerp(_myTransform.rotation, rotation, Time.deltaTime * damping);
            }

            else
            {
                // FromToRotation from -forward points the local back axis along the direction to
                // the target.
                _myTransform.rotation = Quaternion.FromToRotation(-Vector3.forward,
                                          (target.position - _myTransform.position).normalized);

                float distance = Vector3.Distance(target.position, _myTransform.position);
                // Within minDistance, alpha eases toward 0 at a rate of deltaTime times 2; beyond
                // it, alpha eases back toward 1.
                if (distance < minDistance)
                {
                    alpha = Mathf.Lerp(alpha, 0, Time.deltaTime * 2);
                }
                else
                {
                    alpha = Mathf.Lerp(alpha, 1, Time.deltaTime * 2);
                }
            }
        }
    }
}
