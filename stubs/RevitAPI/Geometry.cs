// Stand-in for Revit's API geometry types (Autodesk.Revit.DB, RevitAPI.dll): polymeshes that the
// export walk sends, and the geometry tree that Element.get_Geometry gives. Revit itself does not
// run here.
using System.Collections;
using System.Collections.Generic;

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
    }

    /// <summary>
    /// A placed element's geometry: its symbol geometry, in the coordinates of the element
    /// before the placement transform.
    /// </summary>
    public class GeometryInstance : GeometryObject
    {
        readonly GeometryElement symbolGeometry;

        public GeometryInstance(GeometryElement symbolGeometry)
        {
            this.symbolGeometry = symbolGeometry;
        }

        public GeometryElement GetSymbolGeometry()
        {
            return symbolGeometry;
        }
    }

    public class Solid : GeometryObject
    {
        public Solid(IList<Face> faces)
        {
            Faces = faces;
        }

        public IList<Face> Faces { get; private set; }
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

        /// <summary>
        /// Revit's Triangulate computes a mesh that approximates the face's surface. This stub
        /// returns the mesh given to the constructor, the same instance on every call.
        /// </summary>
        public Mesh Triangulate()
        {
            return mesh;
        }
    }

    public class MeshTriangle
    {
        readonly PolymeshFacet facet;

        internal MeshTriangle(PolymeshFacet facet)
        {
            this.facet = facet;
        }

        public uint get_Index(int idx)
        {
            return (uint)(idx == 0 ? facet.V1 : idx == 1 ? facet.V2 : facet.V3);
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
            return new MeshTriangle(triangles[idx]);
        }
    }
}
