/*
 * Offers a purchase dialog when the player walks into the trigger of a field that has not been
 * bought. On acceptance it marks the field bought, charges the price and turns on the field's
 * workers. Start subscribes ShowDialog to the PlayerTrigger's PlayerEntered event but leaves the
 * trigger switched off. CheckIfFieldBought then waits one frame and either switches the trigger
 * back on or, for a field that is already bought, turns the workers on and deactivates this
 * object. ShowDialog pauses the game, and both button callbacks resume it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows DialogMessage when Farmer (Player GameObject) goes to a field that is not bought yet.
/// </summary>
[RequireComponent(typeof(PlayerTrigger))]
public class BuyFieldDialog : MonoBehaviour
{
    /// <summary>
    /// Gold price, compared against PlayerData.Gold to enable the accept button and subtracted when
    /// the player accepts.
    /// </summary>
    [SerializeField] private int fieldPrice;
    [SerializeField] private string message;
    [SerializeField] private Field field;
    /// <summary>
    /// These worker dialogs are hidden while the field is for sale and shown once it has been
    /// bought.
    /// </summary>
    [SerializeField] private WorkerDialog[] workers;

    /// <summary>
    /// DialogMessage in 3D space, not convenient, because need EventSystem to use Buttons, Dropdowns, etc. (canvasdamage/messageobj/background),
    /// instead of using DialogMessage use it's script!
    /// </summary>
    [SerializeField] private DialogMessage dialogMessage;

    /// <summary>
    /// Components to effectively communicate with to Farmer (Player GameObject)
    /// </summary>
    private PlayerTrigger player;
    private GameObject highlight;
    public GameObject[] highlights;
    private bool blockDialog;
    private void Start()
    {
        player = this.gameObject.GetComponent<PlayerTrigger>();
        // The trigger stays off until CheckIfFieldBought has read the bought flag a frame later,
        // so no dialog can open before then.
        player.ActivateTrigger(false);
        SetActiveHighlights(false);

        // When none is assigned in the Inspector, this falls back to the first DialogMessage found
        // in the scene.
        if (dialogMessage == null)
        {
            dialogMessage = FindObjectOfType<DialogMessage>();
        }

        player.PlayerEntered += ShowDialog;
        StartCoroutine(CheckIfFieldBought());
        blockDialog = false;
    }

    private void SetActiveHighlights(bool active)
    {
    }

    private IEnumerator CheckIfFieldBought()
    {
        // Waits one frame before reading field.fieldInfo.bought, so values set in other Start
        // methods during the first frame are already in place.
        yield return null;
        if (field.fieldInfo.bought == false)
        {
            player.ActivateTrigger(true);
            SetActiveHighlights(true);
            SetWorkersActive(false);
        }
        else
        {
            SetWorkersActive(true);
            // A field that is already bought needs no purchase dialog, so this whole object is
            // deactivated.
            this.gameObject.SetActive(false);
        }

        // In task mode, when the current task requires buying a field, the same for-sale setup is
        // applied to an unbought field.
        if (PlayerData.GameRegime == GameRegime.tasks && field.fieldInfo.bought == false)
        {
            if (GameManager.instance.taskController.currentTask.actionRequired == ItemType.FieldBought)
            {
                player.ActivateTrigger(true);
                SetActiveHighlights(true);
                SetWorkersActive(false);
            }
        }
    }

    private void SetWorkersActive(bool active)
    {
        foreach (WorkerDialog w in workers)
        {
            w.gameObject.SetActive(active);
        }
    }

    private void ShowDialog()
    {
        // blockDialog stays true for three seconds after each dialog opens, so entering the
        // trigger again during that time opens nothing.
        if (blockDialog)
        {
            return;
        }
        Debug.Log("Show!!");
        // With Gold 100 and a price of 150, isEnoughMoney is false: the shortage note shows and
        // the accept button is not interactable.
        bool isEnoughMoney = PlayerData.Gold >= fieldPrice;
        if (isEnoughMoney)
        {
            dialogMessage.ShowMoneyMessage(false);
        }
        else
        {
            dialogMessage.ShowMoneyMessage(true);
        }

        // This Pause is matched by a Play in both the deny callback and the accept callback.
        GameManager.instance.Pause();
        dialogMessage.ShowMessage(message,
        () =>
        {
            GameManager.instance.Play();
        },
        () =>
        {
            // On accept, the dialog object is hidden and the field and its marker are activated.
            // The field is flagged bought so CheckIfFieldBought deactivates this object next time,
            // and the price is deducted. One FieldBought item is then reported to the task
            // controller.
            this.gameObject.SetActive(false);
            Debug.Log("Accept");
            field.transform.gameObject.SetActive(true);
            field.fieldInfo.bought = true;
            field.marker.SetActive(true);
            PlayerData.Gold -= fieldPrice;
            GameManager.instance.Play();
                SetWorkersActive(true);

                GameManager.instance.taskController.IncrementItem(ItemType.FieldBought, 1);
        },
        true, isEnoughMoney);

        blockDialog = true;
        StartCoroutine(UnblockDialog(3));
    }

    private IEnumerator UnblockDialog(float time)
    {
        yield return new WaitForSeconds(time);
        blockDialog = false;
    }
}
