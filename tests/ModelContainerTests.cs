/*
 * Checks VMPart and VMFace geometry on their own: merging faces by material, welding equal
 * vertices, joining faces with offset indices and growing a BoundingBox over a part. Face builds a
 * face from flat x, y, z triples with a given diffuse colour, and Triangle adds indices 0, 1, 2 to
 * the unit right triangle.
 */
using System.Linq;
using System.Windows.Media.Media3D;
using VMModelContainer;
using Xunit;

namespace Revit_ARVR.Tests
{
    public class ModelContainerTests
    {
        /// <summary>
        /// The xyz length must be a multiple of three, or xyz[i + 2] runs past the end. No indices
        /// are added.
        /// </summary>
        static VMFace Face(VMColor color, params double[] xyz)
        {
            VMFace face = new VMFace();
            face.faceMaterial.DiffuseColor = color;
            for (int i = 0; i < xyz.Length; i += 3)
                face.vertices.Add(new Point3D(xyz[i], xyz[i + 1], xyz[i + 2]));
            return face;
        }

        static VMFace Triangle(VMColor color)
        {
            VMFace face = Face(color, 0, 0, 0, 1, 0, 0, 0, 1, 0);
            face.indices.AddRange(new[] { 0, 1, 2 });
            return face;
        }

        [Fact]
        public void AddFace_MergesAFaceOfAnEqualMaterialAndKeepsAnotherApart()
        {
            VMPart part = new VMPart("Wall");
            part.AddFace(Triangle(new VMColor(1, 0, 0, 1)));
            // The second red triangle has an equal material, so it joins the first face. Its 0, 1,
            // 2 become 3, 4, 5 after the first face's three vertices, which gives 6 vertices.
            part.AddFace(Triangle(new VMColor(1, 0, 0, 1)));

            Assert.Equal(new[] { 0, 1, 2, 3, 4, 5 }, part.faceList.Single().indices);
            Assert.Equal(6, part.faceList[0].vertices.Count);
            Assert.True(part.IsSameMaterial);

            // A blue triangle cannot merge and starts a second face, so IsSameMaterial turns
            // false.
            part.AddFace(Triangle(new VMColor(0, 0, 1, 1)));
            Assert.Equal(2, part.faceList.Count);
            Assert.False(part.IsSameMaterial);
            Assert.False(part.HaveTexture);

            VMPart floor = new VMPart("Floor");
            VMFace wood = Triangle(new VMColor());
            // Setting TexturePath on the face's material is what makes floor report HaveTexture.
            wood.faceMaterial.TexturePath = "wood.png";
            floor.AddFace(wood);
            Assert.True(floor.HaveTexture);
        }

        [Fact]
        public void ShareFaceVerticeMap_MergesEqualPositionsAndDropsCollapsedTriangles()
        {
            // Triangles ABC, ACD and the collapsed AAB.
            VMFace face = Face(new VMColor(), 0, 0, 0, 1, 0, 0, 1, 1, 0, 0, 0, 0, 1, 1, 0, 0, 1, 0, 0, 0, 0, 0, 0, 0, 1, 0, 0);

            // The nine points carry no indices and are read three at a time as triangles. A, B, C
            // and D weld into 4 vertices in order of first appearance. AAB has two equal corners,
            // so it is dropped and leaves 0,1,2 and 0,2,3.
            VMFace shared = VMFace.ShareFaceVerticeMap(face);

            Assert.Equal(4, shared.vertices.Count);
            Assert.Equal(new[] { 0, 1, 2, 0, 2, 3 }, shared.indices);
        }

        [Fact]
        public void MergeFaces_OffsetsEachFacesIndicesByTheVerticesBeforeIt()
        {
            VMPart part = new VMPart("Wall");
            VMFace quad = Face(new VMColor(), 0, 0, 0, 1, 0, 0, 1, 1, 0, 0, 1, 0);
            quad.indices.AddRange(new[] { 0, 1, 2, 0, 2, 3 });
            part.faceList.Add(quad);
            part.faceList.Add(Triangle(new VMColor()));

            // The quad's four vertices come first, so the triangle's 0, 1, 2 become 4, 5, 6, with
            // 7 vertices in all.
            VMFace merged = VMPart.MergeFaces(part).faceList.Single();

            Assert.Equal(new[] { 0, 1, 2, 0, 2, 3, 4, 5, 6 }, merged.indices);
            Assert.Equal(7, merged.vertices.Count);
        }

        [Fact]
        public void BoundingBox_GrowsOverThePartsVerticesFromTheOrigin()
        {
            VMPart part = new VMPart("Column");
            part.AddFace(Face(new VMColor(), 5, -1, 2, 7, 3, 4));
            BoundingBox box = new BoundingBox();

            // The box starts at the origin. Points (5,-1,2) and (7,3,4) lower only Min.Y, to -1,
            // and raise Max to (7,3,4). Min.X and Min.Z stay 0.
            box.UpdateBoundingBox(part);

            Assert.Equal(new[] { 0d, -1d, 0d }, new[] { box.Min.X, box.Min.Y, box.Min.Z });
            Assert.Equal(new[] { 7d, 3d, 4d }, new[] { box.Max.X, box.Max.Y, box.Max.Z });
        }
    }
}
