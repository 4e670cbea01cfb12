/*
 * Drives the sprinkler instrument from a UI button. Each press flips the animator's "Active" bool,
 * and 8 seconds later SetTrigger copies that state to the instrument's trigger and solid
 * colliders. Particles stop at once when the sprinkler is switched off but start only 10 seconds
 * after it is switched on. The button is locked for 10 seconds after each press. Unplugging the
 * trailer while the sprinkler is active runs the same toggle to switch it off.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SprinklerController : MonoBehaviour 
{
    Button sprinklerButton;
    TraktorInstrument sprinklerInstrument;
    Animator sprinklerAnimator;
    const string SPRINKLE_ANIM_STATE = "Active";
    Collider triggerSprinkler;
    // коллайдеры, которые будут включаться или отключаться при поливании
    List<Collider> colliders;
    // Use this for initialization
    void Start ()
    {
        sprinklerInstrument = GameManager.instance.fieldsController.GetInstrumentOfType(TraktorInstrumentType.Sprinkler);
        sprinklerAnimator = sprinklerInstrument.gameObject.GetComponent<Animator>();
        colliders = new List<Collider>();

        // Colliders on the animator's object are split: the last trigger found becomes
        // triggerSprinkler, and each non-trigger goes into colliders.
        foreach (var comp in sprinklerAnimator.transform.GetComponents<Collider>())
        {
            if (comp.isTrigger)
                triggerSprinkler = comp;
            else
                colliders.Add(comp);
        }

        // The trigger starts off, which matches an inactive sprinkler.
        triggerSprinkler.enabled = false;



        // The button is found by the child name SprinkleButton under individualSprinklerGUI.
        sprinklerButton = GameManager.instance.individualSprinklerGUI.Find("SprinkleButton").GetComponent<Button>();
        sprinklerButton.onClick.AddListener(SprinklerButtonHandler);

        GameManager.instance.fieldsController.TrailerUnpluged += TrailerUnplugedHandler;
    }

    void TrailerUnplugedHandler()
    {
        if (sprinklerAnimator.GetBool(SPRINKLE_ANIM_STATE))
            SprinklerButtonHandler();
    }

    void SprinklerButtonHandler()
    {
        // опускаем или поднимаем поливальщик
        sprinklerAnimator.SetBool(SPRINKLE_ANIM_STATE, !sprinklerAnimator.GetBool(SPRINKLE_ANIM_STATE));

        // The collider update lags the toggle by 8 seconds, and the 10-second button lock lets it
        // finish first. For example, after a press at t=0, colliders follow at 8 seconds, and the
        // spray and the button return at 10 seconds.
        StartCoroutine(SetTrigger());
        if (!sprinklerAnimator.GetBool(SPRINKLE_ANIM_STATE))
        {
            
            // Stops the current instrument's particles, or those of a scene object found by name
            // when no instrument is current.
            var particles = GameManager.instance.fieldsController.currentInstrument != null ? GameManager.instance.fieldsController.currentInstrument.GetComponentsInChildren<ParticleSystem>() : null;
            if (particles == null)
                particles = GameObject.Find("UF1801_watering").GetComponentsInChildren<ParticleSystem>();

            for (int i = 0; i < particles.Length; i++)
                particles[i].Stop();
        }

        else
        {
            // запускаем партиклы не сразу, а через время.
            Invoke("EnableParticles", 10);
        }

        // выключаем кнопку
        sprinklerButton.interactable = false;
        // через время включаем кнопку снова
        Invoke("EnableButton", 10);
    }

    /// <summary>
    /// Invoke calls EnableButton and EnableParticles by name, so renaming either one breaks the
    /// delayed calls.
    /// </summary>
    void EnableButton()
    {
        sprinklerButton.interactable = true;
    }

    void EnableParticles()
    {
        // Checks the state again because the sprinkler may have been switched off during the
        // delay, in which case the particles are stopped instead.
        if (!sprinklerAnimator.GetBool(SPRINKLE_ANIM_STATE))
        {
            var particles = sprinklerInstrument.GetComponentsInChildren<ParticleSystem>();
            for (int i = 0; i < particles.Length; i++)
                particles[i].Stop();
            return;
        }

        var particles1 = GameManager.instance.fieldsController.currentInstrument.GetComponentsInChildren<ParticleSystem>();
        for (int i = 0; i < particles1.Length; i++)
        {
            // Looping is forced so the spray lasts until the sprinkler is switched off.
            particles1[i].loop = true;
            particles1[i].Play();
        }
    }

    IEnumerator SetTrigger()
    {
        yield return new WaitForSeconds(8);
        bool state = sprinklerAnimator.GetBool(SPRINKLE_ANIM_STATE);
        triggerSprinkler.enabled = state;
        colliders.ForEach(i => i.enabled = state);
        yield break;
    }
}
