using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test gets an empty engine world with a fresh data folder.
/// </summary>
public abstract class WorldTest : IDisposable
{
    protected readonly string DataPath;

    protected WorldTest()
    {
        DataPath = Path.Combine(Path.GetTempPath(), "program-tests", Guid.NewGuid().ToString("N"));
        Engine.DataPath = DataPath;
        Engine.Reset();
        GameContext.GameLogic = null;
        GameContext.GameFlow = null;
    }

    public void Dispose()
    {
        Engine.Reset();
        GameContext.GameLogic = null;
        GameContext.GameFlow = null;
        if (Directory.Exists(DataPath))
        {
            Directory.Delete(DataPath, true);
        }
    }
}
