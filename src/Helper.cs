using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class Helper : MonoBehaviour {

    public void RemoveInterfaces()
    {
        try
        {
            GameObject[] tagObjects = GameObject.FindGameObjectsWithTag("Interface");
            foreach (GameObject g in tagObjects)
            {
                Destroy(g);
            }
        }
        catch (Exception e)
        {
            Debug.LogError(e);
            //when no interface found, can occur when program starts
        }
    }

    /**
     * Returns false if any vertex lies behind the plane (beyond a small tolerance), else true. Plane is the plane defined by the interface under which we
     * want to know if the mesh is under or in front.
     */
    public bool CheckPointInsideMesh(Plane plane, Vector3 testPoint, Vector3[] vertices)
    {
        foreach (Vector3 v in vertices)
        {
            float distance = plane.GetDistanceToPoint(v);
            // The -0.05 tolerance lets vertices lie slightly behind the plane without counting as
            // behind it.
            if (distance < -0.05f)
            {
                return false;
            }
        }
        return true;
    }

    /**
     * Method to compare two interfaces. Returns true if the central points of both interfaces lie within a certain tolerance threshold, else false.
     */
    public bool CompareInterfaces(Vector3[] interfacelhs, Vector3[] interfacerhs)
    {
        // Only the centre point at index 4 is compared, with each axis tested separately.
        float tolerance = 0.00001f;

        if (Mathf.Abs(interfacelhs[4].x - interfacerhs[4].x) < tolerance
         && Mathf.Abs(interfacelhs[4].y - interfacerhs[4].y) < tolerance
         && Mathf.Abs(interfacelhs[4].z - interfacerhs[4].z) < tolerance)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Interfaces are joined with '_', null slots become "null"; an empty array makes Substring
    /// throw.
    /// </summary>
    public string ConvertToInterfaceString(ComponentInterface[] compInts)
    {
        string retString = string.Empty;
        foreach(ComponentInterface inter in compInts)
        {
            if(inter == null)
            {
                retString += "null";
            }
            else
            {
                retString += VectorArrayToString(inter.InterfaceVectors);
            }
            retString += "_";
        }
        // remove last '_'
        retString = retString.Substring(0, retString.Length-1);
        return retString;
    }

    public ComponentInterface[] ConvertToComponentInterface(string interfaceString)
    {
        string[] interfaceStrings = interfaceString.Split('_');
        ComponentInterface[] retInterfaces = new ComponentInterface[interfaceStrings.Length];
        for (int i = 0; i < interfaceStrings.Length; i++)
        {
            if (interfaceStrings[i].Equals("null"))
            {
                retInterfaces[i] = null;
            }
            else retInterfaces[i] = new ComponentInterface(StringToVectorArray(interfaceStrings[i]));
        }
        return retInterfaces;
    }

    /**
     * Converts a Vector3-Array with the size 6 (INTERFACE_POINT_SIZE) to string.
     */
    public string VectorArrayToString(Vector3[] vectorArray)
    {
        string returnString = string.Empty;
        foreach (Vector3 vec in vectorArray)
        {
            returnString += vec.x.ToString(CultureInfo.InvariantCulture) + "," + vec.y.ToString(CultureInfo.InvariantCulture) + "," + vec.z.ToString(CultureInfo.InvariantCulture) + "$";
        }
        returnString = returnString.Remove(returnString.Length - 1);
        return returnString;
    }

    /**
     * Converts a String with the format Vector1$Vector2$...Vector6 to a Vector3Array with the size 6, thus INTERFACE_POINT_SIZE.
     */
    public Vector3[] StringToVectorArray(string s)
    {
        string[] splitString = s.Split('$');
        // Fixed at six entries; more than six vectors in the string throws, and fewer leave the
        // rest at zero.
        Vector3[] returnArray = new Vector3[6];
        int i = 0;
        foreach (string vector in splitString)
        {
            string[] coordinateString = vector.Split(',');
            returnArray[i] = new Vector3(float.Parse(coordinateString[0], CultureInfo.InvariantCulture), float.Parse(coordinateString[1], CultureInfo.InvariantCulture), float.Parse(coordinateString[2], CultureInfo.InvariantCulture));
            i++;
        }
        return returnArray;
    }
}
