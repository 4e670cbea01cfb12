using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;

public class Timer : MonoBehaviour
{
    public Text timerText;      
    public float residualTime;
    public GameObject timerObj;
    public bool timerActive;
    private bool stop;

    /// <summary>
    /// Parallel to time: time[i] seconds apply to mission levels[i].
    /// </summary>
    public int[] levels;
    public float[] time;
    // время вышло
    public event Action TimeRunOut;
    // выполняется один раз при загрузке сцены
    void Start()
    {
        // таймер скрывается тк не активен
        timerText.gameObject.SetActive(false);
        timerObj.SetActive(false);
        timerActive = false;
        int ind = -1;
        // если уровень с определенным индексом, то показываем таймер и стартуем счет до 0
        for (int i = 0; i < levels.Length; i++)
        {
            // Each matching entry subscribes again, and the last match's time is used.
            if (PlayerData.missionLevel == levels[i])
            {
                ind = i;
                timerText.gameObject.SetActive(true);
                timerObj.SetActive(true);
                timerActive = true;
                TimeRunOut += OnTimeRunOut;
            }
        }
        if (ind != -1)
        {
            StartCountDown(time[ind]);
        }
        // на завершение задания останавливаем таймер
        GameManager.instance.taskController.MissionCompleted += PlayerCompletedMission;
    }

    // обработчик на завершение задания остановка таймера фиксирование что время не вышло
    void PlayerCompletedMission()
    {
        stop = true;
    }

    // если время вышло, то показываем поражение, иначе выключаем таймер
    void OnTimeRunOut()
    {
        // The countdown still reaches zero after completion; stop decides between game over and
        // just hiding.
        if (!stop)
        {
            GameManager.instance.GameOver();
        }
        else
            gameObject.SetActive(false);
    }
    // начальный отсчет
    public void StartCountDown(float seconds)
    {
        residualTime = seconds;
        TimeSpan t = TimeSpan.FromSeconds(residualTime);
        // Only minutes and seconds are shown: 90 gives "01:30", and whole hours are dropped.
        timerText.text = string.Format("{0:D2}:{1:D2}", t.Minutes, t.Seconds);
        StartCoroutine(CountDown());
    }

    IEnumerator CountDown() // отсчитывает врем в сек и обновляет , когда время выйдет вызывает таймр на окончания времени
    {
        // The field is read each tick, so AddTime extends a running countdown. A fractional start
        // such as 2.5 ticks to -0.5, which UpdateText shows as 0.
        while (residualTime > 0)
        {
            yield return new WaitForSeconds(1f);
            residualTime--;
            UpdateText();
        }
        TimeRunOut();
    }

    void UpdateText() // корректирует время 
    {
        if (residualTime < 0)
        {
            residualTime = 0;
        }
        TimeSpan t = TimeSpan.FromSeconds(residualTime);
        timerText.text = string.Format("{0:D2}:{1:D2}", t.Minutes, t.Seconds);
    }
    // добавляет время
    public void AddTime(float amountOfTime)
    {
        residualTime += amountOfTime;
    }
}
