/*
 * Enables the call button only when the player has at least 200 gold; PayForRescue deducts those
 * 200.
 */
using UnityEngine;
using UnityEngine.UI;

public class RescueLogic : MonoBehaviour {

	public Button callButton;

	private void OnEnable()
	{
		callButton.interactable = PlayerData.Gold >= 200;
	}

	public void PayForRescue()
	{
		PlayerData.Gold -= 200;
	}
}
