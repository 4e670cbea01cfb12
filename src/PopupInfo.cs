/*
 * Shows a label in white, fades it out, then deactivates its own GameObject; one coroutine runs in
 * scaled time, the other in unscaled time.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class PopupInfo : MonoBehaviour {
	public Text label;
	public float show_time;
	public float flash_time;

	public void Show(string text)
	{
		// A popup already on screen keeps its text, while ShowTimeIndependent always restarts.
		if (gameObject.activeSelf)
			return;
		
		gameObject.SetActive(true);
		StopAllCoroutines();
		label.text = text;
		StartCoroutine("cr_Show");
	}

	public void ShowTimeIndependent(string text)
	{
		gameObject.SetActive(true);
		label.text = text;
		StopAllCoroutines();
		StartCoroutine("cr_ShowTimeIndependent");
	}

	IEnumerator cr_ShowTimeIndependent()
	{
		Color col = Color.white;
		float t = show_time;

		label.color = col;
		yield return null;

		while (t > 0)
		{
			yield return null;
			t -= Time.unscaledDeltaTime;

			// Alpha is t divided by flash_time, so with show_time 3 and flash_time 1 it stays at 1
			// or more until t drops below 1, then fades over the last second.
			col.a = t / flash_time;
			label.color = col;
		}

		gameObject.SetActive(false);
	}

	IEnumerator cr_Show()
	{
		Color col = Color.white;
		float t = show_time;

		label.color = col;
		yield return new WaitForSeconds(show_time);

		while (t > 0)
		{
			yield return null;
			t -= Time.deltaTime;

			col.a = t / flash_time;
			label.color = col;
		}

		gameObject.SetActive(false);
	}
}
