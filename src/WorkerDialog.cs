/*
 * Lets the player hire a worker for a field's next step. Entering the trigger opens a dialog
 * priced at oneStepOfWorkPrice, and accepting raises PlayerStartedWorking, which starts a
 * countdown of about eleven seconds. WhatWillWorkerDo picks the step from the field's required
 * instrument and sets the marker, the sprite and the message start that both dialogs use. When the
 * countdown ends, every cell is set to the chosen state, the field counters are rebuilt to match,
 * and gold is charged, or 250 paid after a harvest. A finish message is then shown with the game
 * paused.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Script when worker goes to field with PlayerTrigger component on Farmer have to show DialogMessage.
/// This script show DialogMessage when Farmer (Player GameObject) goes to field.
/// </summary>
public class WorkerDialog : MonoBehaviour
{
    /// <summary>
    /// Charged once when the work finishes, except after a harvest; also compared with Gold to
    /// enable the accept button.
    /// </summary>
    [SerializeField] private int oneStepOfWorkPrice;

    [Header("Billboad Materials with field State")]
    [SerializeField] private Material questionMarkMaterial;
    [SerializeField] private Material plowMarkMaterial;
    [SerializeField] private Material seedMarkMaterial;
    [SerializeField] private Material wetMarkMaterial;
    [SerializeField] private Material harviestMarkMaterial;
    [SerializeField] private Material fertilizeMarkMaterial;

    [Header("TextMesh References")]
    [SerializeField] private TextMesh textMesh;
    [SerializeField] private TextMesh textMapMesh;

    [Header("Dialogs")]
    [SerializeField] private WorkerDialogMessage dialogMessage;
    [SerializeField] private WorkerDialogMessage dialogFinishMessage;
    [SerializeField] private GameObject dialogHarviestFinishMessage;

    /// <summary>
    /// When worker goes to field he will do some work.
    /// What will worker do depend on fieldRequiresInstrument in Field component 
    /// wich shows which instrument in future will be needed for worker.
    /// </summary>
    [Space(20)]
    [SerializeField] private Field field;
    /// <summary>
    /// Set each time the dialog opens, then read by the finish coroutine, GetMessage and
    /// SetFieldCounter.
    /// </summary>
    private FieldState stateWhenWorkerFinish;
    private Sprite workSprite;
    private bool blockWorker;

    /// <summary>
    /// Components to effectively communicate with to Farmer (Player GameObject)
    /// </summary>
    private PlayerTrigger player;

    /// <summary>
    /// Event call when player decides give to worker
    /// some money to do some work on field.
    /// </summary>
    public event System.Action PlayerStartedWorking;

    /// <summary>
    /// Indicator which shows what worker will do.
    /// </summary>
    private MeshRenderer workerMarkMeshRenderer;
    private SpriteRenderer workMarkSprite;
    private MeshRenderer textMeshRenderer;
    private MeshRenderer textMapMeshRenderer;
    private string firstPartOfMessage;

    private void Start()
    {
        // Requires a PlayerTrigger on this object, plus a child named activeMarker whose first
        // child has a SpriteRenderer.
        player = this.gameObject.GetComponent<PlayerTrigger>();

        if (dialogMessage == null)
        {
            dialogMessage = FindObjectOfType<WorkerDialogMessage>();
        }

        workerMarkMeshRenderer = transform.Find("activeMarker").GetComponent<MeshRenderer>();
        workMarkSprite = transform.Find("activeMarker").GetChild(0).gameObject.GetComponent<SpriteRenderer>();

        player.PlayerEntered += ShowDialog;
        blockWorker = false;
        // Subscribed once here; each DoWork call raises the event and starts one finish coroutine.
        PlayerStartedWorking += OnPlayerStartedWorking;

        textMeshRenderer = textMesh.gameObject.GetComponent<MeshRenderer>();
        textMapMeshRenderer = textMapMesh.gameObject.GetComponent<MeshRenderer>();
        // The progress texts stay hidden until work starts.
        textMeshRenderer.enabled = false;
        textMapMeshRenderer.enabled = false;
    }

    private void OnPlayerStartedWorking()
    {
        StartCoroutine(FinishWorkCoroutine());
    }

    private IEnumerator FinishWorkCoroutine()
    {
        textMeshRenderer.enabled = true;
        textMapMeshRenderer.enabled = true;

        textMesh.text = "0%";
        textMapMesh.text = textMesh.text;

        Transform playerCameraTr;
        // When there is no main camera, the object tagged FPC is used instead; if neither exists,
        // .transform throws.
        if (Camera.main != null)
        {
            playerCameraTr = Camera.main.transform;
        }
        else
        {
            playerCameraTr = GameObject.FindGameObjectWithTag("FPC").transform;
        }

        textMesh.transform.LookAt(playerCameraTr);
        // Ten one-second steps show 10% through 100%, and one more second passes before the field
        // changes.
        for (int i = 0; i < 10; i++)
        {
            yield return new WaitForSeconds(1);
            textMesh.transform.LookAt(playerCameraTr);
            textMesh.text = ((i + 1) * 10) + "%";
            textMapMesh.text = textMesh.text;
        }
        yield return new WaitForSeconds(1);

        // Every cell of the field, found by the field object's name, takes the chosen state with
        // wheat as the crop.
        GameManager.instance.fieldsController.SetAllCellsTo(field.name, stateWhenWorkerFinish, Agriculture.Wheat);

        SetFieldCounter(stateWhenWorkerFinish);

        // Raw means a harvest was done, so instead of charging the price the player receives a
        // fixed 250 gold.
        if (stateWhenWorkerFinish != FieldState.Raw)
        {
            PlayerData.Gold -= oneStepOfWorkPrice;
        }
        else
        {
            PlayerData.Gold += 250;
        }

        GameManager.instance.Pause();

        string firstPartOfFinishMessage = GetMessage();

        dialogFinishMessage.ShowMoneyMessage(false);
        if (stateWhenWorkerFinish != FieldState.Raw)
        {
            // Both callbacks only resume the game; the final false argument hides the buttons on
            // this finish dialog.
            dialogFinishMessage.ShowMessage(firstPartOfFinishMessage, "and earned " + oneStepOfWorkPrice, string.Empty,
            () =>
            {
                GameManager.instance.Play();
            },
            () =>
            {
                GameManager.instance.Play();
            },
            false, false, workSprite, null, false);
        }
        else
        {
            // A finished harvest uses a separate panel instead of the finish dialog.
            dialogHarviestFinishMessage.SetActive(true);
        }

        // The marker returns to the question mark and the progress texts are hidden again.
        SetGUI(questionMarkMaterial, null);
        textMeshRenderer.enabled = false;
        textMapMeshRenderer.enabled = false;
        yield break;
    }

    /// <summary>
    /// Fertilizer work yields ReadyToBeHarvested, so like a harvest (Raw) it falls through to the
    /// default text.
    /// </summary>
    private string GetMessage()
    {
        switch (stateWhenWorkerFinish)
        {
            case FieldState.Plowed:
                {
                    return "Worker has plowed the field ";
                }
            case FieldState.Wet:
                {
                    return " Worker has poured the field ";
                }
            case FieldState.Fertilized:
                {
                    return "Worker has bought fertilizers, fertilized the field ";
                }
            case FieldState.Seeded:
                {
                    return "Worker has bought seeds, sowed the field ";
                }
            default:
                {
                    return "Worker has bought all necessary things, completed ";

                }
        }
    }

    /// <summary>
    /// Show DialogMessage to buy what worker offers to do.
    /// </summary>
    private void ShowDialog()
    {
        // blockWorker is set for three seconds when the dialog opens, then restarted by the button
        // callbacks: one second after deny, and twelve after accept, which first stops the older
        // timers.
        if (blockWorker)
        {
            return;
        }
        Debug.Log("Show!!");
        bool isEnoughMoney = PlayerData.Gold >= oneStepOfWorkPrice;
        if (isEnoughMoney)
        {
            dialogMessage.ShowMoneyMessage(false);
        }
        else
        {
            dialogMessage.ShowMoneyMessage(true);
        }
        GameManager.instance.Pause();
        // Also sets the marker, workSprite and firstPartOfMessage used by the text below.
        stateWhenWorkerFinish = WhatWillWorkerDo();
        // The message is assembled from three parts, for example "Plow ", " this field for 50" and
        // "?".
        dialogMessage.ShowMessage(firstPartOfMessage, " this field for " + oneStepOfWorkPrice, "?",
        () =>
        {
            GameManager.instance.Play();
            SetGUI(questionMarkMaterial, null);
            blockWorker = true;
            StartCoroutine(UnblockWorker(1));
        },
        () =>
        {
            Debug.Log("Accept");
            GameManager.instance.Play();
            blockWorker = true;
            // StopAllCoroutines cancels the pending unblock timers so that only the 12-second one
            // applies; it also stops any work countdown still running on this object.
            StopAllCoroutines();
            StartCoroutine(UnblockWorker(12));
            DoWork();

            GameManager.instance.taskController.IncrementItem(ItemType.WorkerHired, 1);
        },
        true, isEnoughMoney, workSprite, null, true);

        blockWorker = true;
        StartCoroutine(UnblockWorker(3));
    }

    /// <summary>
    /// Updates materials and sprites to indicate what worker will do.
    /// </summary>
    /// <param name="markNearWorker"></param>
    /// <param name="markOnMap"></param>
    private void SetGUI(Material markNearWorker, Sprite markOnMap)
    {
        workerMarkMeshRenderer.material = markNearWorker;
        workMarkSprite.sprite = markOnMap;
    }

    private void DoWork()
    {
        PlayerStartedWorking?.Invoke();
    }

    private IEnumerator UnblockWorker(float time)
    {
        yield return new WaitForSeconds(time);
        blockWorker = false;
    }

    /// <summary>
    /// Resets every counter to zero, then gives all cells to the single counter that matches the
    /// finished state; a 4 by 5 cell array gives 20. ReadyToBeHarvested, the fertilizer result,
    /// fills FertilizedCells.
    /// </summary>
    private void SetFieldCounter(FieldState stateWhenWorkerFinish)
    {
        field.Raw = 0;
        field.HarvestedCells = 0;
        field.SowedCells = 0;
        field.PlowedCells = 0;
        field.FertilizedCells = 0;
        field.WateredCells = 0;

        int cellCount = field.fieldCells.GetLength(0) * field.fieldCells.GetLength(1);
        switch (stateWhenWorkerFinish)
        {
            case FieldState.Plowed:
                {
                    field.PlowedCells = cellCount;
                    break;
                }
            case FieldState.Seeded:
                {
                    field.SowedCells = cellCount;
                    break;
                }
            case FieldState.Wet:
                {
                    field.WateredCells = cellCount;
                    break;
                }
            case FieldState.Fertilized:
                {
                    field.FertilizedCells = cellCount;
                    break;
                }
            case FieldState.ReadyToBeHarvested:
                {
                    field.FertilizedCells = cellCount;
                    break;
                }
            case FieldState.Raw:
                {
                    field.HarvestedCells = cellCount;
                    break;
                }
            default:
                {
                    break;
                }
        }
    }

    /// <summary>
    /// Maps the instrument the field needs next to the resulting state and prepares the matching
    /// marker, sprite and message start. Any other instrument returns Raw and leaves workSprite and
    /// firstPartOfMessage unchanged.
    /// </summary>
    private FieldState WhatWillWorkerDo()
    {
        switch (field.fieldRequiresInstrument)
        {
            case TraktorInstrumentType.Plow:
                {
                    workSprite = field.plowSprite;
                    SetGUI(plowMarkMaterial, field.plowSprite);
                    firstPartOfMessage = "Plow ";
                    return FieldState.Plowed;
                }
            case TraktorInstrumentType.Seeder:
                {
                    workSprite = field.seedSprite;
                    SetGUI(seedMarkMaterial, field.seedSprite);
                    firstPartOfMessage = "Sow ";
                    return FieldState.Seeded;
                }
            case TraktorInstrumentType.Sprinkler:
                {
                    workSprite = field.wetSprite;
                    SetGUI(wetMarkMaterial, field.wetSprite);
                    firstPartOfMessage = "Pour ";
                    return FieldState.Wet;
                }
            case TraktorInstrumentType.Fertilizer:
                {
                    workSprite = field.fertilizeSprite;
                    SetGUI(fertilizeMarkMaterial, field.fertilizeSprite);
                    firstPartOfMessage = "Fertilize ";
                    return FieldState.ReadyToBeHarvested;
                }
            case TraktorInstrumentType.Harvester:
                {
                    workSprite = field.harviestSprite;
                    SetGUI(harviestMarkMaterial, field.harviestSprite);
                    firstPartOfMessage = "Harvest the crop ";
                    return FieldState.Raw;
                }
            default:
                {
                    break;
                }
        }
        return FieldState.Raw;
    }
}
