/*
 * Any collider entering this trigger, tagged or not, calls the GameManager rescue action.
 */
using UnityEngine;

public class ResetCar : MonoBehaviour 
{
	private void OnTriggerEnter(Collider other)
	{
		GameManager.instance.RescueButton();
	}
}
