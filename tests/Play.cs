using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The game keeps static state: its tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test plays in a save folder of its own.
public abstract class Play : IDisposable
{
    /// <summary>
    /// A fresh GUID per instance keeps every test's saves apart from every other test's and from
    /// earlier runs.
    /// </summary>
    protected readonly string saveFolder = Path.Combine(Path.GetTempPath(), "farm-tests-" + Guid.NewGuid().ToString("N"));

    protected Play()
    {
        Directory.CreateDirectory(saveFolder);
        // Points the game's save path at this folder before any scene starts.
        Application.persistentDataPath = saveFolder;
    }

    // Walks the tractor onto the unbought field and accepts its offer.
    protected static void BuyField(GameScene scene)
    {
        scene.cars[0].transform.position = scene.buyFieldPart.transform.position;
        Host.Touch(scene.Body(scene.cars[0]), scene.buyFieldPart);
        Host.Click(scene.dialog.transform.Find("Window/Accept").GetComponent<Button>());
    }

    // A trigger zone as a scene would hold it.
    protected static T NewZone<T>() where T : Component
    {
        GameObject zone = new GameObject(typeof(T).Name);
        zone.AddComponent<BoxCollider>().isTrigger = true;
        return zone.AddComponent<T>();
    }

    public void Dispose()
    {
        Engine.Reset();
        // The delete is recursive, so whatever the test saved goes with the folder.
        Directory.Delete(saveFolder, true);
    }
}
