/*
 * Presents the player's trailer of this instrument type as a container whose load is kept in the
 * matching PlayerTrailer, and shows the load by placing a cargo mesh between two marker heights.
 * Start looks up the trailer by type, so the properties can be used only after Start has run and a
 * trailer of that type exists.
 */
using System.Linq;
using UnityEngine;

public class CargoContainer : MonoBehaviour
{
    public TraktorInstrumentType type;

    [SerializeField] private Transform upperLevel;
    [SerializeField] private Transform lowerLevel;
    [SerializeField] private Transform currentLevel;
    PlayerTrailer _trailer;

    private const string POPUP_FULL_TRAILER = "Trailer is full!";

    /// <summary>
    /// Setting a value above MaxCapacity leaves the load unchanged and shows the full-trailer
    /// popup; the cargo level is redrawn in both cases.
    /// </summary>
    public int ContainerCapacity
    {
        get
        {
            return _trailer.Capacity;
        }
        set
        {
            if (value <= MaxCapacity)
            {
                _trailer.Capacity = value;
            }
            else
            {
                GameManager.instance.Popup(POPUP_FULL_TRAILER);
            }
            SetCargoLevel();
        }
    }
    void SetCargoLevel()
    {
        // The cargo mesh is hidden at loads of 15 or less. Its height is linear between the two
        // markers: with lower y 0, upper y 2 and a load of 30 out of 60, y = 0 + 2*30/60 = 1.
        currentLevel.gameObject.SetActive(ContainerCapacity > 15);
        Vector3 cargoPos = currentLevel.localPosition;
        float yPos = lowerLevel.localPosition.y + ((upperLevel.localPosition.y - lowerLevel.localPosition.y) * ContainerCapacity / MaxCapacity);
        cargoPos.y = yPos;
        currentLevel.localPosition = cargoPos;
    }
    public int MaxCapacity
    {
        get
        {
            return _trailer.MaxCapacity;
        }
    }
    private void Start()
    {
        // FirstOrDefault yields null when no trailer has this type, and ContainerCapacity then
        // throws.
        _trailer = PlayerData.instance.playerTrailers.FirstOrDefault(i => i.type == type);
    }
}
