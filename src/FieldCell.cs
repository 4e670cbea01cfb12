/*
 * Drives one cell of a field: it switches child objects to show the cell's state and advances that
 * state when a tractor instrument passes through it. OnTriggerEnter reads the active tool from the
 * fields controller and moves the cell one stage forward only from the matching previous state. It
 * reports each change to its Field's counters, the fields controller and the task controller.
 * After fertilizing, the GrowPlant coroutine grows the chosen plant over time until the cell is
 * ready to harvest.
 */
using System.Collections;
using UnityEngine;

[System.Serializable]
public class FieldCell: MonoBehaviour
{
    /// <summary>
    /// Current state and crop; ChangeStateTo keeps the state in step with the visible objects.
    /// </summary>
    public FieldCellInformation cellInfo;
    /// <summary>
    /// Owning field, set by Field when it spawns the cell; the triggers and the plant choice depend
    /// on it.
    /// </summary>
    public Field fieldRef;

    #region gameobject state
    [Header("Cell State Gameobjects")]
    public GameObject ground;
    public GameObject seeded;
    public GameObject groundWet;
    public GameObject fertilized;
    public GameObject wheatGrass;
    public GameObject buckWheatGrass;

    #endregion

    #region logic

    /// <summary>
    /// Plant object chosen by ChooseSeed; it persists across states, so growth and reset act on the
    /// same object.
    /// </summary>
    private GameObject plantedSeed;

    #endregion

    #region constants

    private const string TAG_INSTRUMENT = "Instrument";
    

    #endregion

    #region statics

    /// <summary>
    /// Zero height with full width, used to shrink the plant back before it regrows.
    /// </summary>
    private readonly Vector3 vector3NoPlants = new Vector3(1, 0, 1);

    #endregion

    private void Start()
    {
    }

    #region methods

    /// <summary>
    /// Records the state, hides the shared state objects, then shows the one for the new state.
    /// fertilized is not among the objects hidden by TurnOffAllCellStateGameobjects, so it stays
    /// visible through growing and harvest until the Raw case hides it.
    /// </summary>
    public void ChangeStateTo(FieldState state)
    {
        cellInfo.state = state;
        TurnOffAllCellStateGameobjects();
        switch (state)
        {
            case FieldState.Raw:
                // Returning to Raw hides the plant and flattens it, so the next GrowPlant run
                // starts from height zero.
                if (plantedSeed)
                {
                    plantedSeed.SetActive(false);
                    plantedSeed.transform.localScale = vector3NoPlants;
                }
                ground.SetActive(false);
                seeded.SetActive(false);
                groundWet.SetActive(false);
                fertilized.SetActive(false);
                break;
            case FieldState.Plowed:
                ground.SetActive(true);
                break;
            case FieldState.Seeded:
                // The seeded state always picks wheat, whatever the field's type.
                ChooseSeed(Agriculture.Wheat);
                seeded.SetActive(true);
                break;
            case FieldState.Wet:
                groundWet.SetActive(true); 
               break;
            case FieldState.Fertilized:
                fertilized.SetActive(true);
                break;
            case FieldState.PlantGrowing:
                // A cell restored from save may have no plant yet, so the field's crop type is
                // used.
                if (plantedSeed == null)
                {
                    ChooseSeed(fieldRef.fieldInfo.type);
                }
                plantedSeed.SetActive(true);
                break;
            case FieldState.ReadyToBeHarvested:
                if (plantedSeed == null)
                {
                    ChooseSeed(fieldRef.fieldInfo.type);
                }
                plantedSeed.SetActive(true);
                plantedSeed.transform.localScale = Vector3.one;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Only Wheat assigns a plant; any other value leaves plantedSeed unchanged.
    /// </summary>
    public void ChooseSeed(Agriculture seedType)
    {
        switch (seedType)
        {
            case Agriculture.Wheat:
                plantedSeed = wheatGrass;
                break;
            default:
                break;
        }
    }

    private void TurnOffAllCellStateGameobjects()
    {
        ground.SetActive(false);
        seeded.SetActive(false);
        groundWet.SetActive(false);
        wheatGrass.SetActive(false);
        buckWheatGrass.SetActive(false);
    }
    #endregion

    #region triggers 
    /// <summary>
    /// Each tool advances a cell only from the state just before its stage, so one pass moves a
    /// cell one step and repeat contacts do nothing. Unbought fields ignore all tools. The tool
    /// comes from the fields controller, not from the field's fieldRequiresInstrument.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag(TAG_INSTRUMENT))
        {
            if (!fieldRef.fieldInfo.bought)
            {
                return;
            }
            switch (GameManager.instance.fieldsController.type)
            {
                case TraktorInstrumentType.Plow:
                    {
                        if (cellInfo.state == FieldState.Raw)
                        {
                            ChangeStateTo(FieldState.Plowed);
                            fieldRef.PlowedCells++;
                            if (GameManager.instance.taskController)
                            {
                                GameManager.instance.taskController.Plowed++;
                            }
                            
                        }

                        
                    }
                    break;
                case TraktorInstrumentType.Seeder:
                    {
                        // Seeding and fertilizing need trailer capacity above zero, and each use
                        // takes one unit by passing -1.
                        if (cellInfo.state == FieldState.Plowed && GameManager.instance.fieldsController.CurrentTrailerCapacity > 0)
                        {
                            GameManager.instance.fieldsController.Seeded(-1);
                            fieldRef.SowedCells++;
                            ChangeStateTo(FieldState.Seeded);
                            if (GameManager.instance.taskController)
                            {
                                GameManager.instance.taskController.Sowed++;
                            }
                        }
                    }
                    break;
                case TraktorInstrumentType.Sprinkler:
                    {
                        if (cellInfo.state == FieldState.Seeded)
                        {
                            fieldRef.WateredCells++;
                            ChangeStateTo(FieldState.Wet);
                            if (GameManager.instance.taskController)
                            {
                                GameManager.instance.taskController.Watered++;
                            }
                            GameManager.instance.fieldsController.Watered();
                        }
                   
                    }
                    break;
                case TraktorInstrumentType.Fertilizer:
                    {
                        if (cellInfo.state == FieldState.Wet && GameManager.instance.fieldsController.CurrentTrailerCapacity > 0)
                        {
							GameManager.instance.fieldsController.Fertilized(-1);
                            fieldRef.FertilizedCells++;
                            ChangeStateTo(FieldState.Fertilized);
                            StartCoroutine(GrowPlant());

                            if (GameManager.instance.taskController)
                            {
                                GameManager.instance.taskController.Fertilized++;
                            }
                        }
                    }
                    break;
                case TraktorInstrumentType.Harvester:
                    {
                        // Harvest is allowed only while the player's car is below its maximum
                        // capacity; one unit of this cell's crop is reported.
                        if (cellInfo.state == FieldState.ReadyToBeHarvested && GameManager.instance.currentPlayerCarInfo.Capacity < GameManager.instance.currentPlayerCarInfo.MaxCapacity)
                        {
                            fieldRef.HarvestedCells++;
                            ChangeStateTo(FieldState.Raw);
                            GameManager.instance.fieldsController.Harvested(cellInfo.agriculture, 1);
                            if (GameManager.instance.taskController)
                            {
                                GameManager.instance.taskController.Harvested++;
                            }
                        }
                    }
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Waits one second, enters PlantGrowing, then adds 0.05 to the plant's height each second;
    /// from a flattened plant that is about 20 steps. Full height makes the cell ready to harvest.
    /// The coroutine runs on this cell, so it stops if the cell's object is deactivated.
    /// </summary>
    private IEnumerator GrowPlant()
    {
        var wfs = new WaitForSeconds(1);
        yield return wfs;
        ChangeStateTo(FieldState.PlantGrowing);
        while (plantedSeed.transform.localScale.y < 1)
        {
            plantedSeed.transform.localScale += Vector3.up * 0.05f;
            yield return wfs;
        }
        ChangeStateTo(FieldState.ReadyToBeHarvested);

    }
    #endregion
}
