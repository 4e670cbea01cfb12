/*
 * Covers the money side of play: grain poured from the harvester into the trailer and sold, the
 * shop, biogas plant and water stand, the fuel and repair stations, and the garage that changes
 * the player's car. Harvested sets up career mission 4 with the harvester's work done and its tube
 * touching the trailer, and Pour keeps the tube in contact for a given number of frames. Visit
 * touches a station's trigger with a car and steps one frame; Leave ends that contact. Gold, fuel
 * and trailer contents live in the static PlayerData, which tests set directly before they assert
 * exact amounts.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class SellBuyServiceGarageTests : Play
{
    // The harvest mission: the harvester reaps 6 cells, its tube over the trailer.
    static GameScene Harvested()
    {
        // Mission 4 starts with the field ripe and the harvester as the player's car.
        GameScene scene = GameScene.Start(GameRegime.Career, 4);
        Host.Click(scene.Button("GameGUI/HarvesterGUI/ReelToWorkStateButton"));
        scene.WorkField(scene.harvester.GetComponent<Collider>(), scene.fields[1]);
        Host.Click(scene.Button("GameGUI/HarvesterGUI/FillTubeButton"));
        Host.Touch(scene.harvesterTube, scene.Trigger(scene.cargo));
        return scene;
    }

    static void Pour(GameScene scene, int frames)
    {
        for (int i = 0; i < frames; i++)
        {
            // One Stay, then one frame per pass, so the argument is the number of frames the tube
            // pours over.
            Host.Stay(scene.harvesterTube, scene.Trigger(scene.cargo));
            Engine.Frame();
        }
    }

    static void Visit(GameScene scene, CarEvents station, Collider car)
    {
        Host.Touch(scene.Trigger(scene.Station(station)), car);
        Engine.Frame();
    }

    static void Leave(GameScene scene, CarEvents station, Collider car)
    {
        Host.Leave(scene.Trigger(scene.Station(station)), car);
    }

    [Fact]
    public void HarvestPouredIntoTheTrailerIsSoldAtTheSellPoint()
    {
        GameScene scene = Harvested();
        // Ten frames move all 6 units from the harvester into the trailer, and the task counts
        // them as loaded.
        Pour(scene, 10);

        Assert.Equal(6, scene.cargo.ContainerCapacity);
        Assert.Equal(0, scene.gameManager.currentPlayerCarInfo.Capacity);
        Assert.Equal(6, scene.taskController.LoadedInContainer);

        int gold = PlayerData.Gold;
        Host.Touch(scene.sellPoint, scene.Trigger(scene.cargo));
        // Selling 6 units brings 1 gold, against 600 for the full 3000 in the next test, and
        // leaves the trailer empty and the button hidden.
        Assert.True(Host.Click(scene.gameManager.sellButton));
        Assert.Equal(gold + 1, PlayerData.Gold);
        Assert.Equal(0, scene.cargo.ContainerCapacity);
        Assert.Equal(1, scene.taskController.Sold);
        Assert.False(scene.gameManager.sellButton.gameObject.activeSelf);
    }

    [Fact]
    public void FullTrailerRefusesGrainAndFetchesTheFullPrice()
    {
        GameScene scene = Harvested();
        Collider cargo = scene.Trigger(scene.cargo);
        Host.Touch(scene.sellPoint, cargo);
        // Before any pour, the sell point shows no button.
        Assert.False(scene.gameManager.sellButton.gameObject.activeSelf);
        Host.Leave(scene.sellPoint, cargo);

        // At MaxCapacity the level marker sits at y 2, and a further pour is refused: 3000 stays,
        // the full message shows, and the harvester keeps its 6.
        scene.cargo.ContainerCapacity = scene.cargo.MaxCapacity;
        Assert.Equal(2f, scene.cargo.transform.Find("Level").localPosition.y);
        Pour(scene, 1);
        Assert.Equal(3000, scene.cargo.ContainerCapacity);
        Assert.Contains("Trailer is full!", Host.Screen());
        Assert.Equal(6, scene.gameManager.currentPlayerCarInfo.Capacity);
        Assert.Equal(0, scene.taskController.LoadedInContainer);

        // Touching and then leaving hides the button again; a fresh touch brings it back, and the
        // full trailer sells for 600.
        Host.Touch(scene.sellPoint, cargo);
        Host.Leave(scene.sellPoint, cargo);
        Assert.False(scene.gameManager.sellButton.gameObject.activeSelf);
        Host.Touch(scene.sellPoint, cargo);
        int gold = PlayerData.Gold;
        Host.Click(scene.gameManager.sellButton);
        Assert.Equal(gold + 600, PlayerData.Gold);
    }

    [Fact]
    public void ShopSellsSeedsIntoTheTrailerThatUnloadsThemAtHome()
    {
        GameScene scene = GameScene.Start();
        Collider tractor = scene.Body(scene.cars[0]);
        // With no hitched trailer, the shop refuses and stays closed.
        Visit(scene, CarEvents.Shop, tractor);
        Assert.Contains("You don’t have any trailer.", Host.Screen());
        Assert.False(scene.shop.gameObject.activeSelf);
        Leave(scene, CarEvents.Shop, tractor);

        scene.Hitch(scene.container);
        Visit(scene, CarEvents.Shop, tractor);
        // Seeds cost 1200 against 400 gold, and while the shop is open timeScale is 0.
        Assert.Equal("SEEDS 1200 400", scene.shop.name1.text + " " + scene.shop.seedsPriceText.text + " " + scene.shop.moneyText.text);
        Assert.Equal(0f, Time.timeScale);
        // The first seed click buys nothing; earn brings gold to 1200, so after the trailer is
        // emptied the second click spends it all and fills trailer 1 to 3000.
        Host.Click(scene.shop.seedsButton);
        Assert.Equal(0, scene.taskController.SeedsBought);
        Host.Click(scene.shop.earnButton);
        PlayerData.instance.playerTrailers[1].Capacity = 0;
        Host.Click(scene.shop.seedsButton);
        Assert.Equal(0, PlayerData.Gold);
        Assert.Equal(3000, PlayerData.instance.playerTrailers[1].Capacity);
        Assert.Equal(1, scene.taskController.SeedsBought);
        // With 1800 gold one fertilizer purchase succeeds and leaves 0, so the second fails.
        PlayerData.Gold = 1800;
        Assert.True(Host.Click(scene.shop.fertilizerButton));
        Assert.False(Host.Click(scene.shop.fertilizerButton));
        Assert.Equal(0, PlayerData.Gold);
        Host.Click(scene.shop.homeButton);
        Assert.False(scene.shop.gameObject.activeSelf);
        Assert.Equal(1f, Time.timeScale);

        // Bringing the trailer home unloads the seeds: one delivery is counted and SeedsBought is
        // cleared.
        Host.Touch(scene.Trigger(scene.Station(CarEvents.Home)), scene.Body(scene.container.gameObject));
        Assert.Equal(1, scene.taskController.DeliveredToHomeStore);
        Assert.False(scene.container.GetComponent<ShopCargo>().SeedsBought);
    }

    [Fact]
    public void BiogasPlantAndWaterStandSellTheirGoods()
    {
        GameScene scene = GameScene.Start();
        Collider tractor = scene.Body(scene.cars[0]);
        scene.Hitch(scene.container);
        // With nothing bought, the home station counts no delivery.
        Host.Touch(scene.Trigger(scene.Station(CarEvents.Home)), scene.Body(scene.container.gameObject));
        Assert.Equal(0, scene.taskController.DeliveredToHomeStore);

        // Fertilizer costs 800: from 400 the first click fails, earn raises gold to 1200, the
        // second leaves 400, and the third fails.
        Visit(scene, CarEvents.BioGAZO, tractor);
        Assert.Equal("FERTILIZERS 800", scene.shop.name1.text + " " + scene.shop.seedsPriceText.text);
        PlayerData.instance.playerTrailers[3].Capacity = 0;
        Host.Click(scene.shop.seedsButton);
        Host.Click(scene.shop.earnButton);
        Host.Click(scene.shop.seedsButton);
        Assert.Equal(400, PlayerData.Gold);
        Assert.False(Host.Click(scene.shop.seedsButton));
        Assert.Equal(3000, PlayerData.instance.playerTrailers[3].Capacity);
        Assert.Equal(1, scene.taskController.FertilizerBought);
        Assert.True(scene.container.GetComponent<ShopCargo>().FertilizerBought);
        Leave(scene, CarEvents.BioGAZO, tractor);

        Visit(scene, CarEvents.WaterStan, tractor);
        // Water costs 600: earn takes 400 to 1200 and one purchase leaves 600, yet trailer 1 stays
        // at 0.
        Assert.Equal("Water 600", scene.shop.name1.text + " " + scene.shop.seedsPriceText.text);
        PlayerData.instance.playerTrailers[1].Capacity = 0;
        Host.Click(scene.shop.earnButton);
        Host.Click(scene.shop.seedsButton);
        Assert.Equal(600, PlayerData.Gold);
        Assert.Equal(1, scene.taskController.WatherBought);
        Assert.Equal(0, PlayerData.instance.playerTrailers[1].Capacity);
    }

    [Fact]
    public void StationRefillsTheTankBelow80PercentForItsPriceWithAnAd()
    {
        GameScene scene = GameScene.Start(GameRegime.Career, 2);
        Assert.Equal(20f, PlayerData.Fuel);
        StringWriter log = new StringWriter();
        TextWriter output = Console.Out;
        // Console output is captured only around the visit and click, and restored before the
        // asserts so a failing assert cannot leave it redirected.
        Console.SetOut(log);
        Visit(scene, CarEvents.Refilling, scene.Body(scene.cars[0]));
        bool clicked = Host.Click(scene.gameManager.fuelButton);
        Console.SetOut(output);

        Assert.True(clicked);
        Assert.Equal(100f, PlayerData.Fuel);
        // In mission 2, filling from 20 to 100 leaves 330 gold and logs an ad.
        Assert.Equal(330, PlayerData.Gold);
        Assert.Equal(1, scene.taskController.Refueled);
        Assert.Contains("Ad shown", log.ToString());
        Assert.False(scene.gameManager.fuelButton.gameObject.activeSelf);
    }

    [Fact]
    public void StationsServeOnlyBelow80PercentAndOnlyForTheGold()
    {
        GameScene scene = GameScene.Start();
        Collider tractor = scene.Body(scene.cars[0]);
        // At exactly 80 durability repair is refused, so the station serves only below 80.
        PlayerData.Durability = 80f;
        Visit(scene, CarEvents.Repairing, tractor);
        Assert.Contains("You don't need to repair", Host.Screen());
        Assert.False(scene.gameManager.repairButton.gameObject.activeSelf);
        Leave(scene, CarEvents.Repairing, tractor);

        PlayerData.Durability = 50f;
        // A repair from 50 costs 120: 119 gold fails, and 120 succeeds and leaves 0.
        PlayerData.Gold = 119;
        Visit(scene, CarEvents.Repairing, tractor);
        Assert.Contains("Repair", Host.Screen());
        Assert.False(Host.Click(scene.gameManager.repairButton));
        Leave(scene, CarEvents.Repairing, tractor);
        Assert.False(scene.gameManager.repairButton.gameObject.activeSelf);

        PlayerData.Gold = 120;
        Visit(scene, CarEvents.Repairing, tractor);
        Assert.True(Host.Click(scene.gameManager.repairButton));
        Assert.Equal(100f, PlayerData.Durability);
        Assert.Equal(0, PlayerData.Gold);
        Assert.Equal(1, scene.taskController.Repaired);
    }

    [Fact]
    public void GarageMakesTheHarvesterThePlayersCar()
    {
        GameScene scene = GameScene.Start();
        // The tractor's 30 fuel is stored in its car record, and the harvester starts with a full
        // 100.
        PlayerData.Fuel = 30f;
        Visit(scene, CarEvents.Garage, scene.Body(scene.cars[0]));
        Assert.True(Host.Click(scene.Button("GameGUI/GaragePanel/Car1")));

        Assert.Same(scene.cars[1].transform, scene.gameManager.playerTransform);
        Assert.Equal(100f, PlayerData.Fuel);
        Assert.Equal(30f, PlayerData.instance.playerCars[0].tankVolume);
        Assert.Same(scene.harvester, scene.fieldsController.currentInstrument);
        Assert.Contains("0%", Host.Screen());
        Assert.True(scene.gameManager.individualHarvesterGUI.gameObject.activeSelf);
    }

    [Fact]
    public void BackInTheTractorTheHarvesterInstrumentAndGuiGo()
    {
        GameScene scene = GameScene.Start();
        Visit(scene, CarEvents.Garage, scene.Body(scene.cars[0]));
        Host.Click(scene.Button("GameGUI/GaragePanel/Car1"));
        // Going back to Car0 makes the tractor the player's car, clears the instrument and hides
        // the harvester GUI.
        Host.Click(scene.Button("GameGUI/GaragePanel/Car0"));

        Assert.Same(scene.cars[0].transform, scene.gameManager.playerTransform);
        Assert.Null(scene.fieldsController.currentInstrument);
        Assert.False(scene.gameManager.individualHarvesterGUI.gameObject.activeSelf);
    }
}
