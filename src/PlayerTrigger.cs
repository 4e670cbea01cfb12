/*
 * Raises PlayerEntered and PlayerExit when a collider tagged "Player" enters or leaves this
 * object's trigger, and lets other colliders report the same events through the public methods. At
 * start it passes itself to each PlayerTriggerPart on the listed colliders, and ActivateTrigger
 * switches those colliders together.
 */
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class PlayerTrigger : MonoBehaviour
{
	public event System.Action PlayerEntered;
	public event System.Action PlayerExit;

	public Collider[] triggers;

	private const string playerTag = "Player";

	private void Start()
	{
		foreach (var trigger in triggers) 
		{
			var parent = trigger.gameObject.GetComponent<PlayerTriggerPart> ();

			if (parent != null) 
			{
				parent.playerTrigger = this;
			}
		}
	}

	private void OnTriggerEnter(Collider other)
	{
		if (other.tag == playerTag) 
		{
			PlayerEnteredTrigger ();
		}
	}

	private void OnTriggerExit(Collider other)
	{
		if (other.tag == playerTag) 
		{
			if (PlayerExit != null)
				PlayerExit ();
		}
	}

	public void PlayerEnteredTrigger()
	{
		if (PlayerEntered != null)
			PlayerEntered ();
	}

	public void PlayerExitedTrigger()
	{
		if (PlayerExit != null)
			PlayerExit ();
	}

	public void ActivateTrigger(bool activate)
	{
		foreach (var trigger in triggers) 
		{
			trigger.enabled = activate;
		}
	}
}
