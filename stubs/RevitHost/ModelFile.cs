// Part of the Revit host stand-in: the model file it opens in place of a Revit project. A JSON
// file, read with Newtonsoft.Json, becomes a stand-in Document with its selection:
// {
//   "pathName": "...", "activeView": "{3D}", "selection": [ids],
//   "materials": [{ "id", "name", "color": [r, g, b], "transparency", "shininess", "texture": "image path" }],
//   "elements": [{ "id", "name", "category", "material": id, "points": [[x, y, z]], "facets": [[a, b, c]],
//                  "normals": [[x, y, z]], "distribution": "AtEachPoint|OnePerFace|OnEachFacet", "uvs": [[u, v]],
//                  "transform": { "origin", "basisX", "basisY", "basisZ" }, "rpc": true,
//                  "parameters": [{ "name", "storage": "Double|Integer|String|ElementId", "type": "YesNo", "value" }] }],
//   "links": [{ "id", "transform": {...}, "model": { a model without views } }],
//   "views": [{ "name", "plan": true, "eye": [x, y, z], "forward": [x, y, z], "up": [x, y, z],
//               "sectionBox": { "min", "max" }, "printable": false, "template": true }]
// }
// A texture path is taken relative to the model file and reached through an appearance asset.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Visual;
using Autodesk.Revit.UI;
using Newtonsoft.Json;

namespace RevitHost
{
    public class ModelFile
    {
        public string PathName = "";
        public string ActiveView;
        public int[] Selection = new int[0];
        public MaterialData[] Materials = new MaterialData[0];
        public ElementData[] Elements = new ElementData[0];
        public LinkData[] Links = new LinkData[0];
        public ViewData[] Views = new ViewData[0];

        public class MaterialData
        {
            public int Id;
            public string Name;
            public int[] Color;
            public int Transparency;
            public int Shininess;
            public string Texture;
        }

        public class ElementData
        {
            public int Id;
            public string Name;
            public string Category;
            public int? Material;
            public double[][] Points;
            public int[][] Facets;
            public double[][] Normals;
            public DistributionOfNormals Distribution;
            public double[][] Uvs;
            public TransformData Transform;
            public bool Rpc;
            public ParameterData[] Parameters = new ParameterData[0];
        }

        public class ParameterData
        {
            public string Name;
            public StorageType Storage;
            public ParameterType Type;
            public object Value;
        }

        public class TransformData
        {
            public double[] Origin = { 0, 0, 0 };
            public double[] BasisX = { 1, 0, 0 };
            public double[] BasisY = { 0, 1, 0 };
            public double[] BasisZ = { 0, 0, 1 };
        }

        public class LinkData
        {
            public int Id;
            public TransformData Transform = new TransformData();
            public ModelFile Model;
        }

        public class ViewData
        {
            public string Name;
            public bool Plan;
            public double[] Eye = { 0, 0, 0 };
            public double[] Forward = { 0, 1, 0 };
            public double[] Up = { 0, 0, 1 };
            public BoxData SectionBox;
            public bool Printable = true;
            public bool Template;
        }

        public class BoxData
        {
            public double[] Min;
            public double[] Max;
        }

        /// <summary>
        /// Reads a model file into a document, with its selection, as the active document.
        /// </summary>
        public static UIDocument Open(string path)
        {
            ModelFile model = JsonConvert.DeserializeObject<ModelFile>(File.ReadAllText(path));
            UIDocument document = new UIDocument(model.Build(Path.GetDirectoryName(Path.GetFullPath(path))));
            // Revit does not store a selection in a project file. Here the model file supplies the
            // selection that the command sees.
            document.Selection.SetElementIds(model.Selection.Select(id => new ElementId(id)).ToList());
            return document;
        }

        Document Build(string folder)
        {
            Document document = new Document(PathName);
            int nextId = 1000000;
            foreach (MaterialData data in Materials)
            {
                Material material = new Material(new ElementId(data.Id), data.Name)
                {
                    Color = new Color((byte)data.Color[0], (byte)data.Color[1], (byte)data.Color[2]),
                    Transparency = data.Transparency,
                    Shininess = data.Shininess
                };
                if (data.Texture != null)
                {
                    Asset bitmap = new Asset("UnifiedBitmapSchema");
                    bitmap.Add(new AssetPropertyString(UnifiedBitmap.UnifiedbitmapBitmap, Path.Combine(folder, data.Texture)));
                    AssetProperty diffuse = new AssetProperty("generic_diffuse", AssetPropertyType.APT_DoubleArray4d);
                    diffuse.AddConnectedProperty(bitmap);
                    Asset rendering = new Asset("Generic");
                    rendering.Add(diffuse);
                    AppearanceAssetElement appearance = new AppearanceAssetElement(new ElementId(nextId++), data.Name, rendering);
                    document.Add(appearance);
                    material.AppearanceAssetId = appearance.Id;
                }
                document.Add(material);
            }
            foreach (ElementData data in Elements)
            {
                Element element = new Element(new ElementId(data.Id), data.Name)
                {
                    Category = data.Category == null ? null : new Category(data.Category),
                    MaterialId = new ElementId(data.Material ?? -1),
                    Placement = ToTransform(data.Transform),
                    IsRPC = data.Rpc
                };
                if (data.Points != null)
                {
                    element.Mesh = new PolymeshTopology(
                        data.Points.Select(ToXYZ).ToList(),
                        data.Facets.Select(f => new PolymeshFacet(f[0], f[1], f[2])).ToList(),
                        data.Normals == null ? null : data.Normals.Select(ToXYZ).ToList(),
                        data.Distribution,
                        data.Uvs == null ? null : data.Uvs.Select(uv => new UV(uv[0], uv[1])).ToList());
                }
                foreach (ParameterData parameter in data.Parameters)
                    element.Parameters.Add(new Parameter(parameter.Name, parameter.Storage, parameter.Type, parameter.Value));
                document.Add(element);
            }
            foreach (LinkData link in Links)
                document.Add(new RevitLinkInstance(new ElementId(link.Id), link.Model.PathName, new LinkNode(link.Model.Build(folder), ToTransform(link.Transform))));
            foreach (ViewData data in Views)
            {
                View view = data.Plan ? new View(new ElementId(nextId++), data.Name) : new View3D(new ElementId(nextId++), data.Name);
                view.CanBePrinted = data.Printable;
                view.IsTemplate = data.Template;
                if (view is View3D)
                {
                    ((View3D)view).SetOrientation(new ViewOrientation3D(ToXYZ(data.Eye), ToXYZ(data.Up), ToXYZ(data.Forward)));
                    if (data.SectionBox != null)
                        ((View3D)view).SetSectionBox(new BoundingBoxXYZ { Min = ToXYZ(data.SectionBox.Min), Max = ToXYZ(data.SectionBox.Max) });
                }
                document.Add(view);
                if (view.Name == ActiveView)
                    document.ActiveView = view;
            }
            return document;
        }

        static XYZ ToXYZ(double[] xyz)
        {
            return new XYZ(xyz[0], xyz[1], xyz[2]);
        }

        static Transform ToTransform(TransformData data)
        {
            if (data == null)
                return null;
            Transform transform = Transform.Identity;
            transform.Origin = ToXYZ(data.Origin);
            transform.BasisX = ToXYZ(data.BasisX);
            transform.BasisY = ToXYZ(data.BasisY);
            transform.BasisZ = ToXYZ(data.BasisZ);
            return transform;
        }
    }
}
