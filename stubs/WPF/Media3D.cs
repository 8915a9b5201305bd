// Stand-in for WPF's System.Windows.Media.Media3D types (PresentationCore), which do not run
// under Mono: only the members the add-in calls.
namespace System.Windows.Media.Media3D
{
    public struct Point3D
    {
        public Point3D(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
    }

    public struct Vector3D
    {
        public Vector3D(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
    }

    /// <summary>
    /// As in WPF, a default Matrix3D is the identity; the add-in builds no other, so transforming
    /// a point gives the point itself.
    /// </summary>
    public struct Matrix3D
    {
        public Point3D Transform(Point3D point)
        {
            return point;
        }
    }
}
