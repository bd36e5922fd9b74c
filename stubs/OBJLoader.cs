// Replacement of the OBJ loader plug-in, written from its caller (LibraryController.CreateMeshFromFile):
// OBJLoader.LoadOBJ(Stream) parses the file, the Mesh extension LoadOBJ(data) fills a mesh with it.
// Only "v" and "f" lines are used; every other line is ignored.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace UnityExtension
{
    /// <summary>
    /// The parsed content of an OBJ file: the positions and the faces as triangles (zero-based indices).
    /// </summary>
    public class OBJData
    {
        public List<Vector3> vertices = new List<Vector3>();
        public List<int> triangles = new List<int>();
    }

    public static class OBJLoader
    {
        /// <summary>
        /// Reads the whole stream (the caller closes it).
        /// </summary>
        public static OBJData LoadOBJ(Stream stream)
        {
            OBJData data = new OBJData();
            StreamReader reader = new StreamReader(stream);
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                string[] parts = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length > 3 && parts[0] == "v")
                {
                    data.vertices.Add(new Vector3(ParseFloat(parts[1]), ParseFloat(parts[2]), ParseFloat(parts[3])));
                }
                else if (parts.Length > 3 && parts[0] == "f")
                {
                    // Corners are "v", "v/vt", "v//vn" or "v/vt/vn"; the polygon becomes a fan around its first corner.
                    int[] corners = new int[parts.Length - 1];
                    for (int i = 1; i < parts.Length; i++)
                    {
                        int index = int.Parse(parts[i].Split('/')[0], CultureInfo.InvariantCulture);
                        // OBJ indices start at 1; a negative index counts back from the last position read so far.
                        corners[i - 1] = index > 0 ? index - 1 : data.vertices.Count + index;
                    }
                    for (int i = 1; i + 1 < corners.Length; i++)
                    {
                        data.triangles.Add(corners[0]);
                        data.triangles.Add(corners[i]);
                        data.triangles.Add(corners[i + 1]);
                    }
                }
            }
            return data;
        }

        private static float ParseFloat(string text)
        {
            return float.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
        }
    }

    public static class OBJMeshExtension
    {
        /// <summary>
        /// Fills the mesh with the faces of the data: one mesh vertex per position that a face uses, in order
        /// of first use.
        /// </summary>
        public static void LoadOBJ(this Mesh mesh, OBJData data)
        {
            List<Vector3> vertices = new List<Vector3>();
            Dictionary<int, int> meshIndex = new Dictionary<int, int>();
            int[] triangles = new int[data.triangles.Count];
            for (int i = 0; i < triangles.Length; i++)
            {
                int position = data.triangles[i];
                if (!meshIndex.ContainsKey(position))
                {
                    meshIndex[position] = vertices.Count;
                    vertices.Add(data.vertices[position]);
                }
                triangles[i] = meshIndex[position];
            }
            mesh.vertices = vertices.ToArray();
            mesh.triangles = triangles;
            mesh.RecalculateNormals();
            mesh.RecalculateBounds();
        }
    }
}
