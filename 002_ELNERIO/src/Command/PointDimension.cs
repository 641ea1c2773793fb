/*
 * Byte-backed choice between 2D points (0) and 3D points (1).
 */
namespace ELNERIO.Command
{
    public enum PointDimension : byte
    {
        Point2D = 0,
        Point3D = 1
    }
}
