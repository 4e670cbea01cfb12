/*
 * Drives the worker dialog panel, made of three text parts, a step icon, a price icon that
 * defaults to coinSprite, a shortage note and deny and accept buttons. ShowMessage fills all of
 * these, rewires the buttons so each runs its action and then hides the panel, and finally shows
 * the panel. Passing false for activeButtons hides both buttons.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class WorkerDialogMessage : MonoBehaviour
{
    [SerializeField] private GameObject messageGO;

    [SerializeField] private Text messageTextComponent1;
    [SerializeField] private Text messageTextComponent2;
    [SerializeField] private Text messageTextComponent3;

    [SerializeField] private Button acceptButton;
    [SerializeField] private Button denyButton;

    [SerializeField] private Image image1;
    [SerializeField] private Image image2;
    [SerializeField] private GameObject moneyMessage;

    public Sprite coinSprite;

    public void ShowMoneyMessage(bool active)
    {
        moneyMessage.SetActive(active);
    }

    /// <summary>
    /// Shows DialogMessage with actions for Buttons. 
    /// Buttons can be deactive.
    /// </summary>
    /// <param name="messageFirstPart"></param>
    /// <param name="messageSecondPart"></param>
    /// <param name="messageThirdPart"></param>
    /// <param name="onDenyAction"></param>
    /// <param name="onAcceptAction"></param>
    /// <param name="interractibleDenyButton"></param>
    /// <param name="interractibleAcceptButton"></param>
    public void ShowMessage(string messageFirstPart,
        string messageSecondPart,
        string messageThirdPart,
        UnityAction onDenyAction,
        UnityAction onAcceptAction,
        bool interractibleDenyButton,
        bool interractibleAcceptButton,
        Sprite icon1 = null,
        Sprite icon2 = null, bool activeButtons = true)
    {
        // Without icon1 the first image is hidden; overrideSprite replaces the displayed sprite
        // while keeping the Image's assigned sprite.
        if (icon1 == null)
        {
            image1.gameObject.SetActive(false);
        }
        else
        {
            image1.gameObject.SetActive(true);
            image1.overrideSprite = icon1;
        }

        // image2 always stays visible and shows coinSprite when no icon2 is given.
        if (icon2 == null)
        {
            image2.overrideSprite = coinSprite;
        }
        else
        {
            image2.overrideSprite = icon2;
        }

        messageTextComponent1.text = messageFirstPart;
        messageTextComponent2.text = messageSecondPart;
        messageTextComponent3.text = messageThirdPart;

        // The buttons are only hidden, so their listeners are still replaced below.
        denyButton.gameObject.SetActive(activeButtons);
        acceptButton.gameObject.SetActive(activeButtons);

        denyButton.interactable = interractibleDenyButton;
        acceptButton.interactable = interractibleAcceptButton;

        // Old listeners are cleared so a click runs only this call's actions: the caller's action
        // first, then the hide.
        denyButton.onClick.RemoveAllListeners();
        acceptButton.onClick.RemoveAllListeners();

        denyButton.onClick.AddListener(onDenyAction);
        acceptButton.onClick.AddListener(onAcceptAction);

        denyButton.onClick.AddListener(() => messageGO.SetActive(false));
        acceptButton.onClick.AddListener(() => messageGO.SetActive(false));

        messageGO.SetActive(true);
    }
}
