/*
 * Tracks which tractor instrument is attached, attaches and detaches instruments through their
 * ConfigurableJoint, and turns field work into container levels shown as percentages. Awake
 * gathers fields and instruments, and ChangeInstrument runs Awake itself if the array is still
 * missing. The trailer trigger zones set TraktorNearTrailer, which decides whether the plug/unplug
 * button shows. Plugging picks the nearest instrument and the PlayerData trailer of the same type.
 * Fertilized and Seeded then change that trailer's capacity, while Harvested changes the current
 * car's capacity; each raises FieldChangedByVehicle only for real work, and a count of 0 just
 * refreshes the text.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class FieldsController : MonoBehaviour
{
    [Header("Instruments")] public Button plugUnplugInstrument;

    public Transform[] instrumentTransforms;
    public TraktorInstrumentType type;
    public Text capacityText;

    [HideInInspector] public Terrain terrain;

    [HideInInspector] public TraktorInstrument currentInstrument;
    public Field[] farmFields;

    private bool _traktorNearTrailer;
    /// <summary>
    /// Each blocker is set when its popup is shown and cleared by that popup's coroutine after 10
    /// seconds, so a message repeats at most once per 10 s.
    /// </summary>
    private bool _messageFullHarvesterBlocker;
    private bool _messageEmptySeederBlocker;
    private bool _messageEmptyFertilizerBlocker;

    /// <summary>
    /// Parallel to instrumentTransforms: entry i is the TraktorInstrument on transform i, built in
    /// Awake.
    /// </summary>
    private TraktorInstrument[] _instruments;

    private Text harvesterCapacity;
    private Text fertilizerCapacity;
    private Text seededCapacity;

    /// <summary>
    /// Set on plugging to the PlayerData trailer of the same type and cleared on unplugging; while
    /// it is null, Fertilized and Seeded change no capacity.
    /// </summary>
    private PlayerTrailer _currentTrailer;

    public event Action TrailerPluged;
    public event Action TrailerUnpluged;
    public event Action<TraktorInstrumentType> FieldChangedByVehicle;

    public bool TraktorNearTrailer
    {
        get { return _traktorNearTrailer; }
        // Every assignment, including the repeated ones from a trigger stay, re-checks whether the
        // plug button should show.
        set
        {
            _traktorNearTrailer = value;
            CheckIfPlayerAndTrailerCollinear();
        }
    }
   

    public PlayerTrailer CurrentTrailer
    {
        get
        {
            return _currentTrailer;
        }
    }
    /// <summary>
    /// These wrappers dereference _currentTrailer directly, so callers must first ensure a trailer
    /// is plugged, as Fertilized and Seeded do.
    /// </summary>
    public int CurrentTrailerCapacity
    {
        get
        {
            return _currentTrailer.Capacity;
        }
        set
        {
            _currentTrailer.Capacity = value;
        }
    }

    public int CurrentTrailerMaxCapacity
    {
        get
        {
            return _currentTrailer.MaxCapacity;
        }
        set
        {
            _currentTrailer.MaxCapacity = value;
        }
    }
    //ОТЛАДКА
    public void SetAllCellsTo(FieldState fieldState, Agriculture agriculture = Agriculture.Wheat)
    {
        // Touches only the first two entries of farmFields, so at least two fields must have been
        // found in Awake; the seed is chosen before the state changes.
        foreach (var cell in farmFields[0].fieldCells)
        {
            cell.ChooseSeed(agriculture);
            cell.ChangeStateTo(fieldState);
        }
        foreach (var cell in farmFields[1].fieldCells)
        {
            cell.ChooseSeed(agriculture);
            cell.ChangeStateTo(fieldState);
        }
    }
    //ОТЛАДКА
    public void SetAllCellsTo(string fieldName, FieldState fieldState, Agriculture agriculture = Agriculture.Wheat)
    {
        // LINQ First throws if no field has this name.
        var field = farmFields.First(i => i.fieldInfo.fieldName == fieldName);
       
            foreach (var cell in field.fieldCells)
            {
                cell.ChooseSeed(agriculture);
                cell.ChangeStateTo(fieldState);
            }
       
       
    }

    public void SetFieldRequirement(TraktorInstrumentType type)
    {
        // Only the first field's requirement changes; TrailerZoneChecker reads this same entry to
        // decide which trailer to highlight.
        farmFields[0].fieldRequiresInstrument = type;
    }

    public TraktorInstrument GetInstrumentOfType(TraktorInstrumentType type)
    {
        return _instruments.FirstOrDefault(i => i.type == type);
    }

    private void Awake()
    {
        _traktorNearTrailer = false;
        // Fields are gathered from the whole scene here, replacing any farmFields set in the
        // Inspector.
        farmFields = FindObjectsOfType<Field>();

        _instruments = new TraktorInstrument[instrumentTransforms.Length];
        for (int i = 0; i < instrumentTransforms.Length; ++i)
        {
            _instruments[i] = instrumentTransforms[i].GetComponent<TraktorInstrument>();
        }

        if (terrain == null)
        {
            terrain = FindObjectOfType<Terrain>();
        }
        ButtonUnplugInstrumentLogic();

        // GameManager.instance and its three GUI transforms must already exist when this Awake
        // runs.
        harvesterCapacity = GameManager.instance.individualHarvesterGUI.Find("ContainerPercentage").GetComponentInChildren<Text>();
        fertilizerCapacity = GameManager.instance.individualFertilizerGUI.Find("ContainerPercentage").GetComponentInChildren<Text>();
        seededCapacity = GameManager.instance.individualSeederGUI.Find("ContainerPercentage").GetComponentInChildren<Text>();

        _messageFullHarvesterBlocker = false;
        _messageEmptyFertilizerBlocker = false;
        _messageEmptySeederBlocker = false;
    }

    private void Start()
    {
        var instrument = GameManager.instance.playerTransform.GetComponentInChildren<TraktorInstrument>();
        // Count 0 updates the harvester percentage without raising FieldChangedByVehicle.
        if (instrument && instrument.type == TraktorInstrumentType.Harvester)
        {
            ChangeInstrument(TraktorInstrumentType.Harvester);
            Harvested(Agriculture.Wheat, 0);
        }

        TrailerPluged += RenewContainerText;
        // On every car change, a harvester car selects the harvester instrument and any other car
        // leaves no current instrument; all three capacity texts are then refreshed.
        GameManager.instance.CarChanged += () =>
        {
            if (GameManager.instance.currentPlayerCarInfo.type == CarType.Harvester)
                ChangeInstrument(TraktorInstrumentType.Harvester);
            else
                currentInstrument = null;

            RenewContainerText();
        };
    }


    /// <summary>
    /// Passing 0 refreshes each text without changing any capacity or raising
    /// FieldChangedByVehicle, because Harvested raises it only for positive counts and the other
    /// two only for negative ones.
    /// </summary>
    private void RenewContainerText()
    {
        Harvested(Agriculture.Wheat, 0);
        Seeded(0);
        Fertilized(0);
    }

    //В зависимости от постройки трактора может менять инструмент
    public void ChangeInstrument(TraktorInstrumentType type)
    {
        // When this is reached before Awake has filled _instruments, Awake runs here first so the
        // lookup below has an array to search.
        if (_instruments == null)
        {
            Awake();
        }
        this.type = type;
        
        // Null when no instrument of this type is in instrumentTransforms.
        currentInstrument = _instruments.FirstOrDefault(i => i.type == type);
    }

    private void ButtonUnplugInstrumentLogic()
    {
        plugUnplugInstrument.onClick.AddListener(UnplugOrPlugInstrument);
    }

    private TraktorInstrument FindClosestInstrument()
    {
        // Linear search by straight-line distance: index 0 is the starting choice, and ties keep
        // the earlier index.
        float minDist = float.MaxValue;
        int minDistIndex = 0;
        Vector3 playerPosition = GameManager.instance.playerTransform.position;
        for (int i = 0; i < instrumentTransforms.Length; i++)
        {
            if (Vector3.Distance(playerPosition, instrumentTransforms[i].position) < minDist)
            {
                minDist = Vector3.Distance(playerPosition, instrumentTransforms[i].position);
                minDistIndex = i;
            }
        }

        return _instruments[minDistIndex];
    }

    public void UnplugOrPlugInstrument()
    {
        // With an instrument attached the button detaches it; otherwise it attaches the instrument
        // nearest the player.
        if (currentInstrument != null)
        {
            TurnAntiSpaceCollider(currentInstrument, true);
            ConfigurableJoint confJoint = currentInstrument.GetComponent<ConfigurableJoint>();
            if (confJoint)
            {
                // Breaking the joint and making the body kinematic leaves the detached instrument
                // fixed where it stands.
                confJoint.connectedBody = null;
                confJoint.autoConfigureConnectedAnchor = false;
                currentInstrument.GetComponent<Rigidbody>().isKinematic = true;
                if (currentInstrument.name.Contains("UF1801"))
                {
                    // An instrument whose name contains UF1801 is also moved down by one world
                    // unit.
                    currentInstrument.gameObject.transform.position -= Vector3.up;
                }
            }

            currentInstrument = null;

            GameManager.instance.SetOffTrailersGUI();
            _currentTrailer = null;
            // Hides the button until TraktorNearTrailer is set again.
            plugUnplugInstrument.gameObject.SetActive(false);

            if (TrailerUnpluged != null)
                TrailerUnpluged();
        }
        else
        {
            currentInstrument = FindClosestInstrument();
           
            // The instrument is turned to the player's rotation before the joint connects, so both
            // face the same way.
            currentInstrument.gameObject.transform.rotation = GameManager.instance.playerTransform.rotation;
            ConfigurableJoint confJoin = currentInstrument.GetComponent<ConfigurableJoint>();
            if (confJoin)
            {
                currentInstrument.gameObject.transform.position = GameManager.instance.playerTransform.Find("TrailerConnectionPoint").position - (GameManager.instance.playerTransform.Find("TrailerConnectionPoint").position - currentInstrument.gameObject.transform.position);
                // The connected anchor is restored from the value the instrument cached at Start.
                // MakeInstrumentNotKinematic receives the player's Rigidbody, so the player's body
                // stays kinematic for 0.5 s after attaching.
                confJoin.connectedBody = GameManager.instance.playerTransform.GetComponent<Rigidbody>();
                GameManager.instance.playerTransform.GetComponent<Rigidbody>().isKinematic = true;
                confJoin.connectedAnchor = currentInstrument.jointConnectedAnchorSettings;
                currentInstrument.GetComponent<Rigidbody>().isKinematic = false;
                StartCoroutine(MakeInstrumentNotKinematic(GameManager.instance.playerTransform.GetComponent<Rigidbody>()));
            }

            type = currentInstrument.type;
            // Null if PlayerData has no trailer of this type; Fertilized and Seeded then only
            // raise their event.
            _currentTrailer = PlayerData.instance.playerTrailers.FirstOrDefault(i => i.type == currentInstrument.type);


            GameManager.instance.SetOnTrailersGUI(type);
            
            // Each instrument needs a child named AnitSpaceCollider with a BoxCollider, looked up
            // by name; it is off while attached and on again after detaching.
            TurnAntiSpaceCollider(currentInstrument, false);
            if (TrailerPluged != null)
                TrailerPluged();
        }
    }

    private void TurnAntiSpaceCollider(TraktorInstrument instrument, bool enable)
    {
        instrument.transform.Find("AnitSpaceCollider").GetComponent<BoxCollider>().enabled = enable;
    }

    private System.Collections.IEnumerator MakeInstrumentNotKinematic(Rigidbody instrumentRigidbody)
    {
        yield return new WaitForSeconds(0.5f);
        instrumentRigidbody.isKinematic = false;
    }

    private void CheckIfPlayerAndTrailerCollinear()
    {
        // While an instrument is attached the button always shows, so it can be detached.
        if (currentInstrument != null)
        {
            plugUnplugInstrument.gameObject.SetActive(true); return;
        }
        TraktorInstrument closest = FindClosestInstrument();
        // Both forward vectors have unit length, so the dot product is the cosine of the angle
        // between them. Above 0.8 means they differ by less than about 36.9 degrees; for example,
        // a 30 degree offset gives about 0.87 and shows the button.
        if (Vector3.Dot(GameManager.instance.playerTransform.forward, closest.transform.forward) > 0.8f)
        {
            plugUnplugInstrument.gameObject.SetActive(true);
        }
        else
        {
            plugUnplugInstrument.gameObject.SetActive(false);
        }
    }


    public void Harvested(Agriculture type = Agriculture.Wheat, int count = 1)
    {
        // Only positive counts are work; Start and RenewContainerText call this with 0 just to
        // refresh the text.
        if (FieldChangedByVehicle != null && count > 0)
        {
            FieldChangedByVehicle(this.type);
        }

        GameManager.instance.currentPlayerCarInfo.Capacity += count;
        // A zero maximum is replaced with 1000 and the text update is skipped for this call, which
        // avoids dividing by zero; afterwards, 250 of 1000 shows 25%.
        if (GameManager.instance.currentPlayerCarInfo.MaxCapacity == 0)
        {
            Debug.LogWarning("CurrentTrailerMaxCapacity равна нулю.");
            GameManager.instance.currentPlayerCarInfo.MaxCapacity = 1000;
        }
        else
        {
            harvesterCapacity.text = (Mathf.RoundToInt(((float)GameManager.instance.currentPlayerCarInfo.Capacity / GameManager.instance.currentPlayerCarInfo.MaxCapacity) * 100)).ToString() + "%";
        }
        // The full popup fires only when capacity equals the maximum exactly and a harvester
        // instrument is attached.
        if (currentInstrument != null && GameManager.instance.currentPlayerCarInfo.Capacity == GameManager.instance.currentPlayerCarInfo.MaxCapacity && !_messageFullHarvesterBlocker && currentInstrument.type == TraktorInstrumentType.Harvester)
        {
            _messageFullHarvesterBlocker = true;
            StartCoroutine(ShowMessageHarvested());
        }
    }

    private System.Collections.IEnumerator ShowMessageHarvested()
    {
        GameManager.instance.popupInfo.Show("Your harvester is Full, drive to the farm trailer and pour out harves");
        GameManager.instance.OnBanditLight();
        yield return new WaitForSeconds(10.0f);
        _messageFullHarvesterBlocker = false;
    }

    private System.Collections.IEnumerator ShowMessageSeeder()
    {
        GameManager.instance.popupInfo.Show("Your seeding machine is empty. Buy some seeds.");
        yield return new WaitForSeconds(10.0f);
        _messageEmptySeederBlocker = false;
    }

    private System.Collections.IEnumerator ShowMessageFertilizer()
    {
        GameManager.instance.popupInfo.Show("Your fertilizer machine is empty. Buy some fertilizers.");
        yield return new WaitForSeconds(10.0f);
        _messageEmptyFertilizerBlocker = false;
    }

    public void Watered()
    {
        if (FieldChangedByVehicle != null)
        {
            FieldChangedByVehicle(type);
        }
    }

    public void Fertilized(int count = -1)
    {
        // Use arrives as a negative count (default -1), lowering the trailer capacity by one;
        // count 0 only refreshes the text.
        if (FieldChangedByVehicle != null && count < 0)
        {
            FieldChangedByVehicle(type);
        }
        if (_currentTrailer == null)
        {
            return;
        }

        CurrentTrailerCapacity += count;

        // As in Harvested, a zero maximum is set to 3000 and the text waits for the next call;
        // otherwise, for example, 1500 of 3000 shows 50%.
        if (CurrentTrailerMaxCapacity == 0)
        {
            Debug.LogWarning("CurrentTrailerMaxCapacity равна нулю.");
            CurrentTrailerMaxCapacity = 3000;
        }
        else
        {
            fertilizerCapacity.text = (Mathf.RoundToInt(100f * CurrentTrailerCapacity / CurrentTrailerMaxCapacity)).ToString() + "%";
        }

        // The empty popup needs capacity of exactly 0 with the fertilizer instrument attached.
        if (CurrentTrailerCapacity == 0 && !_messageEmptyFertilizerBlocker && currentInstrument && currentInstrument.type == TraktorInstrumentType.Fertilizer)
        {
            _messageEmptyFertilizerBlocker = true;
            StartCoroutine(ShowMessageFertilizer());
        }
    }

    public void Seeded(int count = -1)
    {
        if (FieldChangedByVehicle != null && count < 0)
        {
            FieldChangedByVehicle(type);
        }
        if (_currentTrailer == null)
        {
            return;
        }

        CurrentTrailerCapacity += count;
        if (CurrentTrailerMaxCapacity == 0)
        {
            Debug.LogWarning("CurrentTrailerMaxCapacity равна нулю");
            CurrentTrailerMaxCapacity = 3000;
        }
        else
        {
            seededCapacity.text = (Mathf.RoundToInt((float)CurrentTrailerCapacity / CurrentTrailerMaxCapacity * 100)).ToString() + "%";
        }
        // Mirrors Fertilized for the seeder: empty capacity with the seeder attached shows the
        // popup at most once per 10 s.
        if (CurrentTrailerCapacity == 0 && !_messageEmptySeederBlocker && currentInstrument && currentInstrument.type == TraktorInstrumentType.Seeder)
        {
            _messageEmptySeederBlocker = true;
            StartCoroutine(ShowMessageSeeder());
        }
    }


    /// <summary>
    /// ОТЛАДКА
    /// </summary>
    [ContextMenu("Harvest Cheat")]
    public void AddHarvestedUnits()
    {
        // Adds 100 to the current car's capacity and writes the text as capacity / maximum rather
        // than a percentage.
        GameManager.instance.currentPlayerCarInfo.Capacity += 100;
        harvesterCapacity.text = GameManager.instance.currentPlayerCarInfo.Capacity + " / " + GameManager.instance.currentPlayerCarInfo.MaxCapacity;

    }

    public int CountCargoValue(CargoContainer cargoContainer)
    {
        // A full, nonempty container is valued at a flat 600; anything else gets 17% of its
        // content rounded down, so 1000 of 2000 gives 170 and 0 gives 0.
        if (cargoContainer.ContainerCapacity > 0 && cargoContainer.ContainerCapacity == cargoContainer.MaxCapacity)
        {
            return 600;
        }

        return Mathf.FloorToInt(cargoContainer.ContainerCapacity * 0.17f);
    }

    public void SaveFields()
    {
        Field[] fields = FindObjectsOfType<Field>();
        // The list is cleared first so that entry i of fieldInfos belongs to fields[i] below.
        PlayerData.instance.fieldInfos.Clear();
        for (int i = 0; i < fields.Length; i++)
        {
            PlayerData.instance.fieldInfos.Add(fields[i].fieldInfo);
            // The bounds come from fieldInfo.cells, so fieldCells must be at least as large in
            // both dimensions.
            for (int j = 0; j < fields[i].fieldInfo.cells.GetLength(0); j++)
            {
                for (int k = 0; k < fields[i].fieldInfo.cells.GetLength(1); k++)
                {
                    PlayerData.instance.fieldInfos[i].cells[j, k].state = fields[i].fieldCells[j, k].cellInfo.state;
                }
            }
            PlayerData.instance.fieldInfos[i].bought = fields[i].fieldInfo.bought;
        }
    }
}
