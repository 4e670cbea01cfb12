/*
 * Moves harvested wheat from the player's vehicle into a container standing in this trigger, with
 * particles playing while the transfer runs. OnTriggerEnter caches the container, OnTriggerStay
 * moves the units, and OnTriggerExit stops the particles and clears the cache.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ContainerFillerInstrument : MonoBehaviour
{
    public const string CONTAINER_TAG = "Container";
    public ParticleSystem particles;

    bool locker;
    CargoContainer container;
    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag(CONTAINER_TAG))
        {
            container = other.gameObject.GetComponent<CargoContainer>();
        }
    }
    private void OnTriggerStay(Collider other)
    {
        // The transfer runs only while the vehicle's capacity is above zero; otherwise the
        // particles stop.
        if (other.CompareTag(CONTAINER_TAG) && GameManager.instance.currentPlayerCarInfo.Capacity > 0)
        {
            if (!particles.isPlaying)
            {
                particles.Play();
            }
            // locker lets at most one unit through until UnlockCoroutine clears it 0.005 seconds
            // later.
            if (!locker)
            {
                locker = true;
                // The harvest count drops and the task counter rises only when the container still
                // had room. The increment runs even on a full container, where the setter refuses
                // it and shows the full popup.
                bool accepted = container.ContainerCapacity < container.MaxCapacity;
                if (accepted)
                    GameManager.instance.fieldsController.Harvested(Agriculture.Wheat, -1);
                container.ContainerCapacity++;
                StartCoroutine(UnlockCoroutine());
                if (accepted && GameManager.instance.taskController)
                {
                    GameManager.instance.taskController.LoadedInContainer++;
                }
            }
        }
        else
        {
            particles.Stop();
        }
    }
    IEnumerator UnlockCoroutine()
    {
        yield return new WaitForSeconds(0.005f);
        locker = false;
    }
    private void OnTriggerExit(Collider other)
    {
        if (other.CompareTag(CONTAINER_TAG))
        {
            particles.Stop();
            container = null;
        }
    }
}
