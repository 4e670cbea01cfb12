/*
 * Ties the game scene together once its objects wake. Awake loads the saved data and takes the
 * current car; Start resets the per-car GUI, initialises both task controllers and, outside Free
 * mode, switches to the car type the current task needs and moves it to the task's start. Exactly
 * one PlayerCar is current at a time, and while it is, PlayerData's static fuel and durability
 * hold its live values, which ChangeCar writes back before switching. The rest shows, hides and
 * rewires the shared buttons, panels and shop, and pauses or resumes through Time.timeScale.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

// Начало игровой сцены: связывает контроллеры, машины и интерфейс.
public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake to the last GameManager awakened.
    /// </summary>
    public static GameManager instance;

    #region references

    public FieldsController fieldsController;
    public TaskController taskController;
    public FreeRideTaskController freeRideTaskController;
    public PopupInfo popupInfo;
    public TextManager textManager;
    public DialogMessage dialogMessage;
    public Shop shop;

    public GameObject commonGUI;
    public GameObject lostLogMessage;
    public GameObject playerPerson;
    public GameObject garagePanel;
    public AudioSource treeBreak;

    public Transform individualPlowGUI;
    public Transform individualSeederGUI;
    public Transform individualSprinklerGUI;
    public Transform individualFertilizerGUI;
    public Transform individualHarvesterGUI;

    public Button fuelButton;
    public Button repairButton;
    public Button sellButton;

    // по одной на каждую машину PlayerData.playerCars, в том же порядке
    public Car[] cars;

    #endregion

    public bool inDirt;

    /// <summary>
    /// Set by TakeCar, not by the inspector: the current car's transform and its PlayerCar entry.
    /// </summary>
    [NonSerialized] public Transform playerTransform;
    [NonSerialized] public PlayerCar currentPlayerCarInfo;

    /// <summary>
    /// CarChanged fires after each ChangeCar; YouLose fires after the lose screen is shown.
    /// </summary>
    public event Action CarChanged;
    public event Action YouLose;

    /// <summary>
    /// Where RescueButton puts the car: its place when it was taken, or the mission's start
    /// position.
    /// </summary>
    private Vector3 rescuePosition;
    private Quaternion rescueRotation;

    #region MONO

    private void Awake()
    {
        instance = this;
        // LoadData must come before TakeCar, which reads playerCars and the current car from it.
        // IndexOf gives -1 when the current car isn't in playerCars, and TakeCar then throws on
        // the array.
        PlayerData.instance.LoadData();
        TakeCar(Array.IndexOf(PlayerData.instance.playerCars, PlayerData.instance.GetCurrentCar()));
    }

    private void Start()
    {
        // Per-car GUI is turned off before the controllers start; only the harvester panel is
        // turned back on, and only for a harvester.
        TurnOffCarsGUI();
        taskController.Init();
        freeRideTaskController.Init();

        if (PlayerData.GameRegime != GameRegime.Free)
        {
            Task task = taskController.currentTask;
            // FindIndex takes the first car of the task's type. If there is none it returns -1,
            // and ChangeCar throws.
            ChangeCar(Array.FindIndex(PlayerData.instance.playerCars, car => car.type == task.carType));
            if (task.startPosition != null)
            {
                playerTransform.position = task.startPosition.position;
                playerTransform.rotation = task.startPosition.rotation;
                // The rescue point moves to the start, so a rescue brings the car back there
                // rather than to where it was parked.
                rescuePosition = playerTransform.position;
                rescueRotation = playerTransform.rotation;
            }
        }
        individualHarvesterGUI.gameObject.SetActive(currentPlayerCarInfo.type == CarType.Harvester);
    }

    #endregion

    #region cars

    private void TakeCar(int index)
    {
        // Every car is cleared before one is marked, so exactly one is current.
        foreach (PlayerCar car in PlayerData.instance.playerCars)
        {
            car.current = false;
        }
        currentPlayerCarInfo = PlayerData.instance.playerCars[index];
        currentPlayerCarInfo.current = true;
        PlayerData.currentCar = index;
        // From here on, PlayerData's static fuel and durability are this car's live values;
        // ChangeCar writes them back before leaving it.
        PlayerData.MaxFuel = currentPlayerCarInfo.MAXTANKVOLUME;
        PlayerData.Fuel = currentPlayerCarInfo.tankVolume;
        PlayerData.MaxDurability = currentPlayerCarInfo.MAXDURABILITY;
        PlayerData.Durability = currentPlayerCarInfo.durability;

        playerTransform = cars[index].view.transform;
        // The rescue point resets to wherever the taken car stands now.
        rescuePosition = playerTransform.position;
        rescueRotation = playerTransform.rotation;
    }

    // кнопки машин в гараже
    public void ChangeCar(int index)
    {
        // Saved before TakeCar overwrites the statics. With 40 fuel in the tractor, switching to a
        // harvester stores 40 in the tractor's tankVolume, then loads the harvester's own value.
        currentPlayerCarInfo.tankVolume = PlayerData.Fuel;
        currentPlayerCarInfo.durability = PlayerData.Durability;
        TakeCar(index);
        individualHarvesterGUI.gameObject.SetActive(currentPlayerCarInfo.type == CarType.Harvester);

        if (CarChanged != null)
            CarChanged();
    }

    public void RescueButton()
    {
        // Only moves the car; the charge is the PayForRescue listener added before this one on the
        // call button.
        playerTransform.position = rescuePosition;
        playerTransform.rotation = rescueRotation;
    }

    #endregion

    #region game

    public void Pause()
    {
        // A time scale of 0 stops scaled time; Play sets it back to 1.
        Time.timeScale = 0f;
    }

    public void Play()
    {
        Time.timeScale = 1f;
    }

    public void GameOver()
    {
        // Pauses, shows the lose screen, then raises YouLose.
        Pause();
        taskController.lose_screen.SetActive(true);

        if (YouLose != null)
            YouLose();
    }

    #endregion

    #region GUI

    // окно без кнопок
    public void ShowWindow(string message)
    {
        dialogMessage.ShowMessage(message);
    }

    public void Popup(string message)
    {
        popupInfo.Show(message);
    }

    public void SetOnTrailersGUI(TraktorInstrumentType type)
    {
        // Cleared first, so at most one panel shows. Two seeder types and two sprinkler types each
        // share a panel, and the container, the harvester and any other type leave all four off.
        SetOffTrailersGUI();
        switch (type)
        {
            case TraktorInstrumentType.Plow:
                individualPlowGUI.gameObject.SetActive(true);
                break;
            case TraktorInstrumentType.Seeder:
            case TraktorInstrumentType.ZGB_Seeder:
                individualSeederGUI.gameObject.SetActive(true);
                break;
            case TraktorInstrumentType.Sprinkler:
            case TraktorInstrumentType.Rapid_Sprinkler:
                individualSprinklerGUI.gameObject.SetActive(true);
                break;
            case TraktorInstrumentType.Fertilizer:
                individualFertilizerGUI.gameObject.SetActive(true);
                break;
            default:
                break;
        }
    }

    public void SetOffTrailersGUI()
    {
        individualPlowGUI.gameObject.SetActive(false);
        individualSeederGUI.gameObject.SetActive(false);
        individualSprinklerGUI.gameObject.SetActive(false);
        individualFertilizerGUI.gameObject.SetActive(false);
    }

    public void TurnOffCarsGUI()
    {
        SetOffTrailersGUI();
        individualHarvesterGUI.gameObject.SetActive(false);
    }

    public void OnBanditLight()
    {
        // Looks the container up through fieldsController and lights its trailer zone.
        fieldsController.GetInstrumentOfType(TraktorInstrumentType.Bandit750_Container).GetComponentInChildren<TrailerZoneChecker>().OnLight();
    }

    public void SetFuelInteractionButton(bool active, string text, UnityAction onClick, bool interactable, bool hideOnClick)
    {
        SetInteractionButton(fuelButton, active, text, onClick, interactable, hideOnClick);
    }

    public void SetRepairInteractionButton(bool active, string text, UnityAction onClick, bool interactable, bool hideOnClick)
    {
        SetInteractionButton(repairButton, active, text, onClick, interactable, hideOnClick);
    }

    private void SetInteractionButton(Button button, bool active, string text, UnityAction onClick, bool interactable, bool hideOnClick)
    {
        // Every call shows or hides the button and clears its runtime listeners, so a callback
        // from an earlier call never stays; an inactive button is left with none.
        button.gameObject.SetActive(active);
        button.interactable = interactable;
        button.onClick.RemoveAllListeners();
        if (!active)
            return;

        // The true argument finds the child Text even while it is inactive. The hide listener is
        // added after onClick, so it runs after it.
        button.GetComponentInChildren<Text>(true).text = text;
        button.onClick.AddListener(onClick);
        if (hideOnClick)
            button.onClick.AddListener(() => button.gameObject.SetActive(false));
    }

    public void SetGarage(bool show)
    {
        garagePanel.SetActive(show);
    }

    public void SetShop(bool show, int store)
    {
        shop.gameObject.SetActive(show);
        // Opening the shop also pauses the game; show false only hides it.
        if (show)
        {
            shop.ShowStore(store);
            Pause();
        }
    }

    public void SetSellButton(bool show, CargoContainer cargo)
    {
        sellButton.gameObject.SetActive(show);
        sellButton.onClick.RemoveAllListeners();
        if (!show)
            return;

        // The cargo is captured and valued at the click, not when the button is shown. Gold is
        // added before the capacity is zeroed, because CountCargoValue is given that same cargo.
        sellButton.onClick.AddListener(() =>
        {
            PlayerData.Gold += fieldsController.CountCargoValue(cargo);
            cargo.ContainerCapacity = 0;
            taskController.Sold++;
            sellButton.gameObject.SetActive(false);
        });
    }

    // разгрузка купленного в магазине на ферме
    public void SetHomeStore(ShopCargo cargo)
    {
        // Both flags are cleared and the counter rises on every call, whatever was bought.
        cargo.SeedsBought = false;
        cargo.FertilizerBought = false;
        taskController.DeliveredToHomeStore++;
    }

    #endregion
}

/// <summary>
/// Serializable, so Unity can hold the cars array in the inspector. view is the car's GameObject,
/// whose transform becomes playerTransform.
/// </summary>
[Serializable]
public class Car
{
    public GameObject view;
}
