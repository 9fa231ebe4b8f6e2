using System;
using System.IO;
using UnityEngine;
using Xunit;

/* The engine stand-in is one static world: tests run one at a time, each in a fresh world */
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class World : IDisposable
{
    protected World()
    {
        Host.Reset();
        PlayerPrefs.path = Path.Combine(Path.GetTempPath(), "dogfight-tests-" + Guid.NewGuid().ToString("N"), "prefs.txt");
    }

    public void Dispose()
    {
        string dir = Path.GetDirectoryName(PlayerPrefs.path);
        if (Directory.Exists(dir)) Directory.Delete(dir, true);
    }
}
