/*
 * Checks what survives Application.Quit followed by a new GameScene.Start: the bought field, cell
 * states, trailer contents, the car's place, fuel and durability in the free game, and which gold
 * and level a career mission or the tutorial leaves behind. Each test plays a scene, quits, then
 * starts another in the same save folder that Play gives the test, and asserts on the loaded
 * state. States joins a field's cell states into one string, so a whole field's progress is
 * compared in one assertion.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SaveAndGoOnTests : Play
{
    static string States(Field field)
    {
        // Cast walks the two-dimensional array in row-major order, last index fastest, which fixes
        // the order of the joined states.
        return string.Join(" ", field.fieldCells.Cast<FieldCell>().Select(c => c.cellInfo.state));
    }

    [Fact]
    public void QuittingSavesTheFreeGameAndTheNextStartGoesOnFromIt()
    {
        GameScene scene = GameScene.Start();
        BuyField(scene);
        FieldCell[] cells = scene.fields[1].fieldCells.Cast<FieldCell>().ToArray();
        scene.Hitch(scene.plow);
        Host.Click(scene.Button("GameGUI/PlowGUI/PlowButton"));
        // The plow works the first three cells and the seeder then seeds cell 0, so the reloaded
        // field reads Seeded Plowed Plowed Raw Raw Raw.
        for (int i = 0; i < 3; i++)
            Host.Touch(scene.Trigger(scene.plow), scene.Trigger(cells[i]));
        Host.Click(scene.fieldsController.plugUnplugInstrument);
        scene.Hitch(scene.seeder);
        Host.Click(scene.Button("GameGUI/SeederGUI/SeedButton"));
        Host.Run(2f);
        Host.Touch(scene.Trigger(scene.seeder), scene.Trigger(cells[0]));
        Host.Click(scene.fieldsController.plugUnplugInstrument);
        // Fuel and durability set just before quitting must come back unchanged.
        PlayerData.Fuel = 30f;
        PlayerData.Durability = 40f;
        Vector3 parked = scene.cars[0].transform.position;
        Application.Quit();

        GameScene next = GameScene.Start();

        Assert.Equal(100, PlayerData.Gold);
        Assert.True(next.fields[0].fieldInfo.bought);
        Assert.False(next.buyField.gameObject.activeSelf);
        Assert.True(next.worker.gameObject.activeSelf);
        Assert.Equal("Seeded Plowed Plowed Raw Raw Raw", States(next.fields[1]));
        Assert.Equal(TraktorInstrumentType.Plow, next.fields[1].fieldRequiresInstrument);
        // After seeding a single cell the seeder trailer holds 2999.
        Assert.Equal(2999, PlayerData.instance.playerTrailers.First(t => t.type == TraktorInstrumentType.Seeder).Capacity);
        Assert.Equal(parked, next.cars[0].transform.position);
        Assert.Equal(30f, PlayerData.Fuel);
        Assert.Equal(40f, PlayerData.Durability);

        // Refuelling from 30 to 100 takes gold from 100 down to 30.
        Host.Touch(next.Body(next.cars[0]), next.Trigger(next.Station(CarEvents.Refilling)));
        Assert.True(Host.Click(next.gameManager.fuelButton));
        Assert.Equal(100f, PlayerData.Fuel);
        Assert.Equal(30, PlayerData.Gold);
        Host.Touch(next.Body(next.cars[0]), next.Trigger(next.Station(CarEvents.Repairing)));
        // With 30 gold and durability 40, the repair button shows but cannot be pressed.
        Assert.True(next.gameManager.repairButton.gameObject.activeSelf);
        Assert.False(next.gameManager.repairButton.interactable);
    }

    [Fact]
    public void FirstStartAndAStartAfterClearDataTakeTheDefaults()
    {
        // The save file is written only when the game quits.
        string saveFile = Path.Combine(saveFolder, "playerDatav0_2.dat");
        GameScene scene = GameScene.Start();
        Assert.Equal(400, PlayerData.Gold);
        Assert.Equal(1, PlayerData.highestLevel);
        Assert.False(File.Exists(saveFile));

        BuyField(scene);
        Application.Quit();
        Assert.True(File.Exists(saveFile));
        PlayerData.instance.ClearData();

        // the save file stays, but without the gold key it is not read
        GameScene next = GameScene.Start();
        Assert.True(File.Exists(saveFile));
        Assert.Equal(400, PlayerData.Gold);
        Assert.False(next.fields[0].fieldInfo.bought);
        Assert.True(next.buyField.gameObject.activeSelf);
    }

    [Fact]
    public void AWonMissionSavesItsLevelButNeitherItsGoldNorTheTutorialsGold()
    {
        // The free game's car place is saved first, so later starts can show that other saves
        // leave it alone.
        GameScene.Start().cars[0].transform.position = new Vector3(3f, 0f, 7f);
        Application.Quit();

        GameScene mission = GameScene.Start(GameRegime.Career, 1);
        mission.cars[0].transform.position = mission.finishMission.transform.position;
        Host.Touch(mission.Body(mission.cars[0]), mission.finishMission);
        // Finishing mission 1 shows 1000 and lifts gold to 3400 inside the mission.
        Assert.Contains("1000", Host.Screen());
        Assert.Equal(3400, PlayerData.Gold);

        // neither the menu's nor the mission's save loses where the free game left the cars
        Assert.Equal(new Vector3(3f, 0f, 7f), GameScene.Start().cars[0].transform.position);
        // Back in the free game, the level has risen to 2 while gold is again 400.
        Assert.Equal(2, PlayerData.highestLevel);
        Assert.Equal(400, PlayerData.Gold);

        GameScene.Start(GameRegime.Tutorial, 0);
        // The tutorial plays with 2000 gold, and quitting it does not carry that gold into the
        // free game.
        Assert.Equal(2000, PlayerData.Gold);
        Application.Quit();

        GameScene.Start();
        Assert.Equal(400, PlayerData.Gold);
        Assert.Equal(2, PlayerData.highestLevel);
    }

    [Fact]
    public void ARipeFieldComesBackWaitingForTheHarvester()
    {
        GameScene scene = GameScene.Start();
        // A field set ripe comes back needing the harvester.
        scene.fieldsController.SetAllCellsTo("Field2", FieldState.ReadyToBeHarvested);
        Application.Quit();

        GameScene next = GameScene.Start();

        Assert.All(next.fields[1].fieldCells.Cast<FieldCell>(), c => Assert.Equal(FieldState.ReadyToBeHarvested, c.cellInfo.state));
        Assert.Equal(TraktorInstrumentType.Harvester, next.fields[1].fieldRequiresInstrument);
    }
}
