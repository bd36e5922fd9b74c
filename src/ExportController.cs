/*
 * Writes the placed track to a CSV file with semicolon separators in the export folder, then opens
 * the file. StartExport finds the object that borders InterfaceController's starting point and
 * writes a "Lift" row for that point. AddRowFromGameObject then writes one row per object and
 * recurses into neighbours, so rows follow the track from the start. Each object row gets the next
 * id from counter, starting at 1. Coordinates are formatted with y and z swapped.
 */
using RuntimeGizmos;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class ExportController : MonoBehaviour
{
    private InterfaceController interfaceController;
    private StringBuilder csv = new StringBuilder();
    // Used to assign ids for exported Objects
    private int counter = 1;

    // Use this for initialization
    void Start ()
    {
        interfaceController = this.gameObject.GetComponent<InterfaceController>();
    }

    internal void StartExport()
    {
        // The builder and counter are reset so that each export starts fresh.
        this.csv = new StringBuilder();

        this.csv.AppendLine("Trassenbezeichnung;TrassenID;Rotation(Quaternion);Rotation(Euler);Position(Schwerpunkt);Schnittstelle1(ZentralerPunkt);Schnittstelle2;Schnittstelle3;Spezialtext");
        this.counter = 1;

        Vector3[] startInterfaceArray = interfaceController.startingPoints;
        // Index 4 is the interface center point, and it is used for every match.
        Vector3 startInterface = startInterfaceArray[4];
        GameObject startGameObject = null;

        // Search for startObject in scene
        foreach (ComponentScript c in GameObject.Find("Playground_Objects").GetComponentsInChildren<ComponentScript>())
        {
            foreach (var item in c.neighbours)
            {
                // Unity's Vector3 == compares approximately, so the stored neighbour center only
                // has to be close to the start point.
                if (startInterface == item.Key[4])
                {
                    startGameObject = c.gameObject;
                    break;
                }
            }
            if (startGameObject != null)
            {
                break;
            }
        }

        if (startGameObject != null)
        {
            // The lift row has id 0 and only the start center point, with "-" in every other
            // column.
            string row = string.Format("{0};{1};{2};{3};{4};{5};{6};{7};{8}", "Lift", "0", "-", "-", "-", ConvertAndReorder(startInterface), "-", "-", "-");
            this.csv.AppendLine(row);
            // Passing 0 means any neighbour whose number is above 0 is followed.
            AddRowFromGameObject(startInterface, startGameObject, 0);
            string fileName = "export" + System.DateTime.Now.ToString("MMddyyyyHHmmss") + ".csv";
            File.WriteAllText(Config.Export_PATH + @"\" + fileName, this.csv.ToString());
            // Opens the file with the program the system assigns to CSV files.
            Application.OpenURL(Config.Export_PATH + @"\" + fileName);
        }
        else
        {
            Debug.LogError("Kein StartObjekt gefunden");
        }
    }

    void AddRowFromGameObject(Vector3 currentInterface, GameObject currentObject, int numberLastGameObject)
    {
        ComponentScript currentComponent = currentObject.GetComponent<ComponentScript>();
        Transform componentTransform = currentObject.transform;

        // Get write/edit values for Interfaces
        string otherInterfaceFirst = "-";
        string otherInterfaceSecond = "-";
        string otherInterfaceThird = "-";
        // Exactly three interface columns are written, one for each of indices 0 to 2, and a null
        // interface gives "-".
        if (currentComponent.interfaces[0] != null)
        {
            otherInterfaceFirst = ConvertAndReorder(currentObject.transform.TransformPoint(currentComponent.interfaces[0].InterfaceVectors[4]));
        }
        if (currentComponent.interfaces[1] != null)
        {
            otherInterfaceSecond = ConvertAndReorder(currentObject.transform.TransformPoint(currentComponent.interfaces[1].InterfaceVectors[4]));
        }
        if (currentComponent.interfaces[2] != null)
        {
            otherInterfaceThird = ConvertAndReorder(currentObject.transform.TransformPoint(currentComponent.interfaces[2].InterfaceVectors[4]));
        }

        // Special text for the connector (angle or speed changer)
        string specialText = "-";
        if(currentComponent.connectorAngle != 0)
        {
            specialText = "Winkel " + currentComponent.connectorAngle + " Grad";
        }
        // The speed-changer text is checked last, so it replaces the angle text if both apply.
        if (currentComponent.IsSpeedChanger())
        {
            specialText = "V-Wandler-Stärke: " + currentComponent.speedStrength;
        }

        string row = string.Format("{0};{1};{2};{3};{4};{5};{6};{7};{8}", currentComponent.GetLibraryName(), counter, ConvertAndReorder(componentTransform.rotation), ConvertAndReorder(componentTransform.rotation.eulerAngles), ConvertAndReorder(componentTransform.position), otherInterfaceFirst, otherInterfaceSecond, otherInterfaceThird, specialText);
        counter++;

        this.csv.AppendLine(row);

        foreach (var item in currentComponent.neighbours)
        {
            // Neighbours marked "Start" name no scene object, so they are skipped.
            if (!item.Value.Equals("Start"))
            {
                string[] splitResult = item.Value.Split('_');
                // The number after the last underscore is taken. For example, "Curve_12" gives 12,
                // and int.Parse throws if that part is not numeric.
                int numberCurrentGameObject = int.Parse(splitResult[splitResult.Length - 1]);
                // Only higher-numbered neighbours are visited, so the walk never goes back to the
                // object it came from. For example, from object 3 with neighbours 2 and 5, only 5
                // is visited.
                if (numberCurrentGameObject > numberLastGameObject)
                {
                    GameObject nextGameObject = GameObject.Find(item.Value);
                    Vector3 nextInterface = nextGameObject.transform.TransformPoint(item.Key[4]);
                    // Each step recurses, so the call depth grows with the length of the track.
                    AddRowFromGameObject(nextInterface, nextGameObject, numberCurrentGameObject);
                }
            }
        }
    }
    /**
     * z- und y-Werte müssen getauscht werden, damit das Export-CSV mit der AR-App kompatibel ist.
     */
    string ConvertAndReorder(Vector3 vector)
    {
        string toReturn = string.Empty;

        float x = vector.x;
        float y = vector.y;
        float z = vector.z;

        // "G4" keeps four significant digits. For example, 12.3456 becomes "12.35".
        toReturn += (x).ToString("G4");
        toReturn += ", " + (z).ToString("G4");
        // The vector (1, 2, 3) is written as "(1, 3, 2)".
        toReturn += ", " + (y).ToString("G4");

        return "(" + toReturn + ")";
    }

    /**
     * z- und y-Werte müssen getauscht werden, damit das Export-CSV mit der AR-App kompatibel ist.
     */
    string ConvertAndReorder(Quaternion qua)
    {
        string toReturn = string.Empty;

        float x = qua.x;
        float y = qua.y;
        float z = qua.z;
        float w = qua.w;

        toReturn += (x).ToString("G4");
        toReturn += ", " + (z).ToString("G4");
        toReturn += ", " + (y).ToString("G4");
        // The order is x, z, y, w, and w stays last.
        toReturn += ", " + (w).ToString("G4");

        return "(" + toReturn + ")";
    }
}
