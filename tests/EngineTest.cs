using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts in an empty scene, with its saved data in a folder of its own.
public abstract class EngineTest
{
    protected EngineTest()
    {
        string dir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", dir);
        EngineHost.Scenes["empty"] = () => { };
        EngineHost.LoadScene("empty");
    }

    protected static void RunSeconds(float seconds) =>
        EngineHost.RunFrames((int)Math.Ceiling(seconds / EngineHost.FrameTime) + 1);
}
