/*
 * Sells farm supplies for gold. ShowStore rebinds the purchase buttons to the chosen product set.
 * Each Buy method checks the price against PlayerData.Gold, deducts it, refills the matching
 * trailers to MaxCapacity and bumps a purchase counter on the task controller when one exists. A
 * button used for a purchase stays disabled until the shop is enabled again. While enabled, the
 * shop mirrors gold changes and pays 800 gold for each completed incentivized view reported by
 * MIBEVO_Show.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class Shop : MonoBehaviour
{
    public Button seedsButton;
    public Button fertilizerButton;
    public Button homeButton;
    public Button earnButton;
    public Text moneyText;
    public Text fertilizerPriceText;
    public Text seedsPriceText;

    public GameObject buttonTwo;
    public Image image1;
    public Image image2;
    public Sprite seed1;
    public Sprite seed2;
    public Sprite fertilizerSprite;
    public Sprite waterSprite;
    public Text name1;

    private const float FERTILIZER_UNIT_VALUE = 0.3f,
        SEEDS_UNIT_VALUE = 0.2f;

    public void ShowStore(int store)
    {
        Debug.Log(store);
        // Listeners are cleared first so that repeated ShowStore calls don't stack several
        // purchases on one click.
        seedsButton.onClick.RemoveAllListeners();
        fertilizerButton.onClick.RemoveAllListeners();
        // Store 0 is seeds, using both buttons. Store 1 is fertilizer and store 2 is water, each
        // on the first button only. Any other number leaves both buttons with no listener.
        switch (store)
        {
            case 0:
                seedsButton.onClick.AddListener(BuySeeds);
                // The fertilizer button is reused here for the second, dearer seed.
                fertilizerButton.onClick.AddListener(BuySeedsTwo);
                image1.sprite = seed1;
                image2.sprite = seed2;
                buttonTwo.SetActive(true);
                name1.text = "SEEDS";
                seedsPriceText.text = GetPrice(Products.Seeds).ToString();
                fertilizerPriceText.text = GetPrice(Products.Seeds2).ToString();
                break;
            case 1:
                seedsButton.onClick.AddListener(BuyFertilizer);
                image1.sprite = fertilizerSprite;
                buttonTwo.SetActive(false);
                name1.text = "FERTILIZERS";
                seedsPriceText.text = GetPrice(Products.Fertilizer).ToString();
                break;
            case 2:
                seedsButton.onClick.AddListener(BuyWater);
                image1.sprite = waterSprite;
                buttonTwo.SetActive(false);
                name1.text = "Water";
                seedsPriceText.text = GetPrice(Products.Water).ToString();
                break;
        }
    }

    void Start()
    {
        homeButton.onClick.AddListener(() =>
        {
            gameObject.SetActive(false);
            GameManager.instance.Play();
        });
    }

    void GiveReward()
    {
        PlayerData.Gold += 800;
        moneyText.text = PlayerData.Gold.ToString();
    }

    void Update()
    {
        // Polled every frame so the earn button follows incentivized availability.
        earnButton.interactable = MIBEVO_Show.IncentivizedAvailable;
    }

    public void EarnButton()
    {
        MIBEVO_Show.Instance.ShowIncentivized();
    }

    private void OnEnable() {
        // Re-enabling restores both purchase buttons, so each product can be bought once per
        // opening of the shop.
        seedsButton.interactable = true;
        fertilizerButton.interactable = true;
        // The earn listener is reset rather than added, so repeated openings keep a single
        // handler. The static event subscriptions below are paired with removals in OnDisable.
        earnButton.onClick.RemoveAllListeners();
        earnButton.onClick.AddListener(EarnButton);
        MIBEVO_Show.IncentivizedComplited += GiveReward;

        PlayerData.GoldChanged += ChangeMoneyText;

        ChangeMoneyText();
    }

    public void OnDisable()
    {
        PlayerData.GoldChanged -= ChangeMoneyText;
        MIBEVO_Show.IncentivizedComplited -= GiveReward;
    }

    private void ChangeMoneyText()
    {
        moneyText.text = PlayerData.Gold.ToString();
    }

    private int GetPrice(Products product)
    {
        // Prices are fixed at 1200 for seeds, 1800 for the second seeds, 800 for fertilizer and
        // 600 for water. An unlisted product costs 0.
        switch (product)
        {
            case Products.Seeds:
                return 1200;
            case Products.Seeds2:
                return 1800;
            case Products.Fertilizer:
                return 800;
            case Products.Water:
                return 600;
        }

        return 0;
    }


    void BuyFertilizer()
    {
        // Takes the first fertilizer trailer only, while the other buy methods refill every
        // matching trailer.
        var playerTrailer = PlayerData.instance.playerTrailers.FirstOrDefault(
            i => i.type == TraktorInstrumentType.Fertilizer);


        int fertilizerToBuy = GetPrice(Products.Fertilizer);

        // Only the price is compared. For example, with 1000 gold, fertilizer at 800 goes through
        // and leaves 200, while seeds at 1200 return with nothing changed.
        if (fertilizerToBuy > PlayerData.Gold)
            return;
        PlayerData.Gold -= fertilizerToBuy;
        // The trailer is refilled to full whatever amount was left.
        playerTrailer.Capacity = playerTrailer.MaxCapacity;
        if(GameManager.instance.taskController)
            GameManager.instance.taskController.FertilizerBought++;
        seedsButton.interactable = false;
    }

    void BuySeeds()
    {
        int seedsToBuy = GetPrice(Products.Seeds);

        if (seedsToBuy > PlayerData.Gold)
            return;

        PlayerData.Gold -= seedsToBuy;

        foreach (var playerTrailer in PlayerData.instance.playerTrailers)
        {
            // Both seeder types are refilled, so a seeder and a ZGB_Seeder in playerTrailers both
            // reach MaxCapacity for one payment.
            if (playerTrailer.type == TraktorInstrumentType.Seeder || playerTrailer.type == TraktorInstrumentType.ZGB_Seeder)
            {
                playerTrailer.Capacity = playerTrailer.MaxCapacity;
            }

        }
        if(GameManager.instance.taskController)
            GameManager.instance.taskController.SeedsBought++;
        seedsButton.interactable = false;
    }
    void BuySeedsTwo()
    {

        // Same refill as BuySeeds at the higher price. It also disables the second button instead
        // of the first.
        int seedsToBuy = GetPrice(Products.Seeds2);

        if (seedsToBuy > PlayerData.Gold)
            return;

        PlayerData.Gold -= seedsToBuy;

        foreach (var playerTrailer in PlayerData.instance.playerTrailers)
        {
            if (playerTrailer.type == TraktorInstrumentType.Seeder || playerTrailer.type == TraktorInstrumentType.ZGB_Seeder)
            {
                playerTrailer.Capacity = playerTrailer.MaxCapacity;
            }

        }
        if(GameManager.instance.taskController)
            GameManager.instance.taskController.SeedsBought++;
        fertilizerButton.interactable = false;
    }

    void BuyWater()
    {
        int waterToBuy = GetPrice(Products.Water);

        if (waterToBuy > PlayerData.Gold)
            return;

        PlayerData.Gold -= waterToBuy;

        foreach (var playerTrailer in PlayerData.instance.playerTrailers)
        {
            // Both sprinkler types are refilled from one water purchase.
            if (playerTrailer.type == TraktorInstrumentType.Sprinkler || playerTrailer.type == TraktorInstrumentType.Rapid_Sprinkler)
            {
                playerTrailer.Capacity = playerTrailer.MaxCapacity;
            }

        }
        if(GameManager.instance.taskController)
            GameManager.instance.taskController.WatherBought++;
        seedsButton.interactable = false;
    }
}
