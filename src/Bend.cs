using UnityEngine;

using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Bends the meshes of moves about this object's local x axis along its local y, from 0 to
/// length. A vertex at height y turns by y / length of the full angle on a circular arc; beyond
/// length it goes on straight along the end's tangent, below 0 it stays as it is. The arc keeps
/// the length of the inner side (the one bent towards), so a strip wider than the radius (20 wide,
/// 10 long, up to 90 degrees) never folds. Positive curvature turns the end from local +y towards
/// local +z (a positive turn about local x, as Quaternion.AngleAxis(angle, Vector3.right)),
/// negative towards -z.
/// </summary>
public class Bend : MonoBehaviour
{
    public GameObject[] moves;
    public float length;
    public float curvature;

    /// <summary>
    /// Curvature that turns the end by 90 degrees (ConnectorController's curvature90Degrees).
    /// </summary>
    private const float curvature90Degrees = 4.935f;

    // Unbent vertices of each target, in the target's mesh space. Not copied by Instantiate, so
    // a clone projects its targets on first use.
    private Dictionary<GameObject, Vector3[]> unbent = new Dictionary<GameObject, Vector3[]>();

    /// <summary>
    /// Stores the current (unbent) vertices of every target's own mesh.
    /// </summary>
    public void ProjectTargets()
    {
        foreach (MeshFilter filter in Filters())
        {
            unbent[filter.gameObject] = filter.mesh.vertices;
        }
    }

    /// <summary>
    /// Bends at once, when called; the returned coroutine is already finished.
    /// </summary>
    public IEnumerator Deform()
    {
        LoadDeform();
        return new object[0].GetEnumerator();
    }

    /// <summary>
    /// Bends every target from its unbent vertices, so repeated bends do not add up.
    /// </summary>
    public void LoadDeform()
    {
        List<MeshFilter> filters = Filters();
        List<Vector3[]> points = new List<Vector3[]>();
        float minZ = float.MaxValue, maxZ = float.MinValue;
        foreach (MeshFilter filter in filters)
        {
            if (!unbent.ContainsKey(filter.gameObject))
            {
                unbent[filter.gameObject] = filter.mesh.vertices;
            }
            Vector3[] local = (Vector3[])unbent[filter.gameObject].Clone();
            for (int i = 0; i < local.Length; i++)
            {
                local[i] = ToBendSpace(filter.transform, local[i], true);
                minZ = Mathf.Min(minZ, local[i].z);
                maxZ = Mathf.Max(maxZ, local[i].z);
            }
            points.Add(local);
        }

        float angle = curvature * 90f / curvature90Degrees * Mathf.Deg2Rad;
        float inner = angle > 0f ? maxZ : minZ;
        for (int k = 0; k < filters.Count; k++)
        {
            Vector3[] bent = points[k];
            for (int i = 0; i < bent.Length; i++)
            {
                bent[i] = ToBendSpace(filters[k].transform, BendPoint(bent[i], angle, inner), false);
            }
            Mesh mesh = filters[k].mesh;
            mesh.vertices = bent;
            mesh.RecalculateBounds();
            mesh.RecalculateNormals();
        }
    }

    private List<MeshFilter> Filters()
    {
        List<MeshFilter> filters = new List<MeshFilter>();
        foreach (GameObject target in moves ?? new GameObject[0])
        {
            MeshFilter filter = target != null ? target.GetComponent<MeshFilter>() : null;
            if (filter != null)
            {
                filters.Add(filter);
            }
        }
        return filters;
    }

    // Takes a point of the target's mesh into this object's space (toBend) or back.
    private Vector3 ToBendSpace(Transform target, Vector3 p, bool toBend)
    {
        // A child at the target's origin (LibraryController, AddBend) shares the mesh space; no
        // way through world space keeps the precision FindInterfaces needs far from the origin.
        if (transform.parent == target && transform.localPosition == Vector3.zero
            && transform.localRotation == Quaternion.identity && transform.localScale == Vector3.one)
        {
            return p;
        }
        return toBend ? transform.InverseTransformPoint(target.TransformPoint(p))
            : target.InverseTransformPoint(transform.TransformPoint(p));
    }

    // Bends a point of this object's space by the full angle (radians), the arc running at z = inner.
    private Vector3 BendPoint(Vector3 p, float angle, float inner)
    {
        if (p.y <= 0f || angle == 0f || length <= 0f)
        {
            return p;
        }
        float s = Mathf.Min(p.y, length);
        float turn = angle * s / length;
        float radius = length / angle;
        // Point of the arc at length s, then straight on beyond length.
        float y = radius * Mathf.Sin(turn) + (p.y - s) * Mathf.Cos(turn);
        float z = radius * (1f - Mathf.Cos(turn)) + (p.y - s) * Mathf.Sin(turn);
        // The offset across the strip turns with it.
        float across = p.z - inner;
        return new Vector3(p.x, y - across * Mathf.Sin(turn), inner + z + across * Mathf.Cos(turn));
    }
}
