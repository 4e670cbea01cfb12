/*
 * Makes a floating on-screen joystick: it is hidden until a drag begins, then moved to the touch
 * point and shown. Drag and release events are passed on to the inner Joystick component, and on
 * release both images are hidden again. The joystick only appears while the player character's
 * object is active.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityStandardAssets.CrossPlatformInput;
using UnityEngine.UI;

public class JoystickDraw : MonoBehaviour, IDragHandler, IPointerUpHandler, IBeginDragHandler
{
    private Joystick _joystick;
    private Transform _joystickTransform;
    private Image _joystickImage;
    private Image _backImage;

    private void Start()
    {
        // The knob is the first Joystick found on this object or its children, and its background
        // is a child named "Back"; both images are hidden until a drag begins.
        _joystick = GetComponentInChildren<Joystick>();
        _joystickTransform = _joystick.transform;
        _joystickImage = _joystickTransform.GetComponent<Image>();
        _backImage = transform.Find("Back").GetComponent<Image>();
        _joystickImage.enabled = false;
        _backImage.enabled = false;
    }

    void IBeginDragHandler.OnBeginDrag(PointerEventData eventData)
    {
        // If the player character is inactive the joystick stays hidden, but OnDrag and
        // OnPointerUp still pass events to it.
        if (GameManager.instance.playerPerson.gameObject.activeSelf)
        {
            _joystickTransform.position = eventData.position;
            // Called after the move, so the joystick's Start runs with the knob already at the
            // touch point.
            _joystick.Start();
            _joystickImage.enabled = true;
            _backImage.enabled = true;
        }
    }

    void IDragHandler.OnDrag(PointerEventData eventData)
    {
        _joystick.OnDrag(eventData);
    }

    /// <summary>
    /// Hides both images on release, whether or not they were shown.
    /// </summary>
    void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
    {
        _joystick.OnPointerUp(eventData);
        _joystickImage.enabled = false;
        _backImage.enabled = false;
    }
}
