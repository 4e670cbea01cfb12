// The host's part of what Unity does while the game runs: the player's clicks and drags, the physics
// contacts (no simulation: the host says which colliders touch), frames, and what the screen shows.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Host
{
    // A click reaches a button that is shown, enabled and interactable. As in Unity, the event system
    // logs an exception of a click's listener and the game goes on.
    public static bool Click(Button button)
    {
        if (!button.isActiveAndEnabled || !button.interactable)
            return false;
        try
        {
            button.onClick.Invoke();
        }
        catch (System.Exception e)
        {
            Debug.LogError(e);
        }
        return true;
    }

    public static void Touch(Collider a, Collider b)
    {
        Contact(a, b, "Enter");
    }

    public static void Stay(Collider a, Collider b)
    {
        Contact(a, b, "Stay");
    }

    public static void Leave(Collider a, Collider b)
    {
        Contact(a, b, "Exit");
    }

    // Unity sends contacts only between enabled colliders on active objects, to both sides:
    // trigger messages when either is a trigger, collision messages otherwise.
    static void Contact(Collider a, Collider b, string phase)
    {
        if (!a.enabled || !b.enabled || !a.gameObject.activeInHierarchy || !b.gameObject.activeInHierarchy)
            return;
        if (a.isTrigger || b.isTrigger)
        {
            a.gameObject.SendMessage("OnTrigger" + phase, b);
            b.gameObject.SendMessage("OnTrigger" + phase, a);
        }
        else
        {
            a.gameObject.SendMessage("OnCollision" + phase, new Collision(b));
            b.gameObject.SendMessage("OnCollision" + phase, new Collision(a));
        }
    }

    public static void Drag(MonoBehaviour target, Vector2 from, Vector2 to)
    {
        ((IBeginDragHandler)target).OnBeginDrag(new PointerEventData(null) { position = from });
        ((IDragHandler)target).OnDrag(new PointerEventData(null) { position = to });
    }

    public static void Release(MonoBehaviour target, Vector2 at)
    {
        ((IPointerUpHandler)target).OnPointerUp(new PointerEventData(null) { position = at });
    }

    public static void Run(float seconds)
    {
        Engine.Run(seconds);
    }

    // The texts on screen: every shown, non-empty UI text.
    public static List<string> Screen()
    {
        return Object.FindObjectsOfType<Text>().Where(t => t.enabled && t.text != "").Select(t => t.text).ToList();
    }
}
