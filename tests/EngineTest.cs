using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in is static, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from a fresh scene, time, input, prefs and data folder; a test class builds its
/// objects in its constructor, since field initializers run before this reset.
/// </summary>
public abstract class EngineTest
{
    protected readonly string dataPath = Directory.CreateTempSubdirectory().FullName;

    protected EngineTest()
    {
        Host.Reset(dataPath);
    }

    protected static GameObject Go(string name, GameObject parent = null, string tag = "Untagged")
    {
        GameObject go = new GameObject(name) { tag = tag };
        go.transform.SetParent(parent?.transform);
        return go;
    }

    protected static GameObject[] Named(string name) => System.Array.FindAll(Host.Objects, o => o.name == name);

    protected static void Near(Vector3 expected, Vector3 actual) =>
        Assert.True((expected - actual).magnitude < 0.01f, $"expected {expected}, got {actual}");
}
