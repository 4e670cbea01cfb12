/*
 * Toggles the seeder's "Active" animator flag from its button and turns it off when the trailer is
 * unplugged. The seeder's trigger collider follows the flag only after a delay that gives the
 * animation time to play.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class SeederController : MonoBehaviour
{
	private Button seedButton;

	private TraktorInstrument seedInstrument;
	private Animator seedAnimator;

	private const string SEEDER_ANIM_STATE = "Active";

	private Collider seedTrigger;

	private void Start()
	{
		seedInstrument = GameManager.instance.fieldsController.GetInstrumentOfType (TraktorInstrumentType.Seeder);
		seedAnimator = seedInstrument.gameObject.GetComponent<Animator> ();

		// If the instrument has several trigger colliders, the last one found is kept.
		foreach (var item in seedInstrument.transform.GetComponents<Collider>()) 
		{
			if (item.isTrigger) {
				seedTrigger = item;
			}
		}

		// The trigger starts disabled, matching the animator flag before any press.
		seedTrigger.enabled = false;

		seedButton = GameManager.instance.individualSeederGUI.Find("SeedButton").GetComponent<Button>();
		seedButton.onClick.AddListener (() => SeederButtonHandler ());

		GameManager.instance.fieldsController.TrailerUnpluged += () => TrailerUnplugedHandler ();
	}

	private void TrailerUnplugedHandler()
	{
		if (seedAnimator.GetBool (SEEDER_ANIM_STATE)) 
		{
			SeederButtonHandler ();
		}
	}

	private void SeederButtonHandler()
	{
		seedAnimator.SetBool (SEEDER_ANIM_STATE, !seedAnimator.GetBool (SEEDER_ANIM_STATE));
		StartCoroutine (SetTrigger ());
	}

	private IEnumerator SetTrigger()
	{
		// After 1.5 s the trigger copies the flag as it is then, so after two quick presses both
		// coroutines apply the final state.
		yield return new WaitForSeconds (1.5f);

		seedTrigger.enabled = seedAnimator.GetBool (SEEDER_ANIM_STATE);
	}
}
