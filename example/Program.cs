// The start: does Unity's part for the three scripts. It builds the scene in code, then plays one
// frame of a fixed step for each line of standard input, pressing the KeyCode names on that line.
using System;
using System.Linq;
using UnityEngine;

const float step = 1f;

var tracer = new GameObject("Tracer") { tag = "Player" };
tracer.AddComponent<TracerController>();

var floor = new GameObject("Floor");
var substance = new ProceduralMaterial { name = "FloorSubstance" };
floor.AddComponent<MeshRenderer>().materials = new Material[] { substance };
floor.AddComponent<DynamicMaterial>().doDebug = true;

var cameraManager = new GameObject("Cameras").AddComponent<CameraManager>();
for (int i = 1; i <= 3; i++)
    cameraManager.cameras.Add(new GameObject("Camera " + i));

string line;
while ((line = Console.ReadLine()) != null)
{
    var keys = line.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(Enum.Parse<KeyCode>).ToArray();
    Engine.Frame(step, keys);
    Console.WriteLine("camera: {0} | tracer: {1} velocity {2} | floor: plane {3} grid {4} width {5:F3}",
        cameraManager.cameras.FirstOrDefault(c => c.activeSelf)?.name, tracer.transform.position,
        tracer.GetComponent<Rigidbody>().velocity, substance.GetProceduralColor("planeColor"),
        substance.GetProceduralColor("gridColor"), substance.GetProceduralFloat("gridWidth"));
}
