/*
 * Keeps two cargo objects visible in step with their purchase flags. The flags are set when the
 * task controller reports a seed or fertilizer purchase through ItemIncremented, and they are only
 * ever set to true here.
 */
using UnityEngine;

public class ShopCargo : MonoBehaviour
{
    [SerializeField] GameObject seedObject, fertilizeObject;

    bool seedsBought;
    public bool SeedsBought {
        get { return seedsBought; }
        set
        {
            seedsBought = value;
            seedObject.SetActive(value);
        }
    }

    bool fertilizerBought;
    public bool FertilizerBought {
        get { return fertilizerBought; }
        set
        {
            fertilizerBought = value;
            fertilizeObject.SetActive(value);
        }
    }

    // Use this for initialization
    void Start()
    {
        // This subscription is lost if ItemIncremented is later set to null, as
        // FreeRideTaskController.SetTaskTarget does.
        GameManager.instance.taskController.ItemIncremented += EnableCargoWhenPlayerBoughtSomething;
    }

    void EnableCargoWhenPlayerBoughtSomething(ItemType type)
    {
        if (type == ItemType.SeedsBought)
            SeedsBought = true;

        if (type == ItemType.FertilizerBought)
            FertilizerBought = true;
    }
}
