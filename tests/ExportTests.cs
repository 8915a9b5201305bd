using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CommonFiles;
using MaterialData;
using Color = Autodesk.Revit.DB.Color;
using ModelExport;
using Newtonsoft.Json.Linq;
using ProductSettings;
using RevitExport;
using ViewImageExport;
using VMModelContainer;
using WriterFactory;
using Xunit;

namespace Revit_ARVR.Tests
{
    public class ExportTests
    {
        /// <summary>
        /// This is one 3D view named {3D}, made active, with its eye at (5, -20, 1.5) looking along
        /// +Y with Z up. Every model below includes it, because Model.Export casts the active view
        /// to View3D.
        /// </summary>
        const string Views = "'activeView': '{3D}', 'views': [{ 'name': '{3D}', 'eye': [5, -20, 1.5], 'forward': [0, 1, 0], 'up': [0, 0, 1] }]";

        /// <summary>
        /// The wall is a 10 by 3 quad split into two triangles with red Brick. The window is one
        /// triangle placed by a transform origin and uses Glass at transparency 50. Together they
        /// give the 6 and 3 index counts and the 7 points checked later.
        /// </summary>
        const string House = @"{ 'pathName': '/projects/House.rvt', " + Views + @",
            'materials': [{ 'id': 100, 'name': 'Brick', 'color': [255, 0, 0], 'transparency': 0 },
                          { 'id': 101, 'name': 'Glass', 'color': [0, 0, 255], 'transparency': 50 }],
            'elements': [{ 'id': 1, 'name': 'Wall', 'category': 'Walls', 'material': 100,
                           'points': [[0, 0, 0], [10, 0, 0], [10, 0, 3], [0, 0, 3]], 'facets': [[0, 1, 2], [0, 2, 3]] },
                         { 'id': 2, 'name': 'Window', 'category': 'Windows', 'material': 101, 'transform': { 'origin': [4, -0.5, 1] },
                           'points': [[0, 0, 0], [1, 0, 0], [1, 0, 1]], 'facets': [[0, 1, 2]] }] }";

        /// <summary>
        /// GetRevTree takes a bounding box by ref. A fresh box is passed and then dropped, because
        /// only the tree's parts for the category are wanted.
        /// </summary>
        static List<VMPart> Parts(RevitSceneExporter exporter, string category)
        {
            BoundingBox bounds = new BoundingBox();
            return exporter.GetRevTree(ref bounds).rTree[category];
        }

        [Fact]
        public void ExportJob_WritesPartsMaterialsCamerasAndMeshFiles()
        {
            new Revit_ARVR.App().OnStartup(new UIControlledApplication());
            UIDocument document = Model.Open(House);
            Document rvtDocument = document.Document;
            string output = Model.TempPath(".json");

            RevitSceneExporter exporter = Model.Export(document, output);
            BoundingBox bbox = new BoundingBox();
            RevTree rTree = exporter.GetRevTree(ref bbox);
            // The writer factory gets the same output path that the exporter used. ModelExporter
            // writes its files into a folder named after that file.
            WriterFactoryInterface writerFactory = new CommonUnityDataWriterFactory { FilePath = output, OutputType = ProductInfocs.ProductName.Revit };
            CommonSettings.getSettings.Y_Z_Flip = true;
            // Only printable, non-template 3D views become cameras. In this model that is the
            // single {3D} view, hence the one camera asserted below.
            List<View3D> views3D = new FilteredElementCollector(rvtDocument).OfClass(typeof(View3D)).Cast<View3D>().Where(v => !v.IsTemplate && v.CanBePrinted).ToList();
            ViewImageExporter viewImageExporter = new ViewImageExporter();
            viewImageExporter.BuildCameras(views3D, rvtDocument, bbox);
            // A culture with a decimal comma must not reach the numbers written.
            CultureInfo culture = CultureInfo.CurrentCulture;
            // Under de-DE the number 1.5 formats as "1,5", so a writer using the current culture
            // would not produce the "5 1.5 31.60681" position checked below. The original culture
            // is restored in the finally.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.True(new ModelExporter().ExportModel(rTree, exporter.GetMaterialList(), writerFactory, viewImageExporter.Cameras, writerFactory.FilePath, rvtDocument.PathName));
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }

            string name = Path.GetFileNameWithoutExtension(output);
            // The files sit in a folder beside the output, named after it, as name.vertex.json,
            // name.vertex.bin and name.vertex.index.bin. Path.ChangeExtension replaces only the
            // final ".bin", which gives ".vertex.index.bin".
            string files = Path.Combine(Path.GetDirectoryName(output), name, name + ".vertex");
            JObject json = JObject.Parse(File.ReadAllText(files + ".json"));
            Assert.Equal(new[] { "Wall_1", "Window_2" }, json["parts"].Select(p => (string)p["name"]));
            // The wall's two triangles give 6 indices and the window's one gives 3. materialIndex
            // follows the material list order, Brick 0 then Glass 1.
            Assert.Equal(new[] { 6, 3 }, json["parts"].Select(p => (int)p["indicesCount"]));
            Assert.Equal(new[] { 0, 1 }, json["parts"].Select(p => (int)p["materialIndex"]));
            // Colour channels are written as fractions of 255, so 255, 0, 0 becomes "1 0 0".
            Assert.Equal(new[] { "1 0 0", "0 0 1" }, json["materials"].Select(m => (string)m["diffuseColor"]));
            Assert.Equal("Revit 3D Operator View", (string)json["cameras"].Single()["name"]);
            Assert.Equal("0 1 0 0", (string)json["cameras"].Single()["matrix"]);
            Assert.Equal("5 1.5 31.60681", (string)json["cameras"].Single()["position"]);

            // Y and Z flipped: (x, y, z) is written as (x, z, -y); the window is placed at (4, -0.5, 1).
            byte[] vertices = File.ReadAllBytes(files + ".bin");
            // The vertex file is read as consecutive 4-byte floats. Seven points of three
            // coordinates each gives 21 values.
            float[] coordinates = Enumerable.Range(0, vertices.Length / 4).Select(i => System.BitConverter.ToSingle(vertices, i * 4)).ToArray();
            Assert.Equal(7 * 3, coordinates.Length);
            // Point 2 is the wall's (10, 0, 3) and point 4 is the window's first point, (0, 0, 0)
            // moved by its origin to (4, -0.5, 1). Each is then flipped.
            Assert.Equal(new[] { 10f, 3f, 0f }, coordinates.Skip(2 * 3).Take(3));
            Assert.Equal(new[] { 4f, 1f, 0.5f }, coordinates.Skip(4 * 3).Take(3));
            byte[] indices = File.ReadAllBytes(Path.ChangeExtension(files + ".bin", ".index.bin"));
            // The indices come out 1-based and per part. The wall's 0,1,2 and 0,2,3 become 1,2,3
            // and 1,3,4, and the window's 0,1,2 becomes 1,2,3 again, with no offset for the wall's
            // four points.
            Assert.Equal(new[] { 1, 2, 3, 1, 3, 4, 1, 2, 3 }, Enumerable.Range(0, indices.Length / 4).Select(i => System.BitConverter.ToInt32(indices, i * 4)));

            // Transparency is a percentage, and any transparency divides the opacity by four: 50 gives (1 - 50 / 100) / 4.
            Assert.Equal(new[] { 1f, 0.125f }, exporter.GetMaterialList().Select(m => m.DiffuseColor.A));
            // After the export job, the document's area category settings have volume and area
            // calculation switched on.
            Assert.True(rvtDocument.Settings.GetCategorySettings.Area.CalculateVolumeAndArea);
        }

        [Fact]
        public void LinkedDocument_ElementsGoThroughTheLinkTransformWithTheirOwnMaterials()
        {
            // The host and the link each define a material with id 100. The beam must take the
            // link's Steel rather than the host's Brick, so its material is looked up in its own
            // document. The link origin (100, 0, 0) moves the beam's first point from x 0 to x
            // 100.
            RevitSceneExporter exporter = Model.Export(@"{ " + Views + @",
                'materials': [{ 'id': 100, 'name': 'Brick', 'color': [255, 0, 0] }],
                'links': [{ 'transform': { 'origin': [100, 0, 0] }, 'model': {
                    'materials': [{ 'id': 100, 'name': 'Steel', 'color': [10, 20, 30] }],
                    'elements': [{ 'id': 1, 'name': 'Beam', 'category': 'Framing', 'material': 100, 'points': [[0, 0, 0], [1, 0, 0], [1, 1, 0]], 'facets': [[0, 1, 2]] }] } }] }");

            VMFace face = Parts(exporter, "Framing").Single().faceList.Single();
            Assert.Equal(100, face.vertices[0].X);
            Assert.Equal("Steel", face.faceMaterial.Name);
            BoundingBox bounds = new BoundingBox();
            // Only Framing is present, because the host has materials but no elements and so adds
            // no category.
            Assert.Equal(new[] { "Framing" }, exporter.GetRevTree(ref bounds).rTree.Keys);
        }

        [Fact]
        public void UnselectedLink_LeavesTheHostDocumentAndItsPartsAsTheyWere()
        {
            // The selection lists only the host wall, id 1. The link, id 50, is not selected, so
            // its Beam is left out and the tree keeps only the host's Walls.
            RevitSceneExporter exporter = Model.Export(@"{ " + Views + @", 'selection': [1],
                'elements': [{ 'id': 1, 'name': 'Wall', 'category': 'Walls', 'points': [[0, 0, 0], [1, 0, 0], [1, 1, 0]], 'facets': [[0, 1, 2]] }],
                'links': [{ 'id': 50, 'model': { 'elements': [{ 'id': 7, 'name': 'Beam', 'category': 'Framing', 'points': [[0, 0, 0], [1, 0, 0], [1, 1, 0]], 'facets': [[0, 1, 2]] }] } }] }");

            BoundingBox bounds = new BoundingBox();
            Assert.Equal(new[] { "Walls" }, exporter.GetRevTree(ref bounds).rTree.Keys);
            Assert.Equal("Wall", Parts(exporter, "Walls").Single().partName);
        }

        [Fact]
        public void Tree_HoldsOnlySelectedElementsWithFaces()
        {
            // B, id 2, is not selected, so it is skipped. C, id 3, is selected but has no points
            // or facets, so Floors never appears and only A remains.
            RevitSceneExporter exporter = Model.Export(@"{ " + Views + @", 'selection': [1, 3],
                'elements': [{ 'id': 1, 'name': 'A', 'category': 'Walls', 'points': [[0, 0, 0], [1, 0, 0], [1, 1, 0]], 'facets': [[0, 1, 2]] },
                             { 'id': 2, 'name': 'B', 'category': 'Walls', 'points': [[0, 0, 0], [1, 0, 0], [1, 1, 0]], 'facets': [[0, 1, 2]] },
                             { 'id': 3, 'name': 'C', 'category': 'Floors' }] }");

            BoundingBox bounds = new BoundingBox();
            Assert.Equal(new[] { "Walls" }, exporter.GetRevTree(ref bounds).rTree.Keys);
            Assert.Equal("A", Parts(exporter, "Walls").Single().partName);
        }

        [Fact]
        public void RpcElement_IsExportedFromItsPlacedGeometryInGrey()
        {
            // The element's triangle (0,0,0), (1,0,0), (0,1,0) is moved by origin (5, 5, 0) to
            // (5,5,0), (6,5,0), (5,6,0), as the X and Y checks show. No material is given, and the
            // face gets a mid grey of 0.5 with alpha 1.
            RevitSceneExporter exporter = Model.Export(@"{ " + Views + @",
                'elements': [{ 'id': 1, 'name': 'Tree', 'category': 'Planting', 'rpc': true, 'transform': { 'origin': [5, 5, 0] },
                               'points': [[0, 0, 0], [1, 0, 0], [0, 1, 0]], 'facets': [[0, 1, 2]] }] }");

            VMFace face = Parts(exporter, "Planting").Single().faceList.Single();
            Assert.Equal(new[] { 5d, 6d, 5d }, face.vertices.Select(v => v.X));
            Assert.Equal(new[] { 5d, 5d, 6d }, face.vertices.Select(v => v.Y));
            Assert.Equal(new[] { 0, 1, 2 }, face.indices);
            VMColor grey = face.faceMaterial.DiffuseColor;
            Assert.Equal(new[] { 0.5f, 0.5f, 0.5f, 1f }, new[] { grey.R, grey.G, grey.B, grey.A });
            // The face's material must be the same object held in the exporter's list at its
            // materialIndex, not an equal copy.
            Assert.Same(face.faceMaterial, exporter.GetMaterialList()[face.materialIndex]);
        }

        [Fact]
        public void Texture_IsFoundThroughTheAppearanceAssetAndItsImageKept()
        {
            // One file is a real 4 by 2 PNG and the other is text with a .png extension. Each path
            // becomes a material's texture in the model.
            string image = Model.TempPath(".png");
            using (Bitmap bitmap = new Bitmap(4, 2))
                bitmap.Save(image, ImageFormat.Png);
            string unreadable = Model.TempPath(".png");
            File.WriteAllText(unreadable, "not an image");
            CommonSettings.getSettings.Texture = true;
            try
            {
                RevitSceneExporter exporter = Model.Export(@"{ " + Views + @",
                    'materials': [{ 'id': 100, 'name': 'Wood', 'color': [200, 150, 100], 'texture': '" + image + @"' },
                                  { 'id': 101, 'name': 'Stone', 'color': [90, 90, 90], 'texture': '" + unreadable + @"' }],
                    'elements': [{ 'id': 1, 'name': 'Floor', 'category': 'Floors', 'material': 100,
                                   'points': [[0, 0, 0], [1, 0, 0], [1, 1, 0]], 'facets': [[0, 1, 2]], 'uvs': [[0, 0], [1, 0], [1, 1]] },
                                 { 'id': 2, 'name': 'Wall', 'category': 'Walls', 'material': 101, 'points': [[0, 0, 0], [1, 0, 0], [1, 1, 0]], 'facets': [[0, 1, 2]] }] }");

                VMMaterial material = exporter.GetMaterialList()[0];
                Assert.Equal(image, material.TexturePath);
                // TextureImageArr holds the image's bytes, which are decoded again here to check
                // the 4 by 2 size.
                using (Image kept = Image.FromStream(new MemoryStream(material.TextureImageArr)))
                    Assert.Equal(new Size(4, 2), kept.Size);
                // The floor keeps its three uvs, one for each point.
                Assert.Equal(3, Parts(exporter, "Floors").Single().faceList.Single().uvList.Count);

                // An image that cannot be read leaves its material untextured, but still its own.
                VMMaterial stone = Parts(exporter, "Walls").Single().faceList.Single().faceMaterial;
                Assert.Equal(new object[] { "Stone", "", null }, new object[] { stone.Name, stone.TexturePath, stone.TextureImageArr });
                // Wall's material is the second entry in the list, and the face refers to that
                // same object.
                Assert.Same(stone, exporter.GetMaterialList()[1]);
            }
            finally
            {
                CommonSettings.getSettings.Texture = false;
            }
        }

        [Fact]
        public void NormalsOnEachFacet_GiveEachPointItsFacetsNormal()
        {
            CommonSettings.getSettings.Normals = true;
            try
            {
                // The two facets share points 1 and 2. Facet 0's normal is (0,0,1) and facet 1's
                // is (0,1,0). The expected Z values 1, 0, 0, 0 mean that only point 0 keeps the
                // first facet's normal. Points 1 and 2 take the later facet's normal, and point 3
                // belongs only to facet 1.
                RevitSceneExporter exporter = Model.Export(@"{ " + Views + @",
                    'elements': [{ 'id': 1, 'name': 'Roof', 'category': 'Roofs', 'points': [[0, 0, 0], [1, 0, 0], [1, 1, 0], [2, 1, 1]],
                                   'facets': [[0, 1, 2], [1, 3, 2]], 'normals': [[0, 0, 1], [0, 1, 0]], 'distribution': 'OnEachFacet' }] }");

                VMFace face = Parts(exporter, "Roofs").Single().faceList.Single();
                Assert.Equal(new[] { 1d, 0d, 0d, 0d }, face.normals.Select(n => n.Z));
            }
            finally
            {
                CommonSettings.getSettings.Normals = false;
            }
        }

        [Fact]
        public void MaterialRecords_AreEqualOnlyWithEqualAppearance()
        {
            // Equality here follows appearance. The same SurfaceColor under another Name counts as
            // equal, and a different colour does not.
            MaterialRecord red = new MaterialRecord { SurfaceColor = new Color(200, 10, 0) };
            Assert.True(red.Equals(new MaterialRecord { SurfaceColor = new Color(200, 10, 0), Name = "Other" }));
            Assert.False(red.Equals(new MaterialRecord { SurfaceColor = new Color(10, 200, 0) }));
        }

        [Fact]
        public void Properties_AreReadByStorageType()
        {
            RevitSceneExporter exporter = Model.Export(@"{ " + Views + @",
                'elements': [{ 'id': 1, 'name': 'Door', 'category': 'Doors', 'points': [[0, 0, 0], [1, 0, 0], [1, 1, 0]], 'facets': [[0, 1, 2]],
                               'parameters': [{ 'name': 'Width', 'storage': 'Double', 'value': 0.9 },
                                              { 'name': 'Host', 'storage': 'ElementId', 'value': 7 },
                                              { 'name': 'Phase', 'storage': 'ElementId', 'value': -1 },
                                              { 'name': 'Fire Rated', 'storage': 'Integer', 'type': 'YesNo', 'value': 0 },
                                              { 'name': 'Panels', 'storage': 'Integer', 'value': 2 },
                                              { 'name': 'Mark', 'storage': 'String', 'value': 'D1' }] },
                             { 'id': 7, 'name': 'Basic Wall', 'category': 'Walls' }] }");

            Dictionary<string, string> properties = Parts(exporter, "Doors").Single().PropertyList;
            // The values are expected in the order declared. Double 0.9 gives "0.9". ElementId 7
            // becomes the name of element 7, "Basic Wall". -1 names no element and stays "-1". A
            // YesNo integer 0 becomes "false", a plain integer 2 stays "2", and the string "D1" is
            // kept.
            Assert.Equal(new[] { "0.9", "Basic Wall", "-1", "false", "2", "D1" }, properties.Values);
        }

        [Fact]
        public void ExportViews_WritesOneImagePerPrintableNonTemplate2DView()
        {
            // Level 2 is not printable, Plan Template is a template, and {3D} is not a 2D view.
            // That leaves one image, named "View - " plus the view name, 512 pixels wide.
            Document document = Model.Open(@"{ 'views': [{ 'name': 'Level 1', 'plan': true }, { 'name': 'Level 2', 'plan': true, 'printable': false },
                                                         { 'name': 'Plan Template', 'plan': true, 'template': true }, { 'name': '{3D}' }] }").Document;

            string folder = ViewImageExporter.ExportViews(document);

            string[] images = Directory.GetFiles(folder);
            Assert.Equal(new[] { Path.Combine(folder, "View - Level 1.png") }, images);
            using (Image image = Image.FromFile(images[0]))
                Assert.Equal(512, image.Width);
        }
    }
}
