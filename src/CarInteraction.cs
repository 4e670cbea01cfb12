/*
 * Decides what happens when the player or an instrument enters or leaves a location trigger;
 * carStat selects the kind of location. In task mode, Highlight waits a frame and then switches a
 * child named Highlight on only where the current task's required action matches this location.
 * When the player enters, the background audio may change, and depending on the location a refuel
 * or repair button, the garage, a shop panel or an info popup opens. When the player leaves, the
 * same panels close and the audio returns to the farm clip. An instrument entering the Home
 * location with a loaded container opens the home store.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CarInteraction : MonoBehaviour
{
    /// <summary>
    /// Selects which branch of Highlight, OnTriggerEnter and OnTriggerExit applies to this trigger.
    /// </summary>
    public CarEvents carStat;

    /// <summary>
    /// Tag that identifies the player collider; instrumentTag identifies attached instruments,
    /// which matter only at Home.
    /// </summary>
    private const string playerTag = "Player";
    private const string instrumentTag = "Instrument";

    private void Start()
    {
        StartCoroutine(Highlight());
    }

    private IEnumerator Highlight()
    {
        // Waits one frame before reading the current task, so the read happens after every Start
        // call of the first frame.
        yield return null;
        if (PlayerData.GameRegime == GameRegime.tasks)
        {
            // Requires a direct child named Highlight; without one, .gameObject is read on null
            // and throws.
            GameObject highlight = this.transform.Find("Highlight").gameObject;
            ItemType action = GameManager.instance.taskController.currentTask.actionRequired;
            // Each location lights up only for the task action it serves, and Shop covers both
            // seed and fertilizer purchases. Garage, Train, Bakery, Grainary and CantBuyField are
            // always switched off here. Locations not listed leave the highlight unchanged.
            switch (carStat)
            {
                case CarEvents.Refilling:
                    {
                        if (action == ItemType.Refuel)
                        {
                            highlight.SetActive(true);
                        }
                        else
                        {
                            highlight.SetActive(false);
                        }
                        break;
                    }
                case CarEvents.Repairing:
                    {
                        if (action == ItemType.Repaired)
                        {
                            highlight.SetActive(true);
                        }
                        else
                        {
                            highlight.SetActive(false);
                        }
                        break;
                    }
                case CarEvents.Garage:
                    {
                        highlight.SetActive(false);
                        break;
                    }
                case CarEvents.Shop:
                    {
                        if (action == ItemType.SeedsBought || action == ItemType.FertilizerBought)
                        {
                            highlight.SetActive(true);
                        }
                        else
                        {
                            highlight.SetActive(false);
                        }
                        break;
                    }
                case CarEvents.Home:
                    {
                        if (action == ItemType.DeliveredToHomeStore)
                        {
                            highlight.SetActive(true);
                        }
                        else
                        {
                            highlight.SetActive(false);

                        }
                        break;
                    }
                case CarEvents.Train:
                    {
                        highlight.SetActive(false);
                        break;
                    }
                case CarEvents.Bakery:
                    {
                        highlight.SetActive(false);
                        break;
                    }
                case CarEvents.Grainary:
                    {
                        highlight.SetActive(false);
                        break;
                    }
                case CarEvents.CantBuyField:
                    {
                        highlight.SetActive(false);
                        break;
                    }
                default:
                    break;
            }
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.tag == playerTag)
        {
            // The industrial locations switch the background music on entry; OnTriggerExit
            // restores the farm clip on every player exit.
            if (carStat == CarEvents.Train || carStat == CarEvents.Bakery ||
                carStat == CarEvents.Repairing || carStat == CarEvents.Grainary)
            {
                AudioManager.instance.PlayBackgroundClip("industrial_zones", true);
            }

            switch (carStat)
            {
                case CarEvents.Refilling:
                    {
                        // Refuelling is offered only while the Fuel to MaxFuel ratio is below 0.8.
                        // With MaxFuel 100, Fuel 50 shows the button, while a full tank gives a
                        // ratio of 1 and shows the popup instead.
                        if (PlayerData.Fuel / PlayerData.MaxFuel < 0.8f)
                        {
                            // The callback fills the tank to MaxFuel, subtracts refillValue (70)
                            // and calls GMHZ_Show.Instance.ShowNow. It then counts a refuel when a
                            // task controller exists. The later arguments pass whether Gold covers
                            // refillValue.
                            GameManager.instance.SetFuelInteractionButton(true, "Refill",
                            () =>
                            {
                                PlayerData.Fuel = PlayerData.MaxFuel;
                                PlayerData.Gold -= refillValue;
                                GMHZ_Show.Instance.ShowNow();
                                if(GameManager.instance.taskController)
                                {
                                    GameManager.instance.taskController.Refueled++;
                                }
                            }, 
                            PlayerData.Gold >= refillValue, true);
                        }
                        else
                        {
                            GameManager.instance.popupInfo.Show("You don't need to refill");
                        }
                        break;
                    }
                case CarEvents.Repairing:
                    {
                        // Same 0.8 ratio rule as refuelling, applied to Durability and
                        // MaxDurability, with repairValue (120) as the price.
                        if (PlayerData.Durability / PlayerData.MaxDurability < 0.8f)
                        {
                            GameManager.instance.SetRepairInteractionButton(true, "Repair",
                            () =>
                            {
                                PlayerData.Durability = PlayerData.MaxDurability;
                                PlayerData.Gold -= repairValue;
                                GMHZ_Show.Instance.ShowNow();

                                if(GameManager.instance.taskController)
                                {
                                    GameManager.instance.taskController.Repaired++;
                                }
                            },
                            PlayerData.Gold >= repairValue, true);
                        }
                        else
                        {
                            GameManager.instance.popupInfo.Show("You don't need to repair");
                        }
                        break;
                    }
                case CarEvents.Garage:
                    {
                        GameManager.instance.SetGarage(true);
                        break;
                    }
                case CarEvents.Shop:
                    {
                        // Shop, WaterStan and BioGAZO each open a panel only when the current
                        // instrument type's name contains Container. Each passes its own index to
                        // SetShop (0, 2 and 1), and OnTriggerExit closes with the same index.
                        if (GameManager.instance.fieldsController.type.ToString().Contains("Container"))
                        {
                            GameManager.instance.SetShop(true, 0);
                        }
                        else
                        {
                            GameManager.instance.popupInfo.Show("You don’t have any trailer.");
                        }

                        break;
                    }
                case CarEvents.WaterStan:
                    {

                        if (GameManager.instance.fieldsController.type.ToString().Contains("Container"))
                        {
                            GameManager.instance.SetShop(true, 2);
                        }
                        else
                        {
                            GameManager.instance.popupInfo.Show("You don’t have any trailer.");
                        }
                        break;
                    }
                case CarEvents.BioGAZO:
                    {

                        if (GameManager.instance.fieldsController.type.ToString().Contains("Container"))
                        {
                            Debug.Log("biogazo");
                            GameManager.instance.SetShop(true, 1);
                        }
                        else
                        {
                            GameManager.instance.popupInfo.Show("You don’t have any trailer.");
                        }
                        break;
                    }
                // Train, Bakery, Grainary, CantBuyField and Home only show an info popup to the
                // player.
                case CarEvents.Train:
                    {
                        GameManager.instance.popupInfo.Show("You can’t use this object right now.");
                        break;
                    }
                case CarEvents.Bakery:
                    {
                        GameManager.instance.popupInfo.Show("You can’t make any bread right now");
                        break;
                    }
                case CarEvents.Grainary:
                    {
                        GameManager.instance.popupInfo.Show("You can’t store any grain right now");
                        break;
                    }
                case CarEvents.CantBuyField:
                    {
                        GameManager.instance.popupInfo.Show("You can’t buy this field right now");
                        break;
                    }
                // Forest only changes the background music; leaving still switches back to the
                // farm clip.
                case CarEvents.Forest:
                    {
                        AudioManager.instance.PlayBackgroundClip("forest", true);
                        break;
                    }
                case CarEvents.Home:
                    {
                        GameManager.instance.popupInfo.Show("This is your barn.You store all your stuff here");
                        break;
                    }
                default:
                    break;
            }
        }
        else if (other.CompareTag(instrumentTag))
        {
            // Of all locations, only Home reacts to an entering instrument.
            switch (carStat)
            {
                case CarEvents.Home:
                    {

                        // The GetComponent results are used without a null check, so an
                        // Instrument-tagged collider entering Home needs a TraktorInstrument, and
                        // for container types also a ShopCargo.
                        TraktorInstrument instrument = other.GetComponent<TraktorInstrument>();
                        if (instrument.type.ToString().Contains("Container"))
                        {
                            ShopCargo cargo = other.GetComponent<ShopCargo>();
                            // The home store opens only for cargo that holds bought seeds or
                            // bought fertilizer.
                            if (cargo.SeedsBought || cargo.FertilizerBought)
                            {
                                GameManager.instance.SetHomeStore(cargo);
                            }
                        }
                        break;
                    }
                default:
                    break;
            }
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.tag == playerTag)
        {
            AudioManager.instance.PlayBackgroundClip("farm", true);
            switch (carStat)
            {
                case CarEvents.Refilling:
                    {
                        // Closing passes false with an empty label and no callback to hide the
                        // refuel button; the repair branch does the same.
                        GameManager.instance.SetFuelInteractionButton(false, string.Empty, null, true, false);
                        break;
                    }
                case CarEvents.Repairing:
                    {
                        GameManager.instance.SetRepairInteractionButton(false, string.Empty, null, true, false);
                        break;
                    }
                case CarEvents.Garage:
                    {
                        GameManager.instance.SetGarage(false);
                        break;
                    }
                case CarEvents.Shop:
                    {
                        GameManager.instance.SetShop(false, 0);
                        break;
                    }
                case CarEvents.WaterStan:
                    {
                        GameManager.instance.SetShop(false, 2);
                        break;
                    }
                case CarEvents.BioGAZO:
                    {
                        GameManager.instance.SetShop(false, 1);
                        break;
                    }
                default:
                    break;
            }
        }
    }

    #region Events Values

    /// <summary>
    /// Gold prices charged by the refuel and repair callbacks, also compared against
    /// PlayerData.Gold to set whether the button can be used.
    /// </summary>
    public const int refillValue = 70;
    public const int repairValue = 120;

    #endregion
}
