using System.Windows.Media.Media3D;

namespace VMModelContainer
{
    /// <summary>
    /// A camera of the exported model: what the writers read of it.
    /// </summary>
    public class BaseCamera
    {
        public string ViewName;
        public double FieldOfView;
        public double Distance;
        public string TransformationForPdf;
        public Point3D CameraPosition;
        public Vector3D UpVector;
        public Vector3D LeftDirection;
        public Vector3D ViewDirection;
        public Rotation ViewRotation;
    }
}
