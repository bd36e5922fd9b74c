/*
 * Enumerates the two transform spaces, Global and Local, as choices.
 */
namespace RuntimeGizmos
{
    public enum TransformSpace { Global, Local }
}
