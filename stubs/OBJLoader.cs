// Replacement of the OBJ loader plug-in, written from its caller (LibraryController.CreateMeshFilterFromFile):
// OBJLoader.LoadOBJ(Stream) parses the file, the Mesh extension LoadOBJ(data) fills a mesh with it.
// Only "v", "vn" and "f" lines are used (texture coordinates are not kept); every other line is ignored.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace UnityExtension
{
    /// <summary>
    /// One face corner: zero-based indices into the positions and normals (-1 when absent).
    /// </summary>
    public struct OBJCorner
    {
        public int vertex;
        public int normal;
    }

    /// <summary>
    /// The parsed content of an OBJ file: positions, normals and the faces as triangles.
    /// </summary>
    public class OBJData
    {
        public List<Vector3> vertices = new List<Vector3>();
        public List<Vector3> normals = new List<Vector3>();
        // Three corners per triangle; polygons are split into triangle fans.
        public List<OBJCorner> triangleCorners = new List<OBJCorner>();
    }

    public static class OBJLoader
    {
        /// <summary>
        /// Reads the whole stream (the caller closes it). Throws a FormatException on a malformed
        /// "v", "vn" or "f" line.
        /// </summary>
        public static OBJData LoadOBJ(Stream stream)
        {
            OBJData data = new OBJData();
            StreamReader reader = new StreamReader(stream);
            string line;
            int lineNumber = 0;
            while ((line = reader.ReadLine()) != null)
            {
                lineNumber++;
                int comment = line.IndexOf('#');
                if (comment >= 0)
                {
                    line = line.Substring(0, comment);
                }
                string[] parts = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length == 0)
                {
                    continue;
                }
                try
                {
                    switch (parts[0])
                    {
                        case "v":
                            data.vertices.Add(ParseVector(parts));
                            break;
                        case "vn":
                            data.normals.Add(ParseVector(parts));
                            break;
                        case "f":
                            ParseFace(parts, data);
                            break;
                        default:
                            break;
                    }
                }
                catch (Exception e)
                {
                    throw new FormatException("OBJ line " + lineNumber + ": " + e.Message, e);
                }
            }
            return data;
        }

        private static Vector3 ParseVector(string[] parts)
        {
            if (parts.Length < 4)
            {
                throw new FormatException("three coordinates expected");
            }
            return new Vector3(ParseFloat(parts[1]), ParseFloat(parts[2]), ParseFloat(parts[3]));
        }

        private static float ParseFloat(string text)
        {
            return float.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Corners are "v", "v/vt", "v//vn" or "v/vt/vn" (vt is skipped); the polygon becomes a
        /// fan around its first corner.
        /// </summary>
        private static void ParseFace(string[] parts, OBJData data)
        {
            if (parts.Length < 4)
            {
                throw new FormatException("a face needs at least three corners");
            }
            OBJCorner[] corners = new OBJCorner[parts.Length - 1];
            for (int i = 1; i < parts.Length; i++)
            {
                string[] indices = parts[i].Split('/');
                if (indices.Length > 3)
                {
                    throw new FormatException("bad face corner \"" + parts[i] + "\"");
                }
                OBJCorner corner = new OBJCorner();
                corner.vertex = ToIndex(indices[0], data.vertices.Count);
                corner.normal = -1;
                if (indices.Length > 2 && indices[2].Length > 0)
                {
                    corner.normal = ToIndex(indices[2], data.normals.Count);
                }
                corners[i - 1] = corner;
            }
            for (int i = 1; i + 1 < corners.Length; i++)
            {
                data.triangleCorners.Add(corners[0]);
                data.triangleCorners.Add(corners[i]);
                data.triangleCorners.Add(corners[i + 1]);
            }
        }

        /// <summary>
        /// OBJ indices start at 1; a negative index counts back from the last element read so far.
        /// </summary>
        private static int ToIndex(string text, int count)
        {
            int index = int.Parse(text, NumberStyles.Integer, CultureInfo.InvariantCulture);
            int result = index > 0 ? index - 1 : count + index;
            if (index == 0 || result < 0 || result >= count)
            {
                throw new FormatException("index " + text + " out of range (" + count + " defined)");
            }
            return result;
        }
    }

    public static class OBJMeshExtension
    {
        /// <summary>
        /// Fills the mesh with the faces of the data: one mesh vertex per distinct position and
        /// normal pair used by a face, in order of first use. Normals come from the file when every
        /// corner has one, otherwise they are recalculated.
        /// </summary>
        public static void LoadOBJ(this Mesh mesh, OBJData data)
        {
            List<Vector3> vertices = new List<Vector3>();
            List<Vector3> normals = new List<Vector3>();
            Dictionary<long, int> meshIndexOfCorner = new Dictionary<long, int>();
            int[] triangles = new int[data.triangleCorners.Count];
            bool allNormals = true;
            for (int i = 0; i < triangles.Length; i++)
            {
                OBJCorner corner = data.triangleCorners[i];
                long key = (long)corner.vertex * (data.normals.Count + 1) + (corner.normal + 1);
                int meshIndex;
                if (!meshIndexOfCorner.TryGetValue(key, out meshIndex))
                {
                    meshIndex = vertices.Count;
                    meshIndexOfCorner.Add(key, meshIndex);
                    vertices.Add(data.vertices[corner.vertex]);
                    if (corner.normal >= 0)
                    {
                        normals.Add(data.normals[corner.normal]);
                    }
                    else
                    {
                        allNormals = false;
                    }
                }
                triangles[i] = meshIndex;
            }

            mesh.vertices = vertices.ToArray();
            mesh.triangles = triangles;
            if (allNormals && vertices.Count > 0)
            {
                mesh.normals = normals.ToArray();
            }
            else
            {
                mesh.RecalculateNormals();
            }
            mesh.RecalculateBounds();
        }
    }
}
