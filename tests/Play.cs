using System;
using System.IO;
using UnityEngine;
using Xunit;

// The game keeps static state: its tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test plays in a save folder of its own.
public abstract class Play : IDisposable
{
    protected readonly string saveFolder = Path.Combine(Path.GetTempPath(), "farm-tests-" + Guid.NewGuid().ToString("N"));

    protected Play()
    {
        Directory.CreateDirectory(saveFolder);
        Application.persistentDataPath = saveFolder;
    }

    public void Dispose()
    {
        Engine.Reset();
        Directory.Delete(saveFolder, true);
    }
}
