/*
 * Covers buying a field through its dialog and hiring the field's worker, who carries out one
 * season step per hire. Each test starts a scene, drives the first car onto a trigger with
 * WalkOnto and reads dialog text through Host.Screen. Buttons are found by path with ButtonOf and
 * clicked as Accept, Deny or Ok. Opening a dialog is expected to pause time (timeScale 0) and
 * closing it to restore 1. After each choice the tests check gold, the bought flag and the
 * FieldBought and WorkerHired counters; StartWithFieldBought is the shared setup for the worker
 * tests.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class FieldAndWorkerTests : Play
{
    static Button ButtonOf(Component owner, string path)
    {
        // Transform.Find returns null for a path that does not exist, so a wrong path throws here
        // instead of quietly passing.
        return owner.transform.Find(path).GetComponent<Button>();
    }

    static void WalkOnto(GameScene scene, Collider trigger)
    {
        // Touches the trigger with the first car's body collider, as if the player drove onto it.
        Host.Touch(scene.Body(scene.cars[0]), trigger);
    }

    static void AssertField(Field field, FieldState state, TraktorInstrumentType next)
    {
        // fieldCells is a two-dimensional array, so Cast flattens it for Assert.All. Every cell
        // must be in the given state, and the field must ask for next as its following implement.
        Assert.All(field.fieldCells.Cast<FieldCell>(), c => Assert.Equal(state, c.cellInfo.state));
        Assert.Equal(next, field.fieldRequiresInstrument);
    }

    static GameScene StartWithFieldBought()
    {
        GameScene scene = GameScene.Start();
        BuyField(scene);
        return scene;
    }

    [Fact]
    public void WalkingOntoAFieldNotBoughtOffersItAndAcceptingBuysIt()
    {
        GameScene scene = GameScene.Start();
        Field field = scene.fields[0];
        Assert.False(scene.worker.gameObject.activeInHierarchy);

        // Walking onto the buy zone pauses the game and offers the field for 300 without the
        // not-enough-money warning.
        WalkOnto(scene, scene.buyFieldPart);
        Assert.Equal(0f, Time.timeScale);
        Assert.Contains("Buy this field for 300?", Host.Screen());
        Assert.DoesNotContain("Not enough money", Host.Screen());

        // Accepting buys the field. 100 gold left after a 300 price means 400 before it. The
        // marker and worker appear, FieldBought reads 1, time resumes and the offer leaves the
        // screen.
        Assert.True(Host.Click(ButtonOf(scene.dialog, "Window/Accept")));
        Assert.True(field.fieldInfo.bought);
        Assert.True(field.marker.activeSelf);
        Assert.Equal(100, PlayerData.Gold);
        Assert.True(scene.worker.gameObject.activeInHierarchy);
        Assert.Equal(1, scene.taskController.FieldBought);
        Assert.Equal(1f, Time.timeScale);
        Assert.DoesNotContain("Buy this field for 300?", Host.Screen());
    }

    [Fact]
    public void HiredWorkerWorksTenSecondsThenPlowsTheWholeFieldAndIsPaid()
    {
        GameScene scene = StartWithFieldBought();
        TextMesh progress = scene.worker.transform.Find("Progress").GetComponent<TextMesh>();

        // Walking onto the worker pauses the game and offers the plow step for 100.
        WalkOnto(scene, scene.Trigger(scene.worker));
        Assert.Equal(0f, Time.timeScale);
        Assert.Contains("Plow ", Host.Screen());
        Assert.Contains(" this field for 100", Host.Screen());
        Assert.True(Host.Click(ButtonOf(scene.workerDialog, "Window/Accept")));
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(1, scene.taskController.WorkerHired);

        // Progress runs over ten seconds: 5.5 s shows 50% and 10.5 s shows 100%. The cells are
        // still raw at that point.
        Host.Run(5.5f);
        Assert.Equal("50%", progress.text);
        Host.Run(5f);
        Assert.Equal("100%", progress.text);
        AssertField(scene.fields[0], FieldState.Raw, TraktorInstrumentType.Plow);
        // The 100 fee is not taken at hiring. It goes only when the result lands, one second after
        // progress reaches 100%.
        Assert.Equal(100, PlayerData.Gold);

        Host.Run(1f);
        AssertField(scene.fields[0], FieldState.Plowed, TraktorInstrumentType.Seeder);
        Assert.Equal(0, PlayerData.Gold);
        // The finish report pauses the game again, and its Ok button resumes it.
        Assert.Equal(0f, Time.timeScale);
        Assert.Contains("Worker has plowed the field ", Host.Screen());
        Assert.True(Host.Click(ButtonOf(scene.workerFinishDialog, "Window/Ok")));
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void TooLittleGoldOrNoKeepsTheFieldAndTheDialogRestsThreeSeconds()
    {
        GameScene scene = GameScene.Start();
        // 200 is below the 300 price, so the dialog warns and the Accept click is refused (Click
        // returns false).
        PlayerData.Gold = 200;

        WalkOnto(scene, scene.buyFieldPart);
        Assert.Contains("Not enough money", Host.Screen());
        Assert.False(Host.Click(ButtonOf(scene.dialog, "Window/Accept")));
        // Deny resumes time and leaves the field unbought, the gold at 200 and the worker hidden.
        Assert.True(Host.Click(ButtonOf(scene.dialog, "Window/Deny")));
        Assert.Equal(1f, Time.timeScale);
        Assert.False(scene.fields[0].fieldInfo.bought);
        Assert.Equal(200, PlayerData.Gold);
        Assert.False(scene.worker.gameObject.activeInHierarchy);

        // Walking on again at once brings no offer. After 3.1 s it returns, so a denied dialog
        // rests for about three seconds.
        WalkOnto(scene, scene.buyFieldPart);
        Assert.DoesNotContain("Buy this field for 300?", Host.Screen());
        Host.Run(3.1f);
        WalkOnto(scene, scene.buyFieldPart);
        Assert.Contains("Buy this field for 300?", Host.Screen());
    }

    [Fact]
    public void ABoughtFieldStaysBoughtAfterASaveAndNeverAsksAgain()
    {
        StartWithFieldBought();
        // Application.Quit is expected to save. The next Start then loads the field as bought:
        // marker on, buy zone hidden, worker active, no offer and gold still 100.
        Application.Quit();

        GameScene scene = GameScene.Start();
        Assert.True(scene.fields[0].fieldInfo.bought);
        Assert.True(scene.fields[0].marker.activeSelf);
        Assert.False(scene.buyField.gameObject.activeInHierarchy);
        Assert.True(scene.worker.gameObject.activeInHierarchy);
        WalkOnto(scene, scene.buyFieldPart);
        Assert.DoesNotContain("Buy this field for 300?", Host.Screen());
        Assert.Equal(100, PlayerData.Gold);

        // the field mission leaves the owned field its worker
        GameScene mission = GameScene.Start(GameRegime.Career, 3);
        // Career mission 3 asks for a field purchase, yet the field already owned keeps its worker
        // active.
        Assert.Equal(ItemType.FieldBought, mission.taskController.currentTask.actionRequired);
        Assert.True(mission.worker.gameObject.activeInHierarchy);
    }

    [Fact]
    public void WorkerTakesTheFieldThroughTheSeasonAndEarns250FromTheHarvest()
    {
        GameScene scene = StartWithFieldBought();
        PlayerData.Gold = 1000;
        // Each row holds the text in the hire offer, the state every cell must reach, the
        // implement the field then requires, and text from the finish report.
        var steps = new[]
        {
            ("Plow ", FieldState.Plowed, TraktorInstrumentType.Seeder, "Worker has plowed the field "),
            ("Sow ", FieldState.Seeded, TraktorInstrumentType.Sprinkler, "Worker has bought seeds, sowed the field "),
            ("Pour ", FieldState.Wet, TraktorInstrumentType.Fertilizer, " Worker has poured the field "),
            ("Fertilize ", FieldState.ReadyToBeHarvested, TraktorInstrumentType.Harvester, "Worker has bought all necessary things, completed "),
            ("Harvest the crop ", FieldState.Raw, TraktorInstrumentType.Plow, "Worker has harvested the field and earned 250")
        };
        foreach (var (offer, state, next, report) in steps)
        {
            // 2 s pass before each offer, after the dialogs of the previous step have been closed.
            Host.Run(2f);
            WalkOnto(scene, scene.Trigger(scene.worker));
            Assert.Contains(offer, Host.Screen());
            Host.Click(ButtonOf(scene.workerDialog, "Window/Accept"));
            Host.Run(5f);
            // Walking on 5 s into a job must not offer another one while the worker is busy.
            WalkOnto(scene, scene.Trigger(scene.worker));
            Assert.DoesNotContain(offer, Host.Screen());
            // 5 + 6.5 = 11.5 s after hiring, past the ten seconds of work and the further second
            // before the result lands.
            Host.Run(6.5f);
            AssertField(scene.fields[0], state, next);
            Assert.Contains(report, Host.Screen());
            Host.Click(ButtonOf(scene.workerFinishDialog, "Window/Ok"));
            // Click results go unchecked here, so the harvest message's Ok is clicked on every
            // step, including steps where that message may not be showing.
            Host.Click(ButtonOf(scene.gui, "HarvestFinishMessage/Ok"));
        }
        // 850 is 1000 minus 100 for each of the four steps before the harvest, plus the 250 named
        // in the harvest report.
        Assert.Equal(1000 - 4 * 100 + 250, PlayerData.Gold);
        Assert.Equal(5, scene.taskController.WorkerHired);
    }

    [Fact]
    public void WorkerWithTooLittleGoldCannotBeHiredAndNoPlaysOn()
    {
        GameScene scene = StartWithFieldBought();
        // 99 is one short of the 100 fee.
        PlayerData.Gold = 99;

        WalkOnto(scene, scene.Trigger(scene.worker));
        Assert.Contains("Not enough money", Host.Screen());
        Assert.False(Host.Click(ButtonOf(scene.workerDialog, "Window/Accept")));
        Assert.True(Host.Click(ButtonOf(scene.workerDialog, "Window/Deny")));
        Assert.Equal(1f, Time.timeScale);
        // 12 s, longer than a full job, must leave the field raw, no hire counted and the gold
        // untouched.
        Host.Run(12f);
        AssertField(scene.fields[0], FieldState.Raw, TraktorInstrumentType.Plow);
        Assert.Equal(0, scene.taskController.WorkerHired);
        Assert.Equal(99, PlayerData.Gold);
    }
}
