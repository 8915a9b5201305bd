/*
 * Keeps a face as lists of points, UV points, indices and normals plus a material, and rebuilds
 * such a face into indexed form. ShareFaceVerticeMap reads the source's vertices three at a time
 * as triangles, merges points that FloatComparer treats as equal into one shared list, rewrites
 * each triangle's corners to the merged positions and drops triangles left with a repeated corner.
 * When the Normals setting is on, the normals go through the same merging into normals and
 * normalIndices. Both the copy constructor and ShareFaceVerticeMap share the source's material
 * object instead of creating one.
 */
using System.Collections.Generic;
using System.Windows.Media.Media3D;

namespace VMModelContainer
{
    public class VMFace : VMPartBase
    {
        /// <summary>
        /// Corner positions; ShareFaceVerticeMap reads a source face's list as consecutive triples,
        /// one per triangle, and fills its result's list with unique points addressed through
        /// indices.
        /// </summary>
        public List<Point3D> vertices;
        public List<VMUVPoint> uvList;
        public List<int> indices;
        /// <summary>
        /// Per-corner positions in normals, filled by ShareFaceVerticeMap only when the Normals
        /// setting is on.
        /// </summary>
        public List<int> normalIndices;
        public List<Point3D> normals;

        public int materialIndex;
        /// <summary>
        /// The default constructor creates a new material; the copy constructor and
        /// ShareFaceVerticeMap hand over the source's reference, so changes to it show in both
        /// faces.
        /// </summary>
        public VMMaterial faceMaterial;

        /// <summary>
        /// Starts with empty lists and a new material, with materialIndex left at 0.
        /// </summary>
        public VMFace()
        {
            vertices = new List<Point3D>();
            uvList = new List<VMUVPoint>();
            indices = new List<int>();
            normalIndices = new List<int>();
            normals = new List<Point3D>();
            faceMaterial = new VMMaterial();
        }

        /// <summary>
        /// A copy with lists of its own; the material is shared.
        /// </summary>
        public VMFace(VMFace iFace)
        {
            // Point3D is a struct, so the copied vertex and normal lists hold separate values that
            // can change without touching the source.
            vertices = new List<Point3D>(iFace.vertices);
            uvList = new List<VMUVPoint>(iFace.uvList);
            indices = new List<int>(iFace.indices);
            normalIndices = new List<int>(iFace.normalIndices);
            normals = new List<Point3D>(iFace.normals);
            faceMaterial = iFace.faceMaterial;
            materialIndex = iFace.materialIndex;
            Transformation = iFace.Transformation;
        }

        /// <summary>
        /// Returns a new face whose vertices are merged; the source is only read. Its vertices and
        /// normals counts must be multiples of three, since each step reads V + 1 and V + 2, and an
        /// incomplete last triple throws ArgumentOutOfRangeException. The result's uvList stays
        /// empty.
        /// </summary>
        public static VMFace ShareFaceVerticeMap(VMFace iFace)
        {
            VMFace retFace = new VMFace();

            // materials
            retFace.faceMaterial = iFace.faceMaterial;
            retFace.materialIndex = iFace.materialIndex;

            retFace.Transformation = iFace.Transformation;

            // Read once per call; when false the result gets no normals or normalIndices.
            bool verifyNormals = ProductSettings.CommonSettings.getSettings.Normals;
            List<VMCommonUtils.tridata> retFaceTriangles = new List<VMCommonUtils.tridata>();

            // vertices
            {
                List<VMCommonUtils.float3> faceVertices = new List<VMCommonUtils.float3>();
                // Keys points with FloatComparer, so points it considers equal land in one entry;
                // oldVerticesMap records, for each source position whose merged index differs from
                // it, the index it moves to.
                Dictionary<VMCommonUtils.float3, int> uniqueVerticesDict = new Dictionary<VMCommonUtils.float3, int>(new VMCommonUtils.FloatComparer());
                Dictionary<int, int> oldVerticesMap = new Dictionary<int, int>();

                for (int V = 0; V < iFace.vertices.Count; V += 3)
                {
                    // Each coordinate is cast from double to float before comparison, so points
                    // that differ only beyond float precision merge.
                    faceVertices.Add(new VMCommonUtils.float3((float)iFace.vertices[V].X, (float)iFace.vertices[V].Y, (float)iFace.vertices[V].Z));
                    faceVertices.Add(new VMCommonUtils.float3((float)iFace.vertices[V + 1].X, (float)iFace.vertices[V + 1].Y, (float)iFace.vertices[V + 1].Z));
                    faceVertices.Add(new VMCommonUtils.float3((float)iFace.vertices[V + 2].X, (float)iFace.vertices[V + 2].Y, (float)iFace.vertices[V + 2].Z));

                    var tri = new VMCommonUtils.tridata();
                    tri.VertexIndices[0] = V;
                    tri.VertexIndices[1] = V + 1;
                    tri.VertexIndices[2] = V + 2;

                    retFaceTriangles.Add(tri);
                }

                // map every vertex to its unique index
                {
                    // Assigns indices in first-seen order. Example with source points A, B, C, A,
                    // C, D: A, B, C get 0, 1, 2 with no map entry since each index matches its
                    // position; position 3 maps to 0, position 4 to 2, and D, new at position 5,
                    // gets 3 and maps 5 to 3.
                    int uniqueIndex = 0;
                    for (int i = 0; i < faceVertices.Count; ++i)
                    {
                        if (!uniqueVerticesDict.ContainsKey(faceVertices[i]))
                        {
                            uniqueVerticesDict.Add(faceVertices[i], uniqueIndex);

                            if (i != uniqueIndex)
                            {
                                oldVerticesMap.Add(i, uniqueIndex);
                            }

                            ++uniqueIndex;
                        }
                        else
                        {
                            int n = 0;
                            uniqueVerticesDict.TryGetValue(faceVertices[i], out n);

                            oldVerticesMap.Add(i, n);
                        }
                    }
                }

                // revise faceTriangles
                foreach (var item in retFaceTriangles)
                {
                    // Positions without a map entry kept their own index, so only mapped corners
                    // are rewritten; in the example the second triangle (3, 4, 5) becomes (0, 2,
                    // 3).
                    var ind_0 = 0;
                    var ind_1 = 0;
                    var ind_2 = 0;

                    if (oldVerticesMap.TryGetValue(item.VertexIndices[0], out ind_0))
                        item.VertexIndices[0] = ind_0;
                    if (oldVerticesMap.TryGetValue(item.VertexIndices[1], out ind_1))
                        item.VertexIndices[1] = ind_1;
                    if (oldVerticesMap.TryGetValue(item.VertexIndices[2], out ind_2))
                        item.VertexIndices[2] = ind_2;
                }

                // Writes out the merged points; the rewritten triangle corners are positions in
                // this list.
                foreach (var item in uniqueVerticesDict)
                {
                    retFace.vertices.Add(new Point3D()
                     {
                         X = item.Key.x,
                         Y = item.Key.y,
                         Z = item.Key.z
                     });
                }

                foreach (var item in retFaceTriangles)
                {
                    // A triangle whose corners merged into fewer than three distinct points, such
                    // as A, A, B becoming 0, 0, 1, is left out of indices.
                    if (item.VertexIndices[0] == item.VertexIndices[1] || item.VertexIndices[1] == item.VertexIndices[2] || item.VertexIndices[2] == item.VertexIndices[0])
                        continue;

                    retFace.indices.Add(item.VertexIndices[0]);
                    retFace.indices.Add(item.VertexIndices[1]);
                    retFace.indices.Add(item.VertexIndices[2]);
                }
            }

            // normals
            if (verifyNormals)
            {
                List<VMCommonUtils.tridata> retNormalTriangles = new List<VMCommonUtils.tridata>();
                List<VMCommonUtils.float3> faceNormals = new List<VMCommonUtils.float3>();
                Dictionary<VMCommonUtils.float3, int> uniqueNormalsDict = new Dictionary<VMCommonUtils.float3, int>(new VMCommonUtils.FloatComparer());
                Dictionary<int, int> oldNormalsMap = new Dictionary<int, int>();

                // normalization
                {
                    // Same merging as the vertices, reading normals as triples of per-corner
                    // entries.
                    for (int V = 0; V < iFace.normals.Count; V += 3)
                    {
                        faceNormals.Add(new VMCommonUtils.float3((float)iFace.normals[V].X, (float)iFace.normals[V].Y, (float)iFace.normals[V].Z));
                        faceNormals.Add(new VMCommonUtils.float3((float)iFace.normals[V + 1].X, (float)iFace.normals[V + 1].Y, (float)iFace.normals[V + 1].Z));
                        faceNormals.Add(new VMCommonUtils.float3((float)iFace.normals[V + 2].X, (float)iFace.normals[V + 2].Y, (float)iFace.normals[V + 2].Z));

                        var tri = new VMCommonUtils.tridata();
                        tri.VertexIndices[0] = V;
                        tri.VertexIndices[1] = V + 1;
                        tri.VertexIndices[2] = V + 2;

                        retNormalTriangles.Add(tri);
                    }

                    // map every normal to its unique index
                    {
                        int uniqueIndex = 0;
                        for (int i = 0; i < faceNormals.Count; ++i)
                        {
                            if (!uniqueNormalsDict.ContainsKey(faceNormals[i]))
                            {
                                uniqueNormalsDict.Add(faceNormals[i], uniqueIndex);

                                if (i != uniqueIndex)
                                {
                                    oldNormalsMap.Add(i, uniqueIndex);
                                }

                                ++uniqueIndex;
                            }
                            else
                            {
                                int n = 0;
                                uniqueNormalsDict.TryGetValue(faceNormals[i], out n);

                                oldNormalsMap.Add(i, n);
                            }
                        }
                    }

                    // revise faceTriangles
                    foreach (var item in retNormalTriangles)
                    {
                        var ind_0 = 0;
                        var ind_1 = 0;
                        var ind_2 = 0;

                        if (oldNormalsMap.TryGetValue(item.VertexIndices[0], out ind_0))
                            item.VertexIndices[0] = ind_0;
                        if (oldNormalsMap.TryGetValue(item.VertexIndices[1], out ind_1))
                            item.VertexIndices[1] = ind_1;
                        if (oldNormalsMap.TryGetValue(item.VertexIndices[2], out ind_2))
                            item.VertexIndices[2] = ind_2;
                    }

                    foreach (var item in uniqueNormalsDict)
                    {
                        retFace.normals.Add(new Point3D()
                        {
                            X = item.Key.x,
                            Y = item.Key.y,
                            Z = item.Key.z
                        });
                    }

                    // Unlike indices, no triangle is skipped here, so normalIndices holds one
                    // triple for every source triple even when indices has dropped some.
                    foreach (var item in retNormalTriangles)
                    {
                        retFace.normalIndices.Add(item.VertexIndices[0]);
                        retFace.normalIndices.Add(item.VertexIndices[1]);
                        retFace.normalIndices.Add(item.VertexIndices[2]);
                    }
                }
            }

            return retFace;
        }
    }
}
