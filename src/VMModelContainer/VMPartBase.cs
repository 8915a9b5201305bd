using System.Windows.Media.Media3D;

namespace VMModelContainer
{
    /// <summary>
    /// Base of parts, faces and lines: the transformation that places their points, the identity
    /// unless set.
    /// </summary>
    public class VMPartBase
    {
        public Matrix3D Transformation;
    }
}
