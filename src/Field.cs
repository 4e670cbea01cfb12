/*
 * Builds a farm field as a grid of cell objects over its box collider, restores or records its
 * per-cell state in PlayerData, and tracks how far the field has got through the plow, sow, water,
 * fertilize and harvest cycle. Start either rebuilds the grid from a saved FieldInformation with
 * the same name or builds it fresh and registers it, then counts cells per state through
 * DetermineState. The per-stage counters live in fieldInfo. FieldCell instances raise them through
 * the properties. When one reaches the cell count, the field picks the next tool and sprite in
 * CalculateCurrentState, shows a message and resets that counter.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Field: MonoBehaviour
{
    #region references

    private SpriteRenderer spriteRenderer;
    private SpriteRenderer spriteRendererMark;
    /// <summary>
    /// Tool the field currently asks for; SetInitialState and CalculateCurrentState set it together
    /// with the marker sprites.
    /// </summary>
    public TraktorInstrumentType fieldRequiresInstrument;
    public Sprite plowSprite;
    public Sprite seedSprite;
    public Sprite wetSprite;
    public Sprite fertilizeSprite;
    public Sprite rawSprite;
    public Sprite harviestSprite;

    /// <summary>
    /// Saved state of this field; its counters back the stage properties and its cells array
    /// mirrors each FieldCell's state.
    /// </summary>
    public FieldInformation fieldInfo;
    /// <summary>
    /// Grid of spawned cells, indexed [x, z] in steps of fieldInfo.cellStep; its dimensions fix
    /// fieldCellsLength.
    /// </summary>
    public FieldCell[,] fieldCells;
    public GameObject cellPrefab;
    /// <summary>
    /// The activeMarker child, found in Start and shown only for bought fields.
    /// </summary>
    [HideInInspector]
    public GameObject marker;

    private BoxCollider boxCollider;
    /// <summary>
    /// Holds a layer index from LayerMask.NameToLayer, compared against collider layers in the
    /// triggers.
    /// </summary>
    private LayerMask playerLayer;
    private GameObject agricultureCellPrefab;
    #endregion

    #region constants

    private const string PLAYER_TAG = "Player";

    #endregion

    #region logic

    /// <summary>
    /// Total number of cells, columns times rows; set in Start once the grid exists.
    /// </summary>
    private int fieldCellsLength;

    /// <summary>
    /// Each stage threshold is set equal to fieldCellsLength, so a stage completes only when every
    /// cell has gone through it since that counter was last reset.
    /// </summary>
    private int fieldCellsPlowThreshold;

    private int fieldCellsSowThreshold;

    private int fieldCellsWaterThreshold;

    private int fieldCellsFertThreshold;

    private int fieldCellsHarvestThreshold;
   
    #endregion

    #region properties
    /// <summary>
    /// Number of cells counted as Raw while the grid was built; it has no threshold logic, and
    /// nothing here lowers it.
    /// </summary>
    public int Raw
    {
        get;
        set;
    }

    /// <summary>
    /// Each stage setter stores the count and, on reaching the threshold, first lets
    /// CalculateCurrentState read the full count, then zeroes it and shows the completion message;
    /// zeroing before the calculation would make this stage lose the max comparison.
    /// </summary>
    public int HarvestedCells
    {
        get
        {
            return fieldInfo.harvestedCells;
        }
        set
        {
            fieldInfo.harvestedCells = value;
            if (value == fieldCellsHarvestThreshold)
            {
                CalculateCurrentState();
                fieldInfo.harvestedCells = 0;
                
                GameManager.instance.ShowWindow("GREAT! YOU'VE JUST HARVESTED THE FIELD");
                MIBEVO_Show.Instance.ShowNow();
			} else if (value == fieldCellsLength)
            {
                fieldInfo.harvestedCells = 0;
            }

        }
    }

    public int SowedCells
    {
        get
        {
            return fieldInfo.sowedCells;
        }
        set
        {
            fieldInfo.sowedCells = value;
            if (value == fieldCellsSowThreshold)
            {
                CalculateCurrentState();
                fieldInfo.sowedCells = 0;
                GameManager.instance.ShowWindow("GREAT! YOU'VE JUST SOWED THE FIELD");
                MIBEVO_Show.Instance.ShowNow();
            }
			else if (value == fieldCellsLength)
            {
                fieldInfo.sowedCells = 0;
            }

        }
    }

    public int PlowedCells
    {
        get
        {
            return fieldInfo.plowedCells;
        }
        set
        {
            fieldInfo.plowedCells = value;
            if (value == fieldCellsPlowThreshold)
            {
                CalculateCurrentState();
                fieldInfo.plowedCells = 0;
                GameManager.instance.ShowWindow("GREAT! YOU'VE JUST PLOWED THE FIELD");
                MIBEVO_Show.Instance.ShowNow();
            }
			else if (value == fieldCellsLength)
            {
                fieldInfo.plowedCells = 0;
            }

        }
    }

    public int FertilizedCells
    {
        get
        {
            return fieldInfo.fertilizedCells;
        }
        set
        {
            fieldInfo.fertilizedCells = value;
            if (value == fieldCellsFertThreshold)
            {
                CalculateCurrentState();
                fieldInfo.fertilizedCells = 0;
                GameManager.instance.ShowWindow("GREAT! YOU'VE JUST FERTILIZED THE FIELD");
                MIBEVO_Show.Instance.ShowNow();
            }
			else if (value == fieldCellsLength)
            {
                fieldInfo.fertilizedCells = 0;
            }

        }
    }

    public int WateredCells
    {
        get
        {
            return fieldInfo.wateredCells;
        }
        set
        {
            fieldInfo.wateredCells = value;
            if (value == fieldCellsWaterThreshold)
            {
                CalculateCurrentState();
                fieldInfo.wateredCells = 0;
                GameManager.instance.ShowWindow("GREAT! YOU'VE JUST WATERED THE FIELD");
                MIBEVO_Show.Instance.ShowNow();

            }
			else if (value == fieldCellsLength)
            {
                fieldInfo.wateredCells = 0;
            }

        }
    }
    #endregion

    #region methods

    // Use this for initialization
    public void Start()
    {
        // PLAYER_TAG is used as a layer name here, giving the layer index the triggers compare.
        playerLayer = LayerMask.NameToLayer(PLAYER_TAG);
        // The GameObject name is the save key; FirstOrDefault below takes the first saved entry
        // with that name, so fields with the same name share one entry.
        fieldInfo.fieldName = name;
        // The collider must be fetched before building, since its center and size define the grid.
        boxCollider = GetComponent<BoxCollider>();
        #region load

        FieldInformation loadFieldInfo = null;
        if(PlayerData.instance.fieldInfos != null)
        {
            loadFieldInfo = PlayerData.instance.fieldInfos.FirstOrDefault(i => i.fieldName == fieldInfo.fieldName);
        }
        

		// A fresh grid is built when nothing is saved, no entry matches, or the entry has no
		// cells; otherwise the saved cell states are replayed.
		if (PlayerData.instance.fieldInfos == null || loadFieldInfo == null || loadFieldInfo.cells == null)
		{
			BuildUpField();
		}
		else
		{
			SetUpField(loadFieldInfo);
		}
        #endregion

        // Example: a 5 by 4 grid gives 20, so each stage completes at its 20th cell.
        fieldCellsLength = fieldCells.GetLength(0) * fieldCells.GetLength(1);
        fieldCellsPlowThreshold = fieldCellsLength;
        fieldCellsSowThreshold = fieldCellsLength;
        fieldCellsWaterThreshold = fieldCellsLength;
        fieldCellsFertThreshold = fieldCellsLength;
        fieldCellsHarvestThreshold = fieldCellsLength;
        // Both renderers are looked up after the grid is built, and the state methods write to
        // them.
        spriteRenderer = gameObject.transform.Find("activeMarker").GetComponent<SpriteRenderer>();
        spriteRendererMark = gameObject.transform.Find("MapMark").GetComponent<SpriteRenderer>();

        //actions according to state
        SetInitialState();
        #region marker state
        marker = transform.FindChild("activeMarker").gameObject;

        marker.SetActive(fieldInfo.bought);
		

        // In the tutorial, while the current task is buying a field, the marker stays hidden even
        // for a bought field.
        if (PlayerData.GameRegime == GameRegime.Tutorial && GameManager.instance.taskController.currentTask.actionRequired == ItemType.FieldBought)
        {
            marker.SetActive(false);
        }
        #endregion


    }

    /// <summary>
    /// Picks the tool and sprite from the first nonzero counter, checking Raw, plowed, sowed,
    /// watered, fertilized and harvested in that order. Each counter maps to the tool for the next
    /// stage, so plowed cells ask for the seeder. If every counter is zero, the renderers and tool
    /// stay as they were.
    /// </summary>
    private void SetInitialState()
    {
        if (Raw > 0)
        {
            spriteRenderer.sprite = plowSprite;
            spriteRendererMark.sprite = plowSprite;
            fieldRequiresInstrument = TraktorInstrumentType.Plow;
        }
        else if (PlowedCells > 0)
        {
            spriteRenderer.sprite = seedSprite;
            spriteRendererMark.sprite = seedSprite;
            fieldRequiresInstrument = TraktorInstrumentType.Seeder;
        }
        else if (SowedCells > 0)
        {
            spriteRenderer.sprite = wetSprite;
            spriteRendererMark.sprite = wetSprite;
            fieldRequiresInstrument = TraktorInstrumentType.Sprinkler;
        }
        else if (WateredCells > 0)
        {
            spriteRenderer.sprite = fertilizeSprite;
            spriteRendererMark.sprite = fertilizeSprite;
            fieldRequiresInstrument = TraktorInstrumentType.Fertilizer;
        }
		else if (FertilizedCells > 0)
		{
			spriteRenderer.sprite = harviestSprite;
			spriteRendererMark.sprite = harviestSprite;
			fieldRequiresInstrument = TraktorInstrumentType.Harvester;
        }
        else if (HarvestedCells > 0)
		{
			spriteRenderer.sprite = rawSprite;
			spriteRendererMark.sprite = rawSprite;
			fieldRequiresInstrument = TraktorInstrumentType.Plow;
		}
    }
    
    /// <summary>
    /// Finds the largest of the six counters and applies each stage whose counter equals it, in
    /// order, so on a tie the later check wins. Example: a 20-cell field built all Raw has Raw 20.
    /// After plowing, PlowedCells is 20 too, and since the plowed check comes after Raw, the seeder
    /// is chosen. A harvested count equal to max overrides all the others and asks for the plow
    /// again.
    /// </summary>
    private void CalculateCurrentState()
    {
        // Empty renderers start from the plow sprite.
        if (spriteRenderer.sprite == null)
        {
            spriteRenderer.sprite = plowSprite;
        }
        if (spriteRendererMark.sprite == null)
        {
            spriteRendererMark.sprite = plowSprite;
        }
        int max = Mathf.Max(HarvestedCells, SowedCells, PlowedCells, FertilizedCells, WateredCells, Raw);

        if (Raw == max)
        {
            spriteRenderer.sprite = plowSprite;
            spriteRendererMark.sprite = plowSprite;
            fieldRequiresInstrument = TraktorInstrumentType.Plow;
        }
        if (PlowedCells == max)
        {
            spriteRenderer.sprite = seedSprite;
            spriteRendererMark.sprite = seedSprite;
            fieldRequiresInstrument = TraktorInstrumentType.Seeder;
        }
        if (SowedCells == max)
        {
            spriteRenderer.sprite = wetSprite;
            spriteRendererMark.sprite = wetSprite;
            fieldRequiresInstrument = TraktorInstrumentType.Sprinkler;
        }
        if (WateredCells == max)
        {
            spriteRenderer.sprite = fertilizeSprite;
            spriteRendererMark.sprite = fertilizeSprite;
            fieldRequiresInstrument = TraktorInstrumentType.Fertilizer;
        }
        if (FertilizedCells == max)
        {
            spriteRenderer.sprite = harviestSprite;
            spriteRendererMark.sprite = harviestSprite;
            fieldRequiresInstrument = TraktorInstrumentType.Harvester;
        }
        if (HarvestedCells == max)
        {
            spriteRenderer.sprite = rawSprite;
            spriteRendererMark.sprite = rawSprite;
            fieldRequiresInstrument = TraktorInstrumentType.Plow;
        }
        if (spriteRenderer.sprite == null)
        {
            //reset
            spriteRenderer.sprite = plowSprite;
            spriteRendererMark.sprite = plowSprite;
            fieldRequiresInstrument = TraktorInstrumentType.Plow;
        }

    }
    /// <summary>
    /// Rebuilds the grid from a saved entry. Cells are spawned as in BuildUpField, then each takes
    /// the saved agriculture and state, copied into new FieldCellInformation objects rather than
    /// shared with tempField. tempField.cells must be at least as large as the grid the collider
    /// yields now, or indexing it throws.
    /// </summary>
    private void SetUpField(FieldInformation tempField)
    {
        FieldsController fieldsController = GameManager.instance.fieldsController;
        float terrainHeight = fieldsController.terrain.transform.position.y;
        Vector3 beginPos = boxCollider.center - boxCollider.size / 2;
        // Cells per axis are floored, so a collider 10 units wide with step 2.2 gives 4 columns
        // (10 / 2.2 ≈ 4.55) and leaves the remainder empty.
        int sizeX = Mathf.FloorToInt(boxCollider.size.x / fieldInfo.cellStep);
        int sizeY = Mathf.FloorToInt(boxCollider.size.z / fieldInfo.cellStep);
        fieldCells = new FieldCell[sizeX, sizeY];
        fieldInfo.cells = new FieldCellInformation[sizeX, sizeY];
        fieldInfo.bought = tempField.bought;
        for (int j = 0; j < sizeX; j++)
        {
            for (int k = 0; k < sizeY; k++)
            {
                // Offsets are applied in local space from the collider's lower corner, and
                // TransformPoint then turns the point into world space, so field rotation and
                // scale carry over.
                GameObject tempCell = Instantiate(cellPrefab, transform.TransformPoint(beginPos + Vector3.right * fieldInfo.cellStep * j + Vector3.forward * fieldInfo.cellStep * k), Quaternion.identity);
                tempCell.transform.SetParent(transform);
                tempCell.name = "cell " + j + " " + k;
                Vector3 pos = tempCell.transform.position;
                // SampleHeight is relative to the terrain's own position, so the terrain's y is
                // added to get a world height; the corner's own y is discarded.
                pos.y = fieldsController.terrain.SampleHeight(tempCell.transform.position) + terrainHeight;
                tempCell.transform.position = pos;
                fieldInfo.cells[j, k] = new FieldCellInformation() { agriculture = tempField.cells[j, k].agriculture, state = tempField.cells[j, k].state };

                tempCell.GetComponent<FieldCell>().fieldRef = this;
                fieldCells[j, k] = tempCell.GetComponent<FieldCell>();
                // The visual state is applied before DetermineState counts it.
                fieldCells[j, k].ChangeStateTo(fieldInfo.cells[j, k].state);
                DetermineState(j, k);
             }
        }
        System.GC.Collect();
        Debug.Log(sizeX * sizeY);
    }

    /// <summary>
    /// Spawns a fresh grid and takes each cell's starting agriculture and state from the FieldCell
    /// prefab's own cellInfo. It then registers fieldInfo in PlayerData, creating the list when it
    /// is null, so the next Start finds the field by name.
    /// </summary>
    private void BuildUpField()
    {
        fieldInfo.fieldName = name;
        FieldsController fieldsController = GameManager.instance.fieldsController;
        float terrainHeight = fieldsController.terrain.transform.position.y;
        Vector3 beginPos = boxCollider.center - boxCollider.size / 2;
        int sizeX = Mathf.FloorToInt(boxCollider.size.x / fieldInfo.cellStep);
        int sizeY = Mathf.FloorToInt(boxCollider.size.z / fieldInfo.cellStep);
        fieldInfo.cells = new FieldCellInformation[sizeX, sizeY];
        fieldCells = new FieldCell[sizeX, sizeY];
        for (int j = 0; j < sizeX; j++)
        {
            for (int k = 0; k < sizeY; k++)
            {
                GameObject tempCell = Instantiate(cellPrefab, transform.TransformPoint(beginPos + Vector3.right * fieldInfo.cellStep * j + Vector3.forward * fieldInfo.cellStep * k), Quaternion.identity);
                tempCell.transform.SetParent(transform);
                tempCell.name = "cell " + j + " " + k;
                Vector3 pos = tempCell.transform.position;
                pos.y = fieldsController.terrain.SampleHeight(tempCell.transform.position) + terrainHeight;
                tempCell.transform.position = pos;
                tempCell.GetComponent<FieldCell>().fieldRef = this;
                fieldCells[j, k] = tempCell.GetComponent<FieldCell>();
                fieldInfo.cells[j, k] = new FieldCellInformation() { agriculture = fieldCells[j, k].cellInfo.agriculture, state = fieldCells[j, k].cellInfo.state };
                DetermineState(j, k);
            }
        }
        Debug.Log(sizeX * sizeY);

        if(PlayerData.instance.fieldInfos == null)
        {
            PlayerData.instance.fieldInfos = new List<FieldInformation>();
        }
        PlayerData.instance.fieldInfos.Add(fieldInfo);


    }
    /// <summary>
    /// Adds one cell to the counter for its saved state; PlantGrowing and ReadyToBeHarvested count
    /// as fertilized, so those fields resume at the harvester. Counts go through the public
    /// setters, so their threshold logic runs here too.
    /// </summary>
    private void DetermineState(int i, int j)
    {
        switch (fieldInfo.cells[i, j].state)
        {
            case FieldState.Raw:
                Raw++;
                break;
            case FieldState.Plowed:
                PlowedCells++;
                break;
            case FieldState.Wet:
                WateredCells++;
                break;
            case FieldState.Fertilized:
                FertilizedCells++;
                break;
            case FieldState.PlantGrowing:
                FertilizedCells++;
                break;
            case FieldState.Seeded:
                SowedCells++;
                break;
            case FieldState.ReadyToBeHarvested:
                FertilizedCells++;
                break;
            default:
                break;
        }
    }


    #endregion

    #region triggers

    /// <summary>
    /// Both triggers react only to colliders on the player layer and play the farm background clip.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer == playerLayer)
        {
            AudioManager.instance.PlayBackgroundClip("farm",  true);
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.gameObject.layer == playerLayer)
        {
            AudioManager.instance.PlayBackgroundClip("farm", true);
        }
    }

    #endregion
}



/// <summary>
/// Saved form of a field, matched to its Field by fieldName in PlayerData.
/// </summary>
[System.Serializable]
public class FieldInformation
{
    public string fieldName;

    public Agriculture type;

    public FieldCellInformation[,] cells;

    /// <summary>
    /// Spacing between cell positions in the field's local units; it also sets how many cells fit
    /// in the collider.
    /// </summary>
    public float cellStep = 2.2f;

    public bool bought;

    /// <summary>
    /// Progress counters for each stage, written through Field's properties and reset to 0 when a
    /// stage completes.
    /// </summary>
    public int harvestedCells;
    public int sowedCells;
    public int plowedCells;
    public int fertilizedCells;
    public int wateredCells;

}

/// <summary>
/// Saved state and crop of one cell, copied to and from FieldCell.cellInfo.
/// </summary>
[System.Serializable]
public class FieldCellInformation
{
    public FieldState state;

    public Agriculture agriculture;

}
