/*
 * Wires two harvester parts to on-screen toggle buttons. On Start it finds the Harvester
 * instrument through the fields controller, takes the Animators and Colliders of its reel and fill
 * tube, and hooks one GUI button to each. Each press flips that part's "Active" animator flag and
 * turns its collider on or off to match. GameManager.instance, the instrument and both named
 * buttons must all exist by the time Start runs, or the lookups throw.
 */
using UnityEngine;
using UnityEngine.UI;

public class HarvesterController : MonoBehaviour
{
    const string ACTIVE_ANIM_STATE = "Active";

    private Button fillTubeButton;
    private Animator fillTubeAnimation;
    private Collider triggerFillContainer;

    private Button setReelToWorkStateButton;
    private Animator reelAnimator;
    private Collider triggerReel;

    #region MONO

    private void Start()
    {
        InitFillTube();

        InitReel();
    }

    #endregion MONO

    #region REEL

    private void InitReel()
    {
        // The reel's Animator sits on the instrument's parent, while the collider it controls is
        // on the instrument itself.
        reelAnimator = GameManager.instance.fieldsController.GetInstrumentOfType(TraktorInstrumentType.Harvester).gameObject.transform.parent.GetComponent<Animator>();
        triggerReel = GameManager.instance.fieldsController.GetInstrumentOfType(TraktorInstrumentType.Harvester).gameObject.GetComponent<Collider>();

        setReelToWorkStateButton = GameManager.instance.individualHarvesterGUI.Find("ReelToWorkStateButton").GetComponent<Button>();
        setReelToWorkStateButton.onClick.AddListener(SetReelToWorkButtonHandler);
    }

    /// <summary>
    /// Reads the current flag and writes its inverse to both the animator and the collider, so both
    /// start from the animator's state: false on the first press gives true, and the collider turns
    /// on.
    /// </summary>
    private void SetReelToWorkButtonHandler()
    {
        var reelCurrentState = reelAnimator.GetBool(ACTIVE_ANIM_STATE);
        reelAnimator.SetBool(ACTIVE_ANIM_STATE, !reelCurrentState);
        triggerReel.enabled = !reelCurrentState;
    }


    #endregion REEL

    #region FILL 

    private void InitFillTube()
    {
        // The tube is found by name as a sibling of the instrument under the same parent.
        fillTubeAnimation = GameManager.instance.fieldsController.GetInstrumentOfType(TraktorInstrumentType.Harvester).transform.parent.Find("HarvesterTube").gameObject.GetComponent<Animator>();
        // GetComponentInChildren also checks the tube object itself, so this is the first collider
        // found on the tube or any of its children.
        triggerFillContainer = fillTubeAnimation.transform.GetComponentInChildren<Collider>();

        fillTubeButton = GameManager.instance.individualHarvesterGUI.Find("FillTubeButton").GetComponent<Button>();
        fillTubeButton.onClick.AddListener(FillTubeButtonHandler);
    }

    /// <summary>
    /// Same toggle as the reel: the collider is enabled exactly while the tube's "Active" flag is
    /// true.
    /// </summary>
    private void FillTubeButtonHandler()
    {
        var tubeCurrentState = fillTubeAnimation.GetBool(ACTIVE_ANIM_STATE);
        fillTubeAnimation.SetBool(ACTIVE_ANIM_STATE, !tubeCurrentState);
        triggerFillContainer.enabled = !tubeCurrentState;
    }

    #endregion FILL

}
