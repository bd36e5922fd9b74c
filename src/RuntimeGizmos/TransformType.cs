/*
 * Enumerates the three transform kinds a gizmo offers: Move, Rotate, Scale.
 */
namespace RuntimeGizmos
{
    public enum TransformType { Move, Rotate, Scale }
}
