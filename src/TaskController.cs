/*
 * Drives the scripted missions: it picks a Task from the tasks array by the saved mission level,
 * places a trigger sphere and a pointing arrow at the task's zone, and stages the world so the
 * required action is possible. Gameplay code reports actions through IncrementItem, which adds to
 * a counter property whose setter raises ItemIncremented. Init subscribes one handler that
 * compares its task's counter with quantityActionRequired and raises MissionCompleted once the
 * target is met. Init must run before counting matters, since it calls SetMission and wires that
 * handler. The staging coroutines write to PlayerData, trailers and the fields controller one
 * frame after Init.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

/// <summary>
/// SetMission enables, disables and resizes the SphereCollider it fetches with GetComponent, so one
/// must always be present; Unity adds it when the script is attached.
/// </summary>
[RequireComponent (typeof(SphereCollider))]
public class TaskController : MonoBehaviour
{
    public WinScreen win_screen;
    public GameObject lose_screen;
    public TextManager textManager;
    public TextManager textManagerCareerRegime;
    public GameObject gameGUI;
    public Transform arrow;
    public GameObject[] logginTruckLogsContainers;
    /// <summary>
    /// True while the player is inside the task zone, as set by the trigger callbacks; SetMission
    /// forces it true when the task has no zone (radius 0).
    /// </summary>
    public bool correct_zone = false;
    public Task[] tasks;
    public Task currentTask;
    /// <summary>
    /// Raised by the handler that Init subscribes once the required counter reaches its target, and
    /// directly by CompleteMission.
    /// </summary>
    public System.Action MissionCompleted;
    /// <summary>
    /// Raised by every counter setter with that counter's ItemType; the completion handler ignores
    /// the argument and rechecks its own counter on any change.
    /// </summary>
    public System.Action<ItemType> ItemIncremented;
    private int ID;
    /// <summary>
    /// Scratch copy of the arrow's Euler angles; eulerAngles returns a struct copy, so it must be
    /// edited and written back.
    /// </summary>
    private Vector3 tmpVect3;
    #region
    /// <summary>
    /// Each counter below pairs a backing field with a property whose setter stores the value and
    /// then raises ItemIncremented, even when the value is unchanged, so writing any counter
    /// re-runs the completion check.
    /// </summary>
    private int _harvested;
    public int Harvested
    {
        get { return _harvested; }
        set
        {
            _harvested = value;

            if (ItemIncremented != null)
                ItemIncremented(ItemType.Harvest);

        }
    }
    private int _plowed;
    public int Plowed
    {
        get { return _plowed; }
        set {
            _plowed = value;

            if (ItemIncremented != null)
                ItemIncremented(ItemType.Plowed);
        }
    }
    private int _seedsBought;
    public int SeedsBought
    {
        get { return _seedsBought; }
        set {
            _seedsBought = value;

            if (ItemIncremented != null)
                ItemIncremented(ItemType.SeedsBought);
        }
    }
    private int _sowed;
    public int Sowed
    {
        get { return _sowed; }
        set {
            _sowed = value;

            if (ItemIncremented != null)
                ItemIncremented(ItemType.Sow);
        }
    }
    private int _watered;
    public int Watered
    {
        get { return _watered; }
        set
        {
            _watered = value;

            if (ItemIncremented != null)
                ItemIncremented(ItemType.Watered);
        }
    }
    private int _fertilizerBought;
    public int FertilizerBought
    {
        get { return _fertilizerBought; }
        set
        {
            _fertilizerBought = value;

            if (ItemIncremented != null)
                ItemIncremented(ItemType.FertilizerBought);
        }
    }
    private int _watherBought;
    public int WatherBought
    {
        get { return _watherBought; }
        set
        {
            _watherBought = value;

            if (ItemIncremented != null)
                ItemIncremented(ItemType.WatherBought);
        }
    }
    private int _fertilized;
    public int Fertilized
    {
        get { return _fertilized; }
        set
        {
            _fertilized = value;

            if (ItemIncremented != null)
                ItemIncremented(ItemType.Fertilized);
        }
    }
    private int _loadedInContainer;
    public int LoadedInContainer
    {
        get { return _loadedInContainer; }
        set
        {
            _loadedInContainer = value;

            if (ItemIncremented != null)
                ItemIncremented(ItemType.LoadedInContainer);
        }
    }
    private int _sold;
    public int Sold
    {
        get { return _sold; }
        set
        {
            _sold = value;

            if (ItemIncremented != null)
                ItemIncremented(ItemType.Sold);
        }
    }
    private int _refueled;
    public int Refueled
    {
        get { return _refueled; }
        set
        {
            _refueled = value;

            // The raised ItemType does not always match the property name: Refueled raises Refuel,
            // Sowed raises Sow and Harvested raises Harvest.
            if (ItemIncremented != null)
                ItemIncremented(ItemType.Refuel);
        }
    }
    private int _repaired;
    public int Repaired
    {
        get { return _repaired; }
        set
        {
            _repaired = value;

            if (ItemIncremented != null)
                ItemIncremented(ItemType.Repaired);
        }
    }
    private int _deliveredToHomeStore;
    public int DeliveredToHomeStore
    {
        get { return _deliveredToHomeStore; }
        set
        {
            _deliveredToHomeStore = value;

            if (ItemIncremented != null)
                ItemIncremented(ItemType.DeliveredToHomeStore);
        }
    }
    private int _fieldBought;

    public int FieldBought
    {
        get { return _fieldBought; }
        set
        {
            _fieldBought = value;

            if (ItemIncremented != null)
                ItemIncremented(ItemType.FieldBought);
        }
    }
    private int _workerHired;
    public int WorkerHired
    {
        get { return _workerHired; }
        set
        {
            _workerHired = value;

            if (ItemIncremented != null)
                ItemIncremented(ItemType.WorkerHired);
        }
    }
    #endregion
    // выполняется один раз, в начале игры
    public void Init()
    {
        // In free mode no task is loaded and no completion handler is added, so counters still
        // change but nothing here reacts to them.
        if (PlayerData.GameRegime == GameRegime.Free)
            return;
        // missionLevel is used directly as an index into tasks, so it must lie between 0 and
        // tasks.Length - 1 or this throws.
        SetMission(PlayerData.missionLevel);

        // The arrow coroutine runs only for tasks with both a zone transform and a nonzero radius;
        // it ends on its own if the radius later becomes 0.
        if (currentTask.position != null && currentTask.radius != 0f)
            StartCoroutine(CrUpdateArrow());


        #region
        // Exactly one branch matches actionRequired; each may stage the world, then subscribes a
        // handler. Example: Harvest with quantityActionRequired 5; IncrementItem(Harvest, 3)
        // leaves 3 and nothing happens, then IncrementItem(Harvest, 2) reaches 5 and
        // MissionCompleted fires. The handler stays subscribed, so it fires again on every later
        // counter change while the count stays at or above 5.
        if (currentTask.actionRequired == ItemType.Harvest)
        {
            ItemIncremented += (c =>
            {

                if (_harvested >= currentTask.quantityActionRequired)
                {
                    if (MissionCompleted != null)
                        MissionCompleted();
                }
            });

        }

       else if (currentTask.actionRequired == ItemType.Plowed)
        {
            // Every field cell becomes raw wheat and the fields are set to need the plow, so
            // plowing starts from scratch.
            StartCoroutine(ChangeFieldStateTo(FieldState.Raw, TraktorInstrumentType.Plow));
            ItemIncremented += (c =>
            {
                if (_plowed >= currentTask.quantityActionRequired)
                {
                    if (MissionCompleted != null)
                        MissionCompleted();
                }
            });
        }

        else if (currentTask.actionRequired == ItemType.SeedsBought)
        {
            // Seeders are emptied and 2000 gold is granted, so the player has to buy seeds and can
            // afford them.
            StartCoroutine(SetSeedsCount(0));
            StartCoroutine(GiveGoldForShopping());
            ItemIncremented += (c =>
            {

                if (_seedsBought >= currentTask.quantityActionRequired)
                {
                    if (MissionCompleted != null)
                        MissionCompleted();
                }
            });
        }

        else if (currentTask.actionRequired == ItemType.Sow)
        {
            // Fields start plowed and seeders are loaded with 3000, so sowing is the only step
            // left.
            StartCoroutine(ChangeFieldStateTo(FieldState.Plowed, TraktorInstrumentType.Seeder));
            StartCoroutine(SetSeedsCount(3000));
            ItemIncremented += (c =>
            {

                if (_sowed >= currentTask.quantityActionRequired)
                {
                    if (MissionCompleted != null)
                        MissionCompleted();
                }
            });
        }

        else if (currentTask.actionRequired == ItemType.Watered)
        {
            // Fields start seeded and need the sprinkler, so watering is the next step.
            StartCoroutine(ChangeFieldStateTo(FieldState.Seeded, TraktorInstrumentType.Sprinkler));
            ItemIncremented += (c =>
            {

                if (_watered >= currentTask.quantityActionRequired)
                {
                    if (MissionCompleted != null)
                        MissionCompleted();
                }
            });
        }

        else if (currentTask.actionRequired == ItemType.FertilizerBought)
        {
            // Fertilizer trailers are emptied and gold is granted, so buying fertilizer is both
            // needed and affordable.
            StartCoroutine(MakeFertilizerEmpty(0));
            StartCoroutine(GiveGoldForShopping());
            
            ItemIncremented += (c =>
            {

                if (_fertilizerBought >= currentTask.quantityActionRequired)
                {

                    if (MissionCompleted != null)
                        MissionCompleted();
                }
            });
        }

        else if (currentTask.actionRequired == ItemType.WatherBought)
        {
            // Only gold is granted; nothing else is staged for this task.
            StartCoroutine(GiveGoldForShopping());

            ItemIncremented += (c =>
            {

                if (_watherBought >= currentTask.quantityActionRequired)
                {

                    if (MissionCompleted != null)
                        MissionCompleted();
                }
            });
        }

        else if (currentTask.actionRequired == ItemType.Fertilized)
        {
            // With 3000, MakeFertilizerEmpty loads fertilizer trailers to 3000, and the fields are
            // set wet, so fertilizing is the next step.
            StartCoroutine(MakeFertilizerEmpty(3000));
            StartCoroutine(ChangeFieldStateTo(FieldState.Wet, TraktorInstrumentType.Fertilizer));
            ItemIncremented += (c =>
            {

                if (_fertilized >= currentTask.quantityActionRequired)
                {

                    if (MissionCompleted != null)
                        MissionCompleted();
                }
            });
        }

        else if (currentTask.actionRequired == ItemType.LoadedInContainer)
        {
            // Fields are ready to harvest and need the harvester, so harvesting can feed the
            // container.
            StartCoroutine(ChangeFieldStateTo(FieldState.ReadyToBeHarvested, TraktorInstrumentType.Harvester));

            ItemIncremented += (c =>
            {

                if (_loadedInContainer >= currentTask.quantityActionRequired)
                {

                    if (MissionCompleted != null)
                        MissionCompleted();
                }
            });
        }

        else if (currentTask.actionRequired == ItemType.Sold)
        {
            // Cargo containers are prefilled so there is something to sell.
            StartCoroutine(MakeTrailerFullOfCargo());
            ItemIncremented += (c =>
            {

                if (_sold >= currentTask.quantityActionRequired)
                {

                    if (MissionCompleted != null)
                        MissionCompleted();
                }
            });
        }

        else if (currentTask.actionRequired == ItemType.Refuel)
        {
            // Fuel drops to 20, which leaves refueling to do.
            StartCoroutine(MakeTankEmpty());
            ItemIncremented += (c =>
            {

                if (_refueled >= currentTask.quantityActionRequired)
                {

                    if (MissionCompleted != null)
                        MissionCompleted();
                }
            });
        }

        else if (currentTask.actionRequired == ItemType.Repaired)
        {
            // Durability drops to 20, which leaves a repair to do.
            StartCoroutine(MakeCarBroken());
            ItemIncremented += (c =>
            {

                if (_repaired >= currentTask.quantityActionRequired)
                {

                    if (MissionCompleted != null)
                        MissionCompleted();
                }
            });
        }
        else if (currentTask.actionRequired == ItemType.DeliveredToHomeStore)
        {
            // No staging here; the handler only counts deliveries.
            ItemIncremented += (c =>
            {

                if (_deliveredToHomeStore >= currentTask.quantityActionRequired)
                {

                    if (MissionCompleted != null)
                        MissionCompleted();
                }
            });

        }
        else if (currentTask.actionRequired == ItemType.FieldBought)
        {
            // A large grant of 200000 gold lets the player afford the purchase.
            StartCoroutine(GiveGoldForPurchases());

            ItemIncremented +=  (c =>
            {

                if (_fieldBought >= currentTask.quantityActionRequired)
                {
                    // The balance is zeroed on completion, which takes back the grant and also
                    // wipes any gold the player already had.
                    PlayerData.Gold = 0;
                    if (MissionCompleted != null)
                        MissionCompleted();
                }
            });
        }
        else if (currentTask.actionRequired == ItemType.WorkerHired)
        {
            StartCoroutine(GiveGoldForPurchases());
            ItemIncremented += (c =>
            {

                if (_workerHired >= currentTask.quantityActionRequired)
                {
                    PlayerData.Gold = 0;
                    if (MissionCompleted != null)
                        MissionCompleted();
                }
            });
        }
        #endregion

        }
    #region Actions
    IEnumerator GiveGoldForPurchases()
    {
        // Each staging coroutine waits one frame before writing, so the change lands after the
        // rest of the current frame's setup code.
        yield return null;
        // Adds to the balance rather than setting it, so existing gold is kept.
        PlayerData.Gold += 200000;
    }

    IEnumerator GiveGoldForShopping()
    {
        yield return null;
        PlayerData.Gold += 2000;
    }

    IEnumerator MakeCarBroken()
    {
        yield return null;
        PlayerData.Durability = 20f;
    }

    IEnumerator ChangeFieldStateTo(FieldState state, TraktorInstrumentType type)
    {
        yield return null;
        // Every cell gets the given state with a wheat crop, then the fields are told which
        // instrument works them.
        GameManager.instance.fieldsController.SetAllCellsTo(state, Agriculture.Wheat);
        GameManager.instance.fieldsController.SetFieldRequirement(type);
    }

    IEnumerator MakeTankEmpty()
    {
        yield return null;
        PlayerData.Fuel = 20f;
    }

    IEnumerator MakeTrailerFullOfCargo()
    {
        yield return null;
        // Every CargoContainer found in the scene at that moment is set to 2500.
        CargoContainer[] containers = FindObjectsOfType<CargoContainer>();
        foreach (var cont in containers)
        {
            cont.ContainerCapacity = 2500;
        }
    }

    IEnumerator MakeFertilizerEmpty(int capacity)
    {
        yield return null;
        // Only trailers of the fertilizer type are changed; all others keep their capacity.
        foreach (PlayerTrailer trailer in PlayerData.instance.playerTrailers)
        {
            if (trailer.type == TraktorInstrumentType.Fertilizer)
                trailer.Capacity = capacity;
        }
    }

    IEnumerator SetSeedsCount(int capacity)
    {
        yield return null;
        foreach (PlayerTrailer trailer in PlayerData.instance.playerTrailers)
        {
            // Both seeder types are covered, so either attached seeder gets the new capacity.
            if (trailer.type == TraktorInstrumentType.Seeder || trailer.type == TraktorInstrumentType.ZGB_Seeder)
                trailer.Capacity = capacity;
        }
    }
    #endregion

    /// <summary>
    /// Moves this object, so the trigger sphere and the arrow's target both follow the new
    /// position.
    /// </summary>
    public void SetNewTarget(Transform target)
    {
        transform.position = target.position;
    }

    /// <summary>
    /// Each frame the arrow turns toward this object, then its pitch is forced to 60 degrees so
    /// only the heading follows the target.
    /// </summary>
    IEnumerator CrUpdateArrow()
    {
        while (currentTask.radius != 0f)
        {
            arrow.LookAt(transform);
            tmpVect3 = arrow.eulerAngles;
            tmpVect3.x = 60;
            arrow.eulerAngles = tmpVect3;
            yield return null;
        }
    }

    /// <summary>
    /// Activation runs before deactivation, so an object listed in both sets ends up inactive; a
    /// null set is skipped.
    /// </summary>
    void SetObjects(Task task)
    {
        if (task.setObjectsActiveForTask != null)
        {
            foreach (GameObject obj in task.setObjectsActiveForTask.objects)
            {
                obj.SetActive(true);
            }
        }

        if (task.setObjectsInactiveForTask != null)
        {
            foreach (GameObject obj in task.setObjectsInactiveForTask.objects)
            {
                obj.SetActive(false);
            }
        }
    }

    public void UseArrow()
    {
        // Started by name so that StopUseArrow can stop it by the same string; stopping it that
        // way skips the final hide, so the arrow keeps its last state.
        StartCoroutine("SetUpArrow");
    }

    public void StopUseArrow()
    {
        StopCoroutine("SetUpArrow");
    }

    IEnumerator SetUpArrow()
    {
        // Follows the free-ride controller's current task instead of this controller's task; the
        // loop ends when there is no task or its radius is 0, and then the arrow is hidden.
        while (GameManager.instance.freeRideTaskController.CurrentTask != null && GameManager.instance.freeRideTaskController.CurrentTask.radius != 0f)
        {
            arrow.gameObject.SetActive(true);
            arrow.LookAt(GameManager.instance.freeRideTaskController.transform);
            tmpVect3 = arrow.eulerAngles;
            tmpVect3.x = 60;
            arrow.eulerAngles = tmpVect3;
            yield return null;
        }
        arrow.gameObject.SetActive(false);
    }

    public void SetMission(int id)
    {
        currentTask = tasks[id];
        ID = id;
        // A radius of 0 means the task has no zone: the trigger is disabled and the player counts
        // as already in place.
        if (currentTask.radius == 0f)
        {
            GetComponent<SphereCollider>().enabled = false;
            correct_zone = true;
            if (arrow != null)
                arrow.gameObject.SetActive(false);
        }
        else
        {
            GetComponent<SphereCollider>().enabled = true;
            arrow.gameObject.SetActive(true);
            // Without a position transform the zone stays where it was and only its radius
            // changes.
            if (currentTask.position != null)
                transform.position = currentTask.position.position;
            GetComponent<SphereCollider>().radius = currentTask.radius;
            correct_zone = false;
        }

        // On mission 1 in career mode before the tutorial is done, the description is deferred
        // until TutorialComplitedEvent fires; each such call adds another handler to that event.
        if (PlayerData.missionLevel == 1 && PlayerData.tutorialCompleted == 0 && (PlayerData.GameRegime == GameRegime.Career))
        {
            PlayerData.TutorialComplitedEvent += () =>
    {
        // Turns literal backslash-n sequences typed into the description into real line breaks.
        textManagerCareerRegime.ShowText(currentTask.description.Replace("\\n", "\n"));
    };
        }
        else if (PlayerData.GameRegime == GameRegime.Free)
            textManager.ShowText(currentTask.description.Replace("\\n", "\n"));
        else
            textManagerCareerRegime.ShowText(currentTask.description.Replace("\\n", "\n"));

        // The task's object sets are applied after the zone and text are set up.
        SetObjects(currentTask);
    }

    public void AddGold(int reward)
    {
        PlayerData.Gold = PlayerData.Gold + reward;
    }

    void OnTriggerEnter(Collider col)
    {
        // Only a collider tagged Player marks the zone as reached and hides the arrow; leaving
        // shows the arrow again.
        if (col.tag == "Player")
        {
            correct_zone = true;
            arrow.gameObject.SetActive(false);
        }
    }

    void OnTriggerExit(Collider col)
    {
        if (col.tag == "Player")
        {
            correct_zone = false;
            arrow.gameObject.SetActive(true);
        }
    }

    void OnDrawGizmos()
    {
        Gizmos.color = new Color(1f, 0f, 0f, 0.5f);
        // Editor-only view of the zone as a half-transparent red sphere of the task radius.
        Gizmos.DrawSphere(transform.position, currentTask.radius);
    }

    public void CompleteMission()
    {
        // Listeners are notified before progress is saved and the win screen is shown.
        MissionCompleted();
        // The next level unlocks only when the player is on their highest level and below 30.
        // Example: missionLevel 5 with highestLevel 5 gives 6 and saves; replaying 3 with highest
        // 5 changes nothing.
        if ((PlayerData.missionLevel == PlayerData.highestLevel) && PlayerData.missionLevel < 30)
        {
            PlayerData.highestLevel += 1;
            PlayerData.instance.SaveData();
        }

        AudioManager.instance.PlaySound("win");
        GameManager.instance.TurnOffCarsGUI();
        GameManager.instance.commonGUI.SetActive(false);
        // The win screen receives the task's reward value.
        win_screen.Show(currentTask.reward);
    }

    // используется для сброса счетчиков при начале нового задания
    public void ResetTaskCounters()
    {
        // Each assignment goes through a setter, so ItemIncremented fires once per counter reset;
        // only these four counters are reset.
        Harvested = 0;
        Sowed = 0;
        SeedsBought = 0;
        Plowed = 0;
    }

    /// <summary>
    /// Routes an action to its counter property; quantity is added as given with no range check, so
    /// a negative value lowers the counter and still fires ItemIncremented.
    /// </summary>
    public void IncrementItem(ItemType item, int quantity = 1)
    {
        switch (item)
        {
            // ItemType.No and any unlisted value change nothing and fire no event.
            case (ItemType.No):
                break;
            case (ItemType.Harvest):
                Harvested += quantity;
                break;
            case (ItemType.Plowed):
                Plowed += quantity;
                break;
            case (ItemType.SeedsBought):
                SeedsBought += quantity;
                break;
            case (ItemType.Sow):
                Sowed += quantity;
                break;
            case (ItemType.Watered):
                Watered += quantity;
                break;
            case (ItemType.FertilizerBought):
                FertilizerBought += quantity;
                break;
            case (ItemType.Fertilized):
                Fertilized += quantity;
                break;
            case (ItemType.LoadedInContainer):
                LoadedInContainer += quantity;
                break;
            case (ItemType.Sold):
                Sold += quantity;
                break;
            case (ItemType.WatherBought):
                WatherBought += quantity;
                break;
            case (ItemType.Refuel):
                Refueled += quantity;
                break;
            case (ItemType.Repaired):
                Repaired += quantity;
                break;
            case (ItemType.DeliveredToHomeStore):
                DeliveredToHomeStore += quantity;
                break;
            case (ItemType.FieldBought):
                FieldBought += quantity;
                break;
            case (ItemType.WorkerHired):
                WorkerHired += quantity;
                break;
            default:
                break;
        }
    }
}

/// <summary>
/// One mission entry edited in the inspector; SetMission reads position, radius, description and
/// the object sets, Init reads actionRequired and quantityActionRequired, and CompleteMission
/// passes reward to the win screen.
/// </summary>
[System.Serializable]
public class Task {

    public Transform position;
    /// <summary>
    /// 0 turns off the zone, its trigger and the arrow for this task.
    /// </summary>
    public float radius;
    public int reward;
    public string special_name;
    [TextAreaAttribute]
    public string description;

    public Transform startPosition;

    public CarType carType;

    public ItemType actionRequired;

    /// <summary>
    /// Target that the required counter must reach or pass, compared with &gt;=.
    /// </summary>
    public int quantityActionRequired;

    /// <summary>
    /// Objects switched on and off by SetObjects when the task is loaded.
    /// </summary>
    public ObjectSet setObjectsActiveForTask;
    public ObjectSet setObjectsInactiveForTask;
    public ObjectSet setObjectsInactiveAfterTask;
    public ObjectSet setObjectsActiveAfterTask;
}

/// <summary>
/// Groups GameObjects so a task can switch them as one batch.
/// </summary>
[System.Serializable]
public class ObjectSet
{
    public GameObject[] objects;
}
