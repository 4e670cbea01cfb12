/*
 * Shows a message by activating a UI object and writing into its first child Text; empty or null
 * text, or a missing object, is ignored.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextManager : MonoBehaviour {

    [SerializeField]
    GameObject textObject;

    Text textMessage;

	void Start () {
        textMessage = textObject.GetComponentInChildren<Text>();
	}

    public void ShowText(string text)
    {
        if (string.IsNullOrEmpty(text) || textObject == null)
            return;
        textObject.SetActive(true);
        textObject.GetComponentInChildren<Text>().text = text;
    }
}
