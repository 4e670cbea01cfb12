/*
 * Controls one on-screen dialog panel with a text, a shortage note and deny and accept buttons.
 * The ShowMessage overloads set the text, rewire or hide the buttons, and then show the panel. A
 * button click runs the caller's action and then hides the panel.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class DialogMessage : MonoBehaviour
{
    [SerializeField] private GameObject messageGO;
    [SerializeField] private Text messageTextComponent;
    [SerializeField] private Button acceptButton;
    [SerializeField] private Button denyButton;
    [SerializeField] private GameObject moneyMessage;

    /// <summary>
    /// Toggles the not-enough-money note independently of ShowMessage, so callers set it before
    /// showing the dialog.
    /// </summary>
    public void ShowMoneyMessage(bool active)
    {
        moneyMessage.SetActive(active);
    }
    public string MessageText
    {
        set
        {
            messageTextComponent.text = value;
        }
        get
        {
            return messageTextComponent.text;
        }
    }

    /// <summary>
    /// Shows DialogMessage with actions for Buttons.
    /// Both Buttons are interactable.
    /// </summary>
    /// <param name="message"></param>
    /// <param name="onDenyAction"></param>
    /// <param name="onAcceptAction"></param>
    public void ShowMessage(string message,
        UnityAction onDenyAction,
        UnityAction onAcceptAction)
    {
        // Both buttons are made interactable.
        ShowMessage(message, onDenyAction, onAcceptAction, true, true);
    }

    /// <summary>
    /// Shows DialogMessage with actions for Buttons.
    /// </summary>
    /// <param name="message"></param>
    /// <param name="onDenyAction"></param>
    /// <param name="onAcceptAction"></param>
    /// <param name="interractibleDenyButton"></param>
    /// <param name="interractibleAcceptButton"></param>
    public void ShowMessage(string message,
        UnityAction onDenyAction,
        UnityAction onAcceptAction,
        bool interractibleDenyButton,
        bool interractibleAcceptButton)
    {
        MessageText = message;

        denyButton.gameObject.SetActive(true);
        acceptButton.gameObject.SetActive(true);

        denyButton.interactable = interractibleDenyButton;
        acceptButton.interactable = interractibleAcceptButton;

        // The previous dialog's listeners are removed first, so a click never runs an older
        // dialog's action.
        denyButton.onClick.RemoveAllListeners();
        acceptButton.onClick.RemoveAllListeners();

        // The caller's action is added before the hide listener, so it runs first, while the panel
        // is still active.
        denyButton.onClick.AddListener(onDenyAction);
        acceptButton.onClick.AddListener(onAcceptAction);

        denyButton.onClick.AddListener(() => messageGO.SetActive(false));
        acceptButton.onClick.AddListener(() => messageGO.SetActive(false));

        messageGO.SetActive(true);
    }

    /// <summary>
    /// Shows DialogMessage without buttons.
    /// </summary>
    /// <param name="message"></param>
    public void ShowMessage(string message)
    {
        // The buttons are hidden, and this overload adds nothing that closes the panel; it stays
        // open until something else deactivates messageGO.
        MessageText = message;
        denyButton.gameObject.SetActive(false);
        acceptButton.gameObject.SetActive(false);
        messageGO.SetActive(true);
    }
}
