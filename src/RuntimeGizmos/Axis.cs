/*
 * Lists the axis choices X, Y and Z, plus None and Any.
 */
namespace RuntimeGizmos
{
    public enum Axis { None, X, Y, Z, Any }
}
