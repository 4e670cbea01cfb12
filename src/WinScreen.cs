using UnityEngine;
using UnityEngine.UI;

// Экран победы: показывает награду за миссию и начисляет её.
public class WinScreen : MonoBehaviour
{
    public Text rewardText;

    public void Show(int reward)
    {
        gameObject.SetActive(true);
        rewardText.text = reward.ToString();
        GameManager.instance.taskController.AddGold(reward);
    }
}
