/*
 * Checks hitching implements to the tractor and working fields[1] through its season: plow,
 * seeder, sprinkler, fertilizer, then harvester. Work hitches an implement, clicks its GUI button,
 * waits the given time and sweeps the implement's trigger over the field. Trailer finds the player
 * trailer of a given type in PlayerData, and States flattens a field's cell states. Seeder and
 * fertilizer trailers are expected to lose one unit per cell worked, and the harvester's load to
 * gain one. Each full pass is expected to show a success message and set the field's next required
 * implement.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class HitchAndFieldTests : Play
{
    static PlayerTrailer Trailer(TraktorInstrumentType type)
    {
        // First throws when no trailer has the given type.
        return PlayerData.instance.playerTrailers.First(t => t.type == type);
    }

    static FieldState[] States(Field field)
    {
        return field.fieldCells.Cast<FieldCell>().Select(c => c.cellInfo.state).ToArray();
    }

    // Lowers the hitched implement with its button, waits for it and drives it over the field.
    static void Work(GameScene scene, TraktorInstrument instrument, string button, float wait)
    {
        Assert.True(scene.Hitch(instrument));
        Assert.True(Host.Click(scene.Button("GameGUI/" + button)));
        // The waits passed in are 0 s for the plow, 2 s for the seeder, 10 s for the sprinkler and
        // 0.1 s for the fertilizer.
        Host.Run(wait);
        scene.WorkField(scene.Trigger(instrument), scene.fields[1]);
    }

    [Fact]
    public void PlugButtonHitchesTheImplementShowsItsGuiTakesItsTrailerAndUnhitches()
    {
        GameScene scene = GameScene.Start();
        FieldsController fields = scene.fieldsController;
        // The plug button stays hidden until an implement is in reach.
        Assert.False(fields.plugUnplugInstrument.gameObject.activeSelf);

        Assert.True(scene.Hitch(scene.seeder));

        Assert.Same(scene.seeder, fields.currentInstrument);
        Assert.True(scene.gameManager.individualSeederGUI.gameObject.activeSelf);
        // Hitching links the seeder's trailer, whose full load shows as 100%.
        Assert.Same(Trailer(TraktorInstrumentType.Seeder), fields.CurrentTrailer);
        Assert.Contains("100%", Host.Screen());

        // The same button unhitches the implement, clears the trailer, hides the seeder GUI and
        // hides itself.
        Assert.True(Host.Click(fields.plugUnplugInstrument));
        Assert.Null(fields.currentInstrument);
        Assert.Null(fields.CurrentTrailer);
        Assert.False(scene.gameManager.individualSeederGUI.gameObject.activeSelf);
        Assert.False(fields.plugUnplugInstrument.gameObject.activeSelf);

        // an implement whose trailer sprite is left unassigned is still highlighted
        TraktorInstrument spare = Object.Instantiate(scene.plow);
        // The copy is given no trailer sprite, and one frame runs before its highlight child is
        // checked.
        spare.GetComponentInChildren<TrailerZoneChecker>().trailerSprite = null;
        Engine.Frame();
        Assert.True(spare.transform.Find("TrailerZone/HighlightTrailer").gameObject.activeSelf);

        // the sprinkler unhitched while it is being lowered
        TextWriter shown = System.Console.Out;
        // Console output is captured while the sprinkler is unhitched during lowering and ten
        // seconds run. Any exception text written there fails the test, and the original writer is
        // restored before the check.
        StringWriter console = new StringWriter();
        System.Console.SetOut(console);
        Assert.True(scene.Hitch(scene.sprinkler));
        Assert.True(Host.Click(scene.Button("GameGUI/SprinklerGUI/SprinkleButton")));
        Assert.True(Host.Click(fields.plugUnplugInstrument));
        Host.Run(10f);
        System.Console.SetOut(shown);
        Assert.DoesNotContain("Exception", console.ToString());
    }

    [Fact]
    public void PlugButtonShowsOnlyForTheTractorsHeadFacingTheTrailersWay()
    {
        GameScene scene = GameScene.Start();
        Transform tractor = scene.cars[0].transform;
        Collider zone = scene.Trigger(scene.plow.GetComponentInChildren<TrailerZoneChecker>());
        // The tractor is placed 2 units along +z from the plow.
        tractor.position = scene.plow.transform.position + Vector3.forward * 2f;

        // The tractor's body collider staying in the trailer zone does not show the plug button.
        Host.Stay(zone, scene.Body(scene.cars[0]));
        Assert.False(scene.fieldsController.plugUnplugInstrument.gameObject.activeSelf);

        // Turned around to face the plow, even the HeadTracktor collider gets no usable button,
        // and nothing is hitched.
        tractor.rotation = Quaternion.Euler(0f, 180f, 0f);
        Host.Stay(zone, tractor.Find("HeadTracktor").GetComponent<Collider>());
        Assert.False(Host.Click(scene.fieldsController.plugUnplugInstrument));
        Assert.Null(scene.fieldsController.currentInstrument);
    }

    [Fact]
    public void ImplementsWorkTheFieldThroughItsSeasonAndTheHarvesterFillsUp()
    {
        GameScene scene = GameScene.Start();
        Field field = scene.fields[1];
        FieldsController fields = scene.fieldsController;

        Work(scene, scene.plow, "PlowGUI/PlowButton", 0f);
        // The plow's Animator Active flag is set once its button is clicked.
        Assert.True(scene.plow.GetComponent<Animator>().GetBool("Active"));
        Assert.All(States(field), s => Assert.Equal(FieldState.Plowed, s));
        Assert.Contains("GREAT! YOU'VE JUST PLOWED THE FIELD", Host.Screen());
        Assert.Equal(TraktorInstrumentType.Seeder, field.fieldRequiresInstrument);
        Host.Click(fields.plugUnplugInstrument);

        Work(scene, scene.seeder, "SeederGUI/SeedButton", 2f);
        Assert.All(States(field), s => Assert.Equal(FieldState.Seeded, s));
        Assert.Contains("GREAT! YOU'VE JUST SOWED THE FIELD", Host.Screen());
        // 2994 is six cells' worth taken, one per cell. In the next test the 2995 matches five
        // cells.
        Assert.Equal(2994, Trailer(TraktorInstrumentType.Seeder).Capacity);
        Host.Click(fields.plugUnplugInstrument);

        Work(scene, scene.sprinkler, "SprinklerGUI/SprinkleButton", 10f);
        Assert.All(States(field), s => Assert.Equal(FieldState.Wet, s));
        Assert.Contains("GREAT! YOU'VE JUST WATERED THE FIELD", Host.Screen());
        Host.Click(fields.plugUnplugInstrument);

        Work(scene, scene.fertilizer, "FertilizerGUI/FertilizeButton", 0.1f);
        Assert.All(States(field), s => Assert.Equal(FieldState.Fertilized, s));
        Assert.Contains("GREAT! YOU'VE JUST FERTILIZED THE FIELD", Host.Screen());
        Assert.Equal(2994, Trailer(TraktorInstrumentType.Fertilizer).Capacity);
        Assert.Equal(TraktorInstrumentType.Harvester, field.fieldRequiresInstrument);
        Host.Click(fields.plugUnplugInstrument);
        // 25 s after fertilizing, the cells are expected to ripen to ReadyToBeHarvested on their
        // own.
        Host.Run(25f);
        Assert.All(States(field), s => Assert.Equal(FieldState.ReadyToBeHarvested, s));

        scene.gameManager.SetGarage(true);
        // Choosing Car1 in the garage switches the player to the harvester, whose reel must be set
        // to work before it cuts.
        Assert.True(Host.Click(scene.Button("GameGUI/GaragePanel/Car1")));
        Assert.True(Host.Click(scene.Button("GameGUI/HarvesterGUI/ReelToWorkStateButton")));
        scene.WorkField(scene.Trigger(scene.harvester), field);
        Assert.All(States(field), s => Assert.Equal(FieldState.Raw, s));
        // Six cells give a load of 6. Set against the 1000 that reads as 100% further below, it
        // shows as 1%.
        Assert.Equal(6, scene.gameManager.currentPlayerCarInfo.Capacity);
        Assert.Contains("1%", Host.Screen());
        Assert.Contains("GREAT! YOU'VE JUST HARVESTED THE FIELD", Host.Screen());
        Assert.Equal(TraktorInstrumentType.Plow, field.fieldRequiresInstrument);
    }

    [Fact]
    public void CellsInTheWrongStateAndFieldsNotBoughtAreSkipped()
    {
        GameScene scene = GameScene.Start();
        scene.fieldsController.SetAllCellsTo(FieldState.Plowed);
        // Field 0 is not bought, and one cell of field 1 is put back to Raw. Both are expected to
        // be skipped by the seeder.
        scene.fields[1].fieldCells[0, 0].ChangeStateTo(FieldState.Raw);

        Work(scene, scene.seeder, "SeederGUI/SeedButton", 2f);
        scene.WorkField(scene.Trigger(scene.seeder), scene.fields[0]);

        Assert.Equal(FieldState.Raw, scene.fields[1].fieldCells[0, 0].cellInfo.state);
        // Five of the six cells are sown. Because the pass is incomplete, no success message
        // appears.
        Assert.Equal(5, States(scene.fields[1]).Count(s => s == FieldState.Seeded));
        Assert.DoesNotContain("GREAT! YOU'VE JUST SOWED THE FIELD", Host.Screen());
        Assert.All(States(scene.fields[0]), s => Assert.Equal(FieldState.Plowed, s));
        Assert.Equal(2995, Trailer(TraktorInstrumentType.Seeder).Capacity);
    }

    [Fact]
    public void AnEmptySeederOrFertilizerStopsAndAFullHarvesterSaysSo()
    {
        GameScene scene = GameScene.Start();
        FieldsController fields = scene.fieldsController;
        fields.SetAllCellsTo(FieldState.Plowed);
        // A load of 2 covers two cells. The seeder then stops at 0 (shown as 0%) with the empty
        // message.
        Trailer(TraktorInstrumentType.Seeder).Capacity = 2;

        Work(scene, scene.seeder, "SeederGUI/SeedButton", 2f);
        Assert.Equal(2, States(scene.fields[1]).Count(s => s == FieldState.Seeded));
        Assert.Equal(0, Trailer(TraktorInstrumentType.Seeder).Capacity);
        Assert.Contains("0%", Host.Screen());
        Assert.Contains("Your seeding machine is empty. Buy some seeds.", Host.Screen());
        Host.Click(fields.plugUnplugInstrument);
        Host.Run(5f);

        // The same scene is reused, with the cells reset through SetAllCellsTo between sections.
        fields.SetAllCellsTo(FieldState.Wet);
        // A load of 1 fertilizes a single cell before the empty message.
        Trailer(TraktorInstrumentType.Fertilizer).Capacity = 1;
        Work(scene, scene.fertilizer, "FertilizerGUI/FertilizeButton", 0.1f);
        Assert.Equal(1, States(scene.fields[1]).Count(s => s == FieldState.Fertilized));
        Assert.Contains("Your fertilizer machine is empty. Buy some fertilizers.", Host.Screen());
        Host.Click(fields.plugUnplugInstrument);
        Host.Run(5f);

        fields.SetAllCellsTo(FieldState.ReadyToBeHarvested);
        scene.gameManager.SetGarage(true);
        Host.Click(scene.Button("GameGUI/GaragePanel/Car1"));
        // At 997, three cells fill the harvester to 1000, shown as 100%, and the rest stay
        // unharvested with the full message.
        scene.gameManager.currentPlayerCarInfo.Capacity = 997;
        Host.Click(scene.Button("GameGUI/HarvesterGUI/ReelToWorkStateButton"));
        scene.WorkField(scene.Trigger(scene.harvester), scene.fields[1]);
        Assert.Equal(3, States(scene.fields[1]).Count(s => s == FieldState.Raw));
        Assert.Equal(1000, scene.gameManager.currentPlayerCarInfo.Capacity);
        Assert.Contains("100%", Host.Screen());
        Assert.Contains("Your harvester is Full, drive to the farm trailer and pour out harves", Host.Screen());
    }
}
