/*
 * These xUnit tests drive the scene through Engine.Frame with a time step and the keys held that
 * frame, then read component state back. Each test class resets the shared scene in its
 * constructor, so every test starts from an empty scene. The tests cover camera choice by number
 * keys, tracer steering by arrow keys, and a floor material that follows an object found by its
 * tag.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

// The scene is static, so tests run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class CameraManagerTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so this clears the scene before every test.
    /// </summary>
    public CameraManagerTests() => Engine.Clear();

    /// <summary>
    /// Sets each camera's active state before any frame runs, so the first frame's start rules see
    /// these states.
    /// </summary>
    static CameraManager Cameras(bool[] active)
    {
        var manager = new GameObject("Cameras").AddComponent<CameraManager>();
        foreach (bool on in active)
        {
            var camera = new GameObject("Camera");
            camera.SetActive(on);
            manager.cameras.Add(camera);
        }
        return manager;
    }

    /// <summary>
    /// Fails unless exactly one camera is active, then returns that camera's index.
    /// </summary>
    static int ActiveIndex(CameraManager manager)
    {
        Assert.Single(manager.cameras, c => c.activeSelf);
        return manager.cameras.FindIndex(c => c.activeSelf);
    }

    [Fact]
    public void NumberKeysPickTheActiveCamera()
    {
        var manager = Cameras(new[] { true, true, true });
        // With no keys, the first frame keeps only camera 0 active when all three start active.
        Engine.Frame(0.1f);
        Assert.Equal(0, ActiveIndex(manager));
        Engine.Frame(0.1f, KeyCode.Alpha2);
        Assert.Equal(1, ActiveIndex(manager));
        // Keypad digits pick cameras the same way as the top-row digits.
        Engine.Frame(0.1f, KeyCode.Keypad3);
        Assert.Equal(2, ActiveIndex(manager));
    }

    [Theory]
    [InlineData(new[] { false, true, true }, new KeyCode[0], 1)] // the first found active stays
    [InlineData(new[] { false, false, false }, new KeyCode[0], 0)] // none active: the first is switched on
    [InlineData(new[] { true, false, false }, new[] { KeyCode.Alpha7 }, 2)] // past the list: the last
    [InlineData(new[] { true, false, false }, new[] { KeyCode.Alpha0, KeyCode.Keypad2 }, 1)] // lowest number wins, 0 last
    public void StartAndKeyRules(bool[] active, KeyCode[] keys, int expected)
    {
        var manager = Cameras(active);
        // This empty frame applies the start rules before the keys are pressed in the next frame.
        Engine.Frame(0.1f);
        Engine.Frame(0.1f, keys);
        Assert.Equal(expected, ActiveIndex(manager));
    }
}

public class TracerControllerTests
{
    public TracerControllerTests() => Engine.Clear();

    static void Near(float x, float z, Vector3 actual)
    {
        Assert.Equal(x, actual.x, 3);
        Assert.Equal(0f, actual.y, 3);
        Assert.Equal(z, actual.z, 3);
    }

    [Fact]
    public void ArrowKeysTurnTheTracerAndItsVelocity()
    {
        var tracer = new GameObject("Tracer").AddComponent<TracerController>();
        var body = tracer.GetComponent<Rigidbody>();
        // With a 1-second step, a velocity of 5 along +z moves the tracer from the origin to z 5.
        Engine.Frame(1f);
        Near(0, 5, body.velocity);
        Near(0, 5, tracer.transform.position);
        // Turning right makes the velocity +x, and the position becomes (5, 0, 5), so this frame's
        // move already uses the new velocity.
        Engine.Frame(1f, KeyCode.RightArrow);
        Near(5, 0, body.velocity);
        Near(5, 5, tracer.transform.position);
        Engine.Frame(1f, KeyCode.LeftArrow);
        Near(0, 5, body.velocity);
    }
}

public class DynamicMaterialTests
{
    public DynamicMaterialTests() => Engine.Clear();

    /// <summary>
    /// Without procedural, the renderer gets no ProceduralMaterial; otherwise the substance is the
    /// second material, not the first.
    /// </summary>
    static (Transform player, DynamicMaterial floor, ProceduralMaterial substance) Floor(string tag = "Player", bool procedural = true)
    {
        var player = new GameObject("Player") { tag = tag }.transform;
        var substance = new ProceduralMaterial();
        var floor = new GameObject("Floor");
        floor.AddComponent<MeshRenderer>().materials = procedural ? new[] { new Material(), substance } : new[] { new Material() };
        return (player, floor.AddComponent<DynamicMaterial>(), substance);
    }

    [Fact]
    public void FloorFollowsThePlayerFoundByTag()
    {
        var (player, floor, substance) = Floor();
        player.position = new Vector3(50, 0, -300);
        floor.doDebug = true;
        floor.processorUsage = ProceduralProcessorUsage.All;
        // Captures console output so the debug line can be checked, then restores standard output.
        var output = new StringWriter();
        Console.SetOut(output);
        Engine.Frame(0.1f);
        Console.SetOut(new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true });

        Assert.Equal(ProceduralProcessorUsage.All, ProceduralMaterial.substanceProcessorUsage);
        Assert.Equal(36 / 255f, substance.GetProceduralColor("planeColor").r, 4); // x 0.75 of 0..48
        Assert.Equal(floor.gridColorMin, substance.GetProceduralColor("gridColor")); // z clamped to 0
        Assert.Equal(0.085f, substance.GetProceduralFloat("gridWidth"), 4);
        Assert.Contains("Normalized Pos: (0.75, 0.00, -1.00)", output.ToString());
    }

    [Theory]
    [InlineData("Untagged", true, ProceduralLoadingBehavior.Generate)]
    [InlineData("Player", false, ProceduralLoadingBehavior.Generate)]
    [InlineData("Player", true, ProceduralLoadingBehavior.BakeAndDiscard)]
    public void WithoutPlayerOrDynamicMaterialItDisablesItselfAndNeverStarts(string tag, bool procedural, ProceduralLoadingBehavior loading)
    {
        var (_, floor, substance) = Floor(tag, procedural);
        substance.loadingBehavior = loading;
        floor.rebuildImmediately = true;
        // Two frames run, so any start step and a later update would both have had a chance to
        // write the width.
        Engine.Frame(1f);
        Engine.Frame(1f);
        Assert.False(floor.enabled);
        Assert.Equal(0f, substance.GetProceduralFloat("gridWidth"));
    }

    [Theory]
    [InlineData(true, new[] { 0.01f, 0.03f, 0.05f, 0.07f })]
    [InlineData(false, new[] { 0.01f, 0.01f, 0.05f, 0.05f })]
    public void UpdatesEveryFrameOrAtItsFrequency(bool everyFrame, float[] widths)
    {
        var (player, floor, substance) = Floor();
        floor.everyFrame = everyFrame;
        floor.rebuildImmediately = true;
        // At 2 Hz with 0.25-second frames, the floor updates on frames 1 and 3 only, so widths
        // repeat in pairs: 0.01, 0.01, 0.05, 0.05.
        floor.updateFrequencyHz = 2f;
        for (int i = 0; i < widths.Length; i++)
        {
            // Moving x from -100 in steps of 40 raises the width by 0.02 per step when the floor
            // updates every frame.
            player.position = new Vector3(-100 + 40 * i, 0, -100);
            Engine.Frame(0.25f);
            Assert.Equal(widths[i], substance.GetProceduralFloat("gridWidth"), 4);
        }
    }

    [Fact]
    public void NoAsynchronousRebuildStartsWhileOneRuns()
    {
        var (player, floor, substance) = Floor();
        Engine.Frame(0.25f);
        player.position = new Vector3(100, 0, 100);
        // The rebuild requested here for (100, 0, 100) is still running, so the next call is
        // expected not to start one; the final width 0.21 comes from this position.
        floor.UpdateMaterial();
        player.position = new Vector3(-100, 0, -100);
        floor.UpdateMaterial();
        Engine.Frame(0.25f);
        Assert.Equal(0.21f, substance.GetProceduralFloat("gridWidth"), 4);
    }
}
