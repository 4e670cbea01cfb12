// One short session of the game, printing what it shows: free mode by default, or the Career mission
// whose number is given. Quitting saves, so a second run goes on from the save.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class Program
{
    /// <summary>
    /// Texts seen at the previous Show. Each Show replaces the whole list, so a text that leaves
    /// the screen and later returns is printed again.
    /// </summary>
    static List<string> shown = new List<string>();

    public static void Main(string[] args)
    {
        // Any argument is parsed as the Career mission number (a non-number throws FormatException
        // here), and any argument also skips the free session below.
        GameScene scene = args.Length > 0 ? GameScene.Start(GameRegime.Career, int.Parse(args[0])) : GameScene.Start();
        Show("Game started");
        // Cells are printed by state, in the order fieldCells enumerates them.
        foreach (Field f in scene.fields)
            Console.WriteLine(f.name + ": bought " + f.fieldInfo.bought + ", needs " + f.fieldRequiresInstrument + ", cells " + string.Join(" ", f.fieldCells.Cast<FieldCell>().Select(c => c.cellInfo.state)));
        Console.WriteLine("Tractor at " + scene.cars[0].transform.position);

        if (args.Length == 0)
            FreeSession(scene);

        Application.Quit();
        Show("Quit (saved)");
    }

    static void FreeSession(GameScene scene)
    {
        Field field = scene.fields[0];
        Transform tractor = scene.cars[0].transform;
        // When the player starts in another car, that car is put on the garage trigger and the
        // garage panel's Car0 button is clicked; the tractor's exit from the garage is then sent.
        if (scene.gameManager.playerTransform != tractor)
        {
            Collider car = scene.Body(scene.gameManager.playerTransform.gameObject);
            Collider garage = scene.Trigger(scene.Station(CarEvents.Garage));
            car.transform.position = garage.transform.position;
            Host.Touch(car, garage);
            Show("Drove into the garage");
            Host.Click(scene.Button("GameGUI/GaragePanel/Car0"));
            Host.Leave(scene.Body(tractor.gameObject), garage);
            Show("Took the tractor");
        }
        if (!field.fieldInfo.bought)
        {
            tractor.position = scene.buyFieldPart.transform.position;
            Host.Touch(scene.Body(scene.cars[0]), scene.buyFieldPart);
            Show("Drove onto the unbought field");
            Host.Click(scene.dialog.transform.Find("Window/Accept").GetComponent<UnityEngine.UI.Button>());
            Show("Bought it");
        }

        TraktorInstrument instrument = scene.fieldsController.GetInstrumentOfType(field.fieldRequiresInstrument);
        // Stops when no instrument of the needed type is found, or when the one found is the
        // harvester, which this session does not hitch.
        if (instrument == null || instrument == scene.harvester)
            return;
        scene.Hitch(instrument);
        Show("Hitched the " + instrument.name);
        Transform gui = scene.gameManager.individualPlowGUI.parent;
        // All four lowering buttons are clicked, since Host.Click skips hidden or non-interactable
        // ones; each path must still exist, or Find returns null and GetComponent throws.
        foreach (string button in new[] { "PlowGUI/PlowButton", "SeederGUI/SeedButton", "SprinklerGUI/SprinkleButton", "FertilizerGUI/FertilizeButton" })
            Host.Click(gui.Find(button).GetComponent<UnityEngine.UI.Button>());
        Host.Run(10f);
        Show("Lowered it");
        scene.WorkField(scene.Trigger(instrument), field);
        tractor.position = field.transform.position;
        Show("Drove over the field");
        Host.Run(25f);
        Show("Later");
        Host.Click(scene.fieldsController.plugUnplugInstrument);
        Show("Unhitched it");
    }

    // Prints what the screen shows that it did not show before.
    static void Show(string step)
    {
        // Only texts absent from the previous reading are listed.
        List<string> now = Host.Screen();
        Console.WriteLine("== " + step + " (gold " + PlayerData.Gold + ")");
        foreach (string text in now.Where(t => !shown.Contains(t)))
            Console.WriteLine("   " + text.Replace("\n", " / "));
        shown = now;
    }
}
