// Stand-in for Revit's API geometry types (Autodesk.Revit.DB, RevitAPI.dll): polymeshes that the
// export walk sends, and the geometry tree that Element.get_Geometry gives. Revit itself does not
// run here.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum DistributionOfNormals
    {
        AtEachPoint,
        OnePerFace,
        OnEachFacet
    }

    public class PolymeshFacet
    {
        public PolymeshFacet(int v1, int v2, int v3)
        {
            V1 = v1;
            V2 = v2;
            V3 = v3;
        }

        public int V1 { get; private set; }
        public int V2 { get; private set; }
        public int V3 { get; private set; }
    }

    public class PolymeshTopology
    {
        readonly IList<XYZ> points;
        readonly IList<PolymeshFacet> facets;
        readonly IList<XYZ> normals;
        readonly IList<UV> uvs;

        public PolymeshTopology(IList<XYZ> points, IList<PolymeshFacet> facets, IList<XYZ> normals, DistributionOfNormals distributionOfNormals, IList<UV> uvs)
        {
            this.points = points;
            this.facets = facets;
            this.normals = normals ?? new List<XYZ>();
            this.uvs = uvs ?? new List<UV>();
            DistributionOfNormals = distributionOfNormals;
        }

        public DistributionOfNormals DistributionOfNormals { get; private set; }

        public int NumberOfPoints
        {
            get { return points.Count; }
        }

        public int NumberOfFacets
        {
            get { return facets.Count; }
        }

        public IList<XYZ> GetPoints()
        {
            return points;
        }

        public IList<PolymeshFacet> GetFacets()
        {
            return facets;
        }

        public IList<XYZ> GetNormals()
        {
            return normals;
        }

        public XYZ GetNormal(int idx)
        {
            return normals[idx];
        }

        public IList<UV> GetUVs()
        {
            return uvs;
        }
    }

    public abstract class GeometryObject
    {
        internal abstract GeometryObject Transformed(Transform transform);
    }

    public class GeometryElement : GeometryObject, IEnumerable<GeometryObject>
    {
        readonly List<GeometryObject> objects = new List<GeometryObject>();

        public void Add(GeometryObject geometryObject)
        {
            objects.Add(geometryObject);
        }

        public IEnumerator<GeometryObject> GetEnumerator()
        {
            return objects.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        internal override GeometryObject Transformed(Transform transform)
        {
            GeometryElement result = new GeometryElement();
            foreach (GeometryObject geometryObject in objects)
                result.Add(geometryObject.Transformed(transform));
            return result;
        }
    }

    public class GeometryInstance : GeometryObject
    {
        readonly Transform transform;
        readonly GeometryElement symbolGeometry;

        public GeometryInstance(Transform transform, GeometryElement symbolGeometry)
        {
            this.transform = transform;
            this.symbolGeometry = symbolGeometry;
        }

        /// <summary>
        /// The symbol's geometry placed with the instance transform, in model coordinates.
        /// </summary>
        public GeometryElement GetInstanceGeometry()
        {
            return (GeometryElement)symbolGeometry.Transformed(transform);
        }

        internal override GeometryObject Transformed(Transform outer)
        {
            return new GeometryInstance(outer.Multiply(transform), symbolGeometry);
        }
    }

    public class Solid : GeometryObject
    {
        public Solid(IList<Face> faces)
        {
            Faces = faces;
        }

        public IList<Face> Faces { get; private set; }

        internal override GeometryObject Transformed(Transform transform)
        {
            return new Solid(Faces.Select(f => new Face(f.Triangulate().get_Transformed(transform))).ToList());
        }
    }

    /// <summary>
    /// A face that is already a set of triangles.
    /// </summary>
    public class Face
    {
        readonly Mesh mesh;

        public Face(Mesh mesh)
        {
            this.mesh = mesh;
        }

        public Mesh Triangulate()
        {
            return mesh;
        }
    }

    public class MeshTriangle
    {
        readonly uint[] indices;

        internal MeshTriangle(uint[] indices)
        {
            this.indices = indices;
        }

        public uint get_Index(int idx)
        {
            return indices[idx];
        }
    }

    public class Mesh : GeometryObject
    {
        readonly IList<PolymeshFacet> triangles;

        public Mesh(IList<XYZ> vertices, IList<PolymeshFacet> triangles)
        {
            Vertices = vertices;
            this.triangles = triangles;
        }

        public IList<XYZ> Vertices { get; private set; }

        public int NumTriangles
        {
            get { return triangles.Count; }
        }

        public MeshTriangle get_Triangle(int idx)
        {
            PolymeshFacet t = triangles[idx];
            return new MeshTriangle(new[] { (uint)t.V1, (uint)t.V2, (uint)t.V3 });
        }

        public Mesh get_Transformed(Transform transform)
        {
            return new Mesh(Vertices.Select(transform.OfPoint).ToList(), triangles);
        }

        internal override GeometryObject Transformed(Transform transform)
        {
            return get_Transformed(transform);
        }
    }
}
