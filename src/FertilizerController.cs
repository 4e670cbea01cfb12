/*
 * Toggles the trigger collider on the fertilizer instrument each time the fertilize button is
 * clicked. Start finds the instrument through the fields controller, switches its trigger collider
 * off and hooks the button; each click starts a coroutine that flips the collider one frame later.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class FertilizerController : MonoBehaviour
{
    Button fertilizerButton;
    TraktorInstrument fertilizerInstrument;
    const string FERTILIZE_ANIM_STATE = "Active";

    Collider fertilizeTrigger;

    void Start()
    {
        fertilizerInstrument = GameManager.instance.fieldsController.GetInstrumentOfType(TraktorInstrumentType.Fertilizer);
        // If the instrument has several trigger colliders, the last one found is kept.
        foreach(var col in fertilizerInstrument.transform.GetComponents<Collider>())
        {
            if (col.isTrigger)
            {
                fertilizeTrigger = col;
            }
        }
        fertilizeTrigger.enabled = false;
        fertilizerButton = GameManager.instance.individualFertilizerGUI.Find("FertilizeButton").GetComponent<Button>();
        fertilizerButton.onClick.AddListener(FertilizerButtonHandler);
    }

    void FertilizerButtonHandler()
    {
        StartCoroutine (SetTrigger());
    }

    private IEnumerator SetTrigger()
    {
        yield return null;

        fertilizeTrigger.enabled = !fertilizeTrigger.enabled;
    }
}
