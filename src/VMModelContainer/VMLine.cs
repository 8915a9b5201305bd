/*
 * Holds a line part as points with indices into them, plus a material and its index.
 */
using System.Collections.Generic;
using System.Windows.Media.Media3D;

namespace VMModelContainer
{
    public class VMLine : VMPartBase
    {
        public List<Point3D> vertices;
        public List<int> indices;
        public VMMaterial lineMaterial;

        public int materialIndex;
    }
}
