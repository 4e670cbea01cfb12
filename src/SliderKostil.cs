/*
 * Hides the slider's "Fill Area" child while the value is below 0.02 and shows it otherwise. For
 * example, 0.01 hides it and 0.02 shows it.
 */
using UnityEngine;
using UnityEngine.UI;

public class SliderKostil : MonoBehaviour
{
    void OnEnable()
    {
        Transform fillArea = transform.FindChild("Fill Area");
        Slider slider = GetComponent<Slider>();

        slider.onValueChanged.AddListener(val =>
        {
            if (val < 0.02f)
                fillArea.gameObject.SetActive(false);
            else
                fillArea.gameObject.SetActive(true);
        });
    }

    private void OnDisable() {
        Slider slider = GetComponent<Slider>();
        // Removes every onValueChanged listener, not just the one added in OnEnable, so
        // re-enabling doesn't stack handlers.
        slider.onValueChanged.RemoveAllListeners();
    }

}
