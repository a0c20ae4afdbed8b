using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keeps at most one entry of cameras active; the number keys pick a camera by its index in the
/// list.
/// </summary>
public class CameraManager : MonoBehaviour
{
    // Unsere CameraList. Hier wollen wir sehr einfach alle Kameras hinzufuegen.
    public List<GameObject> cameras = new List<GameObject>();
    // Sehr einfache Referenz der aktuellen Kamera um diese im Notfall wieder deaktiveren zu koennen
    private GameObject currentActiveCamera;

    // Der Awake-Block wird auch vor den restlichen Funktionen als einziges aufgerufen
    private void Awake()
    {
        // The first camera found active is kept and every camera after it is deactivated, so only
        // one remains active even if several were enabled in the scene.
        bool foundActiveCamera = false;
        // Game Objekte lassen sich sehr leicht innerhalb eine foreach Schleife aufrufen
        foreach (GameObject cam in cameras)
        {
            // Um ganz sicher zu gehen, ob die aktivierte Kamera nur eine ist, ueberpruefen wir es bevor jeder einzelnone
            // Durchlauf indem wir einfach die jeweiligen Kameras wieder deaktivieren. Natuerlich nicht die Erste
            if (foundActiveCamera)
            {
                cam.SetActive(false);
            }

            // Jetzt noch simpel ueberpruefen ob die derzeitige Kamera aktiv ist und
            // und dann einfach auf der Kameravariable speichern und die gefunden Variable auf true setzen, dann
            // wissen wir das das wir in die 1. Abfrage gehen duerfen
            if (cam.activeSelf && !foundActiveCamera)
            {
                currentActiveCamera = cam;
                foundActiveCamera = true;
            }
        }

        // Kein foundActiveCamera? Dann schalte uns einfach zu der eersten Kamera
        if (!foundActiveCamera)
        {
            // With no active camera, index 0 is activated; an empty list makes the clamp in
            // SwitchCamera yield -1 and the index throws.
            SwitchCamera(0);
        }
    }

    /// <summary>
    /// Key 1 maps to index 0 and key 0 to index 9; only one key is handled per frame, the lowest
    /// number winning.
    /// </summary>
    private void Update()
    {
        // Jetzt noch einmal die Eingaben der Zahlen durchlesen
        if (Input.GetKeyDown(KeyCode.Alpha1) || Input.GetKeyDown(KeyCode.Keypad1))
        {
            SwitchCamera(0);
        }
        else if (Input.GetKeyDown(KeyCode.Alpha2) || Input.GetKeyDown(KeyCode.Keypad2))
        {
            SwitchCamera(1);
        }
        else
            if (Input.GetKeyDown(KeyCode.Alpha3) || Input.GetKeyDown(KeyCode.Keypad3))
        {
            SwitchCamera(2);
        }
        else
                if (Input.GetKeyDown(KeyCode.Alpha4) || Input.GetKeyDown(KeyCode.Keypad4))
        {
            SwitchCamera(3);
        }
        else
                    if (Input.GetKeyDown(KeyCode.Alpha5) || Input.GetKeyDown(KeyCode.Keypad5))
        {
            SwitchCamera(4);
        }
        else
                        if (Input.GetKeyDown(KeyCode.Alpha6) || Input.GetKeyDown(KeyCode.Keypad6))
        {
            SwitchCamera(5);
        }
        else
                            if (Input.GetKeyDown(KeyCode.Alpha7) || Input.GetKeyDown(KeyCode.Keypad7))
        {
            SwitchCamera(6);
        }
        else
                                if (Input.GetKeyDown(KeyCode.Alpha8) || Input.GetKeyDown(KeyCode.Keypad8))
        {
            SwitchCamera(7);
        }
        else
                                    if (Input.GetKeyDown(KeyCode.Alpha9) || Input.GetKeyDown(KeyCode.Keypad9))
        {
            SwitchCamera(8);
        }
        else
                                        if (Input.GetKeyDown(KeyCode.Alpha0) || Input.GetKeyDown(KeyCode.Keypad0))
        {
            SwitchCamera(9);
        }
    }

    // Kreierung einer eigenen Funktion ist sinnvoll, da diese dauerhaft aufgerufen wird
    // Diese Funktion ist in meinen Augen sehr einfachhalten und erklaert sich selbst
    private void SwitchCamera(int newCameraId)
    {
        // Sollten wir weit außerhalb rumklicken dann versuchen wir das richtige einzuleiten und auf 0 zu beschraenken. 
        // Ausserdem ziehen wir uns unsere Camera List count um zu wissen wessen ueberhaupt verfuegbar ist
        newCameraId = Mathf.Clamp(newCameraId, 0, cameras.Count - 1);

        // Wieder schauen ob etwas in uns vorhanden ist. Wir deaktivieren die aktuelle Kamera. Damit wollen wir nicht
        // versehentlich in 2 Kameras gehen
        if (currentActiveCamera != null)
        {
            // The previous camera is deactivated first, so selecting the camera that is already
            // active simply reactivates it.
            currentActiveCamera.SetActive(false);
        }

        // Ziehe unserer gewuenschte Camera raus und aktiviere sie sowie speichere sie in unserer derzeitigne aktive Kamera
        // Diesmal natuerlich nicht mit foreach sondern mit index (wird spaeter noch wichtig mit dem Belegen der Kameras
        // mit 0 bis 9).
        cameras[newCameraId].SetActive(true);
        // Keys beyond the list length are clamped, so with three cameras key 7 selects index 2,
        // the last one.
        currentActiveCamera = cameras[newCameraId];
    }
}
