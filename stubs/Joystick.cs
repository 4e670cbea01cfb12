// Stand-in for Standard Assets' UnityStandardAssets.CrossPlatformInput.Joystick: the stick follows a drag
// within its range and goes back to where it started when released. No input axes are fed.
using UnityEngine;
using UnityEngine.EventSystems;

namespace UnityStandardAssets.CrossPlatformInput
{
    public class Joystick : MonoBehaviour
    {
        public int MovementRange = 100;

        Vector3 startPosition;

        public void Start()
        {
            startPosition = transform.position;
        }

        public void OnDrag(PointerEventData data)
        {
            Vector2 offset = Vector2.ClampMagnitude(data.position - (Vector2)startPosition, MovementRange);
            transform.position = startPosition + (Vector3)offset;
        }

        public void OnPointerUp(PointerEventData data)
        {
            transform.position = startPosition;
        }
    }
}
