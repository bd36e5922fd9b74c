// Small working replacements of the editor screens' plug-ins, written from their callers: the transform gizmo
// (RuntimeGizmos), the selection outline (cakeslice), the IMGUI file browser, and the standalone file browser
// namespace (SFB) that LibraryController imports and never calls. None is the plug-in itself.
using System.IO;
using UnityEngine;

namespace RuntimeGizmos
{
    /// <summary>On the main camera, a Move gizmo drags its target with the mouse in the plane facing the camera.</summary>
    public class TransformGizmo : MonoBehaviour
    {
        public TransformType type;
        private Transform target;
        private Vector3 lastPoint;
        private bool dragging;

        public void SetTarget(Transform t)
        {
            target = t;
            dragging = false;
        }

        void Update()
        {
            Camera cam = GetComponent<Camera>();
            if (target == null || type != TransformType.Move || cam != Camera.main || !Input.GetMouseButton(0))
            {
                dragging = false;
                return;
            }
            Vector3 point = PointUnderMouse(cam);
            if (dragging) target.position += point - lastPoint;
            lastPoint = dragging ? PointUnderMouse(cam) : point;
            dragging = true;
        }

        private Vector3 PointUnderMouse(Camera cam)
        {
            Ray ray = cam.ScreenPointToRay(Input.mousePosition);
            Plane plane = new Plane(-cam.transform.forward, target.position);
            float enter;
            plane.Raycast(ray, out enter);
            return ray.GetPoint(enter);
        }
    }
}

namespace cakeslice
{
    /// <summary>A marker: the object is drawn outlined.</summary>
    public class Outline : MonoBehaviour
    {
    }
}

namespace SFB
{
}

/// <summary>
/// Draws the current folder as GUI buttons: the parent (".."), the folders (with a trailing "/"), the files
/// matching searchPattern, and "Abbrechen". A folder opens; a file sets outputFile and draw() returns true;
/// cancel returns true with outputFile null. Starts in the working folder.
/// </summary>
public class FileBrowser
{
    public string searchPattern = "*";
    public Texture2D backTexture, driveTexture, directoryTexture, fileTexture;
    public FileInfo outputFile;
    private DirectoryInfo current = new DirectoryInfo(Directory.GetCurrentDirectory());

    public bool draw()
    {
        float y = 0;
        if (current.Parent != null && GUI.Button(new Rect(0, y, 300, 20), ".."))
        {
            current = current.Parent;
            return false;
        }
        foreach (DirectoryInfo dir in current.GetDirectories())
        {
            y += 20;
            if (GUI.Button(new Rect(0, y, 300, 20), dir.Name + "/"))
            {
                current = dir;
                return false;
            }
        }
        foreach (FileInfo file in current.GetFiles(searchPattern))
        {
            y += 20;
            if (GUI.Button(new Rect(0, y, 300, 20), file.Name))
            {
                outputFile = file;
                return true;
            }
        }
        if (GUI.Button(new Rect(0, y + 20, 300, 20), "Abbrechen"))
        {
            outputFile = null;
            return true;
        }
        return false;
    }
}
