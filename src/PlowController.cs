/*
 * Toggles the plow's "Active" animator flag from the on-screen plow button, and switches it off
 * when the fields controller reports the trailer was unplugged.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlowController : MonoBehaviour
{
	private Button plowButton;

	private TraktorInstrument plowInstrument;
	private Animator plowAnimation;

	private const string PLOW_ANIM_STATE = "Active";

	private void Start()
	{
		plowInstrument = GameManager.instance.fieldsController.GetInstrumentOfType (TraktorInstrumentType.Plow);
		plowAnimation = plowInstrument.gameObject.GetComponent<Animator> ();

		plowButton = GameManager.instance.individualPlowGUI.Find("PlowButton").GetComponent<Button>();
		plowButton.onClick.AddListener (() => PlowButtonHandler ());

		GameManager.instance.fieldsController.TrailerUnpluged += () => TrailerUnplugedHandler ();
	}

	private void TrailerUnplugedHandler()
	{
		// The flag is flipped only when it is set, so an unplug never turns an idle plow on.
		if (plowAnimation.GetBool (PLOW_ANIM_STATE)) 
		{
			PlowButtonHandler ();
		}
	}

	private void PlowButtonHandler()
	{
		plowAnimation.SetBool (PLOW_ANIM_STATE, !plowAnimation.GetBool (PLOW_ANIM_STATE));
	}
}
