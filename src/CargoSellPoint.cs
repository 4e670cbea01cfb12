/*
 * Shows the sell button for a container that enters this trigger holding a load above zero, and
 * hides the button when any container leaves.
 */
using UnityEngine;

public class CargoSellPoint : MonoBehaviour
{
    public const string TAG = "Container";
    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag(TAG))
        {
            CargoContainer cargo = other.gameObject.GetComponent<CargoContainer>();
            if (cargo && cargo.ContainerCapacity > 0)
            {
                GameManager.instance.SetSellButton(true, cargo);
            }
        }
    }
    private void OnTriggerExit(Collider other)
    {
        if (other.CompareTag(TAG))
        {
            GameManager.instance.SetSellButton(false, null);
        }
    }
}
