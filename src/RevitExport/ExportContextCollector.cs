/*
 * Collects mesh geometry from a Revit 3D view export into parts grouped by category name, together
 * with their materials and an overall bounding box. Revit drives it through the IExportContext
 * callbacks: Start, then OnViewBegin, then nested element, instance, link, material and polymesh
 * calls, then Finish. A document stack and a transform stack follow which model an element comes
 * from and the combined placement of nested instances and links. The isProcessing flag gates the
 * callbacks so that only selected elements are collected when a selection exists. Each polymesh
 * becomes a VMFace tied to the current material, and the results are read afterwards through
 * Materials and GetRevTree.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Visual;
using Autodesk.Revit.UI;
using AssetScanner;
using MaterialData;
using ProductSettings;
using Revit_Common;
using VMModelContainer;
using Environment = System.Environment;
using Image = System.Drawing.Image;
using ImageFormat = System.Drawing.Imaging.ImageFormat;
using Point3D = System.Windows.Media.Media3D.Point3D;

namespace RevitExport
{
    internal partial class ExportContextCollector : IExportContext
    {
        private UIDocument uiDocument;
        private Document document;
        private Options geometryOptions;
        /// <summary>
        /// Set in Start when the user had elements selected; while it is true, OnElementBegin lets
        /// only those elements through.
        /// </summary>
        private bool hasSelection;
        private List<ElementId> selectedElementIds;
        private List<View3D>           views;
        private string                 filePath;
        private ElementId              currentElementId;
        /// <summary>
        /// The top is the combined transform for the geometry now being read; Start leaves Identity
        /// at the bottom so Peek and Multiply have a base.
        /// </summary>
        private Stack<Transform>       transformStack;
        /// <summary>
        /// The top is the document whose element ids are being reported, either the host or a
        /// linked model; ids are looked up in it, not in the host.
        /// </summary>
        private Stack<Document>        documentStack;
        private string                 materialName;
        private AssetPathCollector assetCollector;
        /// <summary>
        /// Keyed by document and material id together, because ElementIds are only unique within
        /// one document and linked models can reuse them.
        /// </summary>
        private Dictionary<Tuple<Document, ElementId>, MaterialRecord> materialCache;
        /// <summary>
        /// Starts true; OnElementBegin clears it for unselected elements and OnElementEnd sets it
        /// back, so every callback in between skips its work.
        /// </summary>
        private bool isProcessing;
        /// <summary>
        /// Grown by every face added in OnPolymesh.
        /// </summary>
        private BoundingBox            boundingBox;
        private string fileName;
        /// <summary>
        /// Maps a category name, or "Empty", to the parts built for that category.
        /// </summary>
        private RevTree revTree;
        private List<string> names;
        /// <summary>
        /// The part for the element being visited; OnPolymesh adds faces to it and OnElementEnd
        /// files it.
        /// </summary>
        private VMPart currentPart;
        /// <summary>
        /// Set by OnMaterial and attached by OnPolymesh to each face that follows it.
        /// </summary>
        private VMMaterial currentMaterial;
        /// <summary>
        /// Materials in the order faces first used them; a face's materialIndex is a position in
        /// this list.
        /// </summary>
        private List<VMMaterial> materials;

        /// <summary>
        /// Returning false means this context never asks Revit to stop the export.
        /// </summary>
        public bool IsCanceled()
        {
            return false;
        }

        public List<VMMaterial> Materials
        {
            get
            {
                return materials;
            }
        }

        /// <summary>
        /// Meant to be read after the export run: the box comes back through the ref argument and
        /// the tree as the return value.
        /// </summary>
        public RevTree GetRevTree(ref BoundingBox box)
        {
            box = boundingBox;
            return revTree;
        }

        /// <summary>
        /// The fields that do not need commandData are set before the try, so they exist even when
        /// a later step throws; the exception is swallowed, and any field after the failing line
        /// stays null.
        /// </summary>
        public ExportContextCollector(ExternalCommandData commandData, string path)
        {
            filePath = string.Empty;
            transformStack = new Stack<Transform>();
            documentStack = new Stack<Document>();
            materialCache = new Dictionary<Tuple<Document, ElementId>, MaterialRecord>();
            isProcessing = true;
            boundingBox = new BoundingBox();
            names = new List<string>();
            revTree = new RevTree();
            fileName = string.Empty;
            try
            {
                document = commandData.Application.ActiveUIDocument.Document;
                uiDocument = commandData.Application.ActiveUIDocument;
                geometryOptions = commandData.Application.Application.Create.NewGeometryOptions();
                filePath = path;
                assetCollector = new AssetPathCollector();
                selectedElementIds = new List<ElementId>();
                materials = new List<VMMaterial>();
                openVolumeProperty.CalculateVolumeArea2(document, true);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns true even when a step inside fails, so Revit always goes on with the export.
        /// </summary>
        public bool Start()
        {
            try
            {
                string desktopPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory);
                DirectoryInfo directoryInfo = new DirectoryInfo(desktopPath);
                DirectoryInfo parent = directoryInfo.Parent;
                _ = parent.FullName;
                // The selection is copied once, at the start; elements selected after this point
                // do not change what is exported.
                if (uiDocument.Selection.GetElementIds().Count > 0)
                {
                    selectedElementIds.AddRange(uiDocument.Selection.GetElementIds());
                    hasSelection = true;
                }
                string name = Path.GetFileNameWithoutExtension(filePath);
                // A '#' in the output name becomes "[dz]": for a path ending "A#B.pdf" the name
                // without extension is "A#B", giving "A[dz]B".
                fileName = name.Contains("#") ? name.Replace("#", "[dz]") : name;
                transformStack.Clear();
                transformStack.Push(Transform.Identity);
                documentStack.Clear();
                // The host document goes at the bottom so element lookups outside any link resolve
                // against it.
                documentStack.Push(document);
                assetCollector.CollectFromDocument(document);
            }
            catch
            {
            }
            return true;
        }

        /// <summary>
        /// Only the selection flag is cleared; the collected parts, materials and box stay in the
        /// fields for Materials and GetRevTree.
        /// </summary>
        public void Finish()
        {
            try
            {
                hasSelection = false;
            }
            catch
            {
            }
        }

        public RenderNodeAction OnViewBegin(ViewNode node)
        {
            // Settings values 0 to 15 are used as given; anything else, such as -1 or 16, falls
            // back to 8.
            if (CommonSettings.getSettings.LevelOfDetail > -1 && CommonSettings.getSettings.LevelOfDetail < 16)
            {
                node.LevelOfDetail = CommonSettings.getSettings.LevelOfDetail;
            }
            else
            {
                node.LevelOfDetail = 8;
            }
            return RenderNodeAction.Proceed;
        }

        public RenderNodeAction OnElementBegin(ElementId elementId)
        {
            try
            {
                // Without a selection isProcessing is left as OnElementEnd set it, which is true,
                // so every element is taken.
                if (hasSelection)
                {
                    if (!selectedElementIds.Contains(elementId))
                    {
                        isProcessing = false;
                    }
                    else
                    {
                        isProcessing = true;
                    }
                }
                if (isProcessing)
                {
                    currentElementId = elementId;
                    // The element is looked up in the document on top of the stack, so elements
                    // inside a linked model resolve in that model.
                    Element element = documentStack.Peek().GetElement(currentElementId);
                    currentPart = new VMPart(element.Name);
                    if (CommonSettings.getSettings.PropertyToPDF)
                    {
                        RvtProperty property = new RvtProperty();
                        currentPart.PropertyList = property.GetProperties(element, null);
                    }
                }
            }
            catch
            {
            }
            return RenderNodeAction.Proceed;
        }

        public void OnElementEnd(ElementId elementId)
        {
            // Parts with no faces are dropped, so elements that gave no polymesh leave nothing in
            // the tree.
            if (isProcessing && currentPart.faceList.Count > 0)
            {
                List<VMPart> parts;
                string key;
                Element element = documentStack.Peek().GetElement(elementId);
                // Elements without a category, or with an empty category name, all share the
                // "Empty" key.
                if (element.Category != null && !string.IsNullOrEmpty(element.Category.Name))
                {
                    key = element.Category.Name;
                }
                else
                {
                    key = "Empty";
                }

                // Parts of the same category are appended to one list: two walls both end up in
                // the list under the "Walls" category name.
                if (revTree.rTree.ContainsKey(key))
                {
                    revTree.rTree.TryGetValue(key, out parts);
                    parts.Add(currentPart);
                }
                else
                {
                    parts = new List<VMPart>();
                    parts.Add(currentPart);
                    revTree.rTree.Add(key, parts);
                }
            }
            // Reset here so the next element starts enabled before its own selection check.
            isProcessing = true;
        }

        public RenderNodeAction OnInstanceBegin(InstanceNode node)
        {
            try
            {
                // Identity transforms are not pushed; OnInstanceEnd tests the same condition, so
                // push and pop stay paired. Multiply puts the instance's own transform inside the
                // parent one, so points are placed by the instance first and then by its parents.
                if (isProcessing && !node.GetTransform().IsIdentity)
                {
                    transformStack.Push(transformStack.Peek().Multiply(node.GetTransform()));
                }
            }
            catch
            {
            }
            return RenderNodeAction.Proceed;
        }

        public void OnInstanceEnd(InstanceNode node)
        {
            try
            {
                if (isProcessing && !node.GetTransform().IsIdentity)
                {
                    transformStack.Pop();
                }
            }
            catch
            {
            }
        }

        public void OnMaterial(MaterialNode node)
        {
            try
            {
                if (isProcessing)
                {
                    MaterialRecord record = null;
                    // The cache key pairs the material id with the document on top of the stack,
                    // so equal ids from a link and the host stay separate.
                    Tuple<Document, ElementId> key = new Tuple<Document, ElementId>(documentStack.Peek(), node.MaterialId);
                    if (!materialCache.ContainsKey(key))
                    {
                        record = CreateMaterialRecord(key);
                        // Material names get the same '#' to "[dz]" replacement as the output file
                        // name.
                        materialName = record.Description.Replace("#", "[dz]");
                        if (CommonSettings.getSettings.Texture && !string.IsNullOrEmpty(record.TexturePath))
                        {
                            // The texture file is read and stored as bytes once, when the material
                            // is first seen. Later uses come from the cache. An image that cannot
                            // be read leaves the material untextured.
                            try
                            {
                                using (Image image = Image.FromFile(record.TexturePath))
                                    record.ImageData = ImageToBytes(image);
                                // The extension check is done in lower case. ".jpg" and ".jpeg"
                                // are tagged jpg; any other extension is tagged png.
                                string extension = Path.GetExtension(record.TexturePath).ToLower();
                                if (extension == ".jpg" || extension == ".jpeg")
                                {
                                    record.TextureType = "jpg";
                                }
                                else
                                {
                                    record.TextureType = "png";
                                }
                            }
                            catch (Exception)
                            {
                                // Clearing the path makes the later texture checks here and in
                                // OnPolymesh treat this material as untextured.
                                record.TexturePath = string.Empty;
                            }
                        }
                        materialCache.Add(key, record);
                        // A new VMMaterial object is made on every call, from the cache or not;
                        // the cached record only saves rereading the material and its image.
                        currentMaterial = new VMMaterial();
                        currentMaterial.Name = materialName;
                    }
                    else
                    {
                        materialCache.TryGetValue(key, out record);
                        materialName = record.Description.Replace("#", "[dz]");
                        currentMaterial = new VMMaterial();
                        currentMaterial.Name = materialName;
                        currentMaterial.TexturePath = record.TexturePath;
                    }
                    // Worked example for the alpha, from a 0-100 transparency: 0 gives 1.0, fully
                    // opaque. A value of 20 gives 1 - 20/100 = 0.8, and because it is above zero
                    // this is then divided by 4, giving 0.2. So any non-zero value drops the alpha
                    // below 0.25.
                    double alpha = 1.0 - record.Transparency / 100.0;
                    if (record.Transparency > 0.0)
                    {
                        alpha /= 4.0;
                    }
                    // Revit colour channels 0 to 255 are scaled to 0 to 1: 255 gives 1.0 and 128
                    // gives about 0.502.
                    currentMaterial.DiffuseColor = new VMColor(record.SurfaceColor.Red / 255f, record.SurfaceColor.Green / 255f, record.SurfaceColor.Blue / 255f, (float)alpha);
                    // Image bytes are attached only while texture export is on and the path
                    // survived the image read above.
                    if (CommonSettings.getSettings.Texture && !string.IsNullOrEmpty(record.TexturePath))
                    {
                        currentMaterial.TexturePath = record.TexturePath;
                        currentMaterial.TextureImageArr = record.ImageData;
                        currentMaterial.TextureImageType = record.TextureType;
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Anything that is not a valid Material leaves the record with the defaults MaterialRecord
        /// gives it. For a Material, the name, colour, shininess and 0 to 100 transparency are
        /// copied, and the texture path is read from the appearance asset only when texture export
        /// is on and the material has one.
        /// </summary>
        private MaterialRecord CreateMaterialRecord(Tuple<Document, ElementId> key)
        {
            Document sourceDocument = key.Item1;
            ElementId materialId = key.Item2;
            MaterialRecord materialInfo = new MaterialRecord();
            switch (sourceDocument.GetElement(materialId))
            {
                case Material material when material.IsValidObject:
                    materialInfo.Description = material.Name;
                    if (material.Color.IsValid)
                    {
                        materialInfo.SurfaceColor = new Color(material.Color.Red, material.Color.Green, material.Color.Blue);
                    }
                    materialInfo.Smoothness = material.Shininess;
                    materialInfo.Transparency = material.Transparency;
                    if (CommonSettings.getSettings.Texture && material.AppearanceAssetId != ElementId.InvalidElementId)
                    {
                        Asset asset = (sourceDocument.GetElement(material.AppearanceAssetId) as AppearanceAssetElement).GetRenderingAsset();
                        assetCollector.ReadTexturePath(materialInfo, asset);
                    }
                    break;
            }
            return materialInfo;
        }

        public void OnPolymesh(PolymeshTopology polymesh)
        {
            try
            {
                if (!isProcessing)
                {
                    return;
                }
                documentStack.Peek().GetElement(currentElementId);
                if (polymesh.NumberOfFacets <= 0)
                {
                    return;
                }
                // UVs are used only for a textured material; in that case the normals branch below
                // is skipped, so a face has UVs or normals but not both.
                bool useUvs = false;
                if (CommonSettings.getSettings.Texture && !string.IsNullOrEmpty(currentMaterial.TexturePath))
                {
                    useUvs = true;
                }
                VMFace face = new VMFace();
                int accuracy = CommonSettings.getSettings.Accuracy;
                foreach (XYZ point in polymesh.GetPoints())
                {
                    // Points are mapped by the transform on top of the stack, which combines every
                    // enclosing instance and link; an identity transform is skipped.
                    XYZ transformed = transformStack.Peek().IsIdentity ? point : transformStack.Peek().OfPoint(point);
                    if (transformed != null)
                    {
                        // Coordinates are rounded to Accuracy decimal places before the cast to
                        // float: with 3, a value of 1.23456 becomes 1.235.
                        face.vertices.Add(new Point3D((float)Math.Round(transformed.X, accuracy), (float)Math.Round(transformed.Y, accuracy), (float)Math.Round(transformed.Z, accuracy)));
                    }
                }
                if (useUvs)
                {
                    foreach (UV uv in polymesh.GetUVs())
                    {
                        face.uvList.Add(new VMUVPoint((float)Math.Round(uv.U, accuracy), (float)Math.Round(uv.V, accuracy)));
                    }
                }
                else if (CommonSettings.getSettings.Normals)
                {
                    if (polymesh.DistributionOfNormals == DistributionOfNormals.AtEachPoint)
                    {
                        AddNormalsAtEachPoint(polymesh, ref face, accuracy);
                    }
                    else if (polymesh.DistributionOfNormals == DistributionOfNormals.OnEachFacet)
                    {
                        AddNormalsOnEachFacet(polymesh, ref face, accuracy);
                    }
                    else if (polymesh.DistributionOfNormals == DistributionOfNormals.OnePerFace)
                    {
                        AddUniformNormals(polymesh, ref face, accuracy);
                    }
                }
                // Each facet adds three indices into this face's own vertex list, since every
                // polymesh becomes a separate face.
                foreach (PolymeshFacet facet in polymesh.GetFacets())
                {
                    face.indices.Add(facet.V1);
                    face.indices.Add(facet.V2);
                    face.indices.Add(facet.V3);
                }
                if (face.vertices.Count <= 0)
                {
                    return;
                }
                // A material is registered the first time a face uses it, and its position in the
                // list becomes the face's materialIndex.
                if (!materials.Contains(currentMaterial))
                {
                    materials.Add(currentMaterial);
                }
                face.materialIndex = materials.IndexOf(currentMaterial);
                face.faceMaterial = currentMaterial;
                currentPart.AddFace(face);
                // The box is updated from the whole part after each face is added.
                boundingBox.UpdateBoundingBox(currentPart);
            }
            catch
            {
            }
        }

        /// <summary>
        /// The normals are taken one per point in the order Revit gives them, so they line up with
        /// the vertices added earlier.
        /// </summary>
        public void AddNormalsAtEachPoint(PolymeshTopology polymesh, ref VMFace face, int accuracy)
        {
            foreach (XYZ normal in polymesh.GetNormals())
            {
                face.normals.Add(new Point3D(Math.Round(normal.X, accuracy), Math.Round(normal.Y, accuracy), Math.Round(normal.Z, accuracy)));
            }
        }

        public void AddNormalsOnEachFacet(PolymeshTopology polymesh, ref VMFace face, int accuracy)
        {
            // Points that belong to no facet keep the default Point3D, which is (0, 0, 0).
            Point3D[] pointNormals = new Point3D[polymesh.NumberOfPoints];
            IList<PolymeshFacet> facets = polymesh.GetFacets();
            int facetIndex = 0;
            foreach (XYZ normal in polymesh.GetNormals())
            {
                // Each facet's normal is given to its three corner points, so there is one normal
                // per point; a point shared by facets keeps the normal of the last of them.
                PolymeshFacet facet = facets[facetIndex++];
                pointNormals[facet.V1] = new Point3D(Math.Round(normal.X, accuracy), Math.Round(normal.Y, accuracy), Math.Round(normal.Z, accuracy));
                pointNormals[facet.V2] = new Point3D(Math.Round(normal.X, accuracy), Math.Round(normal.Y, accuracy), Math.Round(normal.Z, accuracy));
                pointNormals[facet.V3] = new Point3D(Math.Round(normal.X, accuracy), Math.Round(normal.Y, accuracy), Math.Round(normal.Z, accuracy));
            }
            face.normals.AddRange(pointNormals);
        }

        /// <summary>
        /// The one normal for the polymesh is repeated for every point: four points give four
        /// copies.
        /// </summary>
        public void AddUniformNormals(PolymeshTopology polymesh, ref VMFace face, int accuracy)
        {
            int pointCount = polymesh.NumberOfPoints;
            XYZ normal = polymesh.GetNormal(0);
            for (int i = 0; i < pointCount; i++)
            {
                face.normals.Add(new Point3D(Math.Round(normal.X, accuracy), Math.Round(normal.Y, accuracy), Math.Round(normal.Z, accuracy)));
            }
        }

        /// <summary>
        /// Returning Proceed lets Revit go on into each face, so its polymeshes still arrive at
        /// OnPolymesh.
        /// </summary>
        public RenderNodeAction OnFaceBegin(FaceNode node)
        {
            return RenderNodeAction.Proceed;
        }

        public void OnFaceEnd(FaceNode node)
        {
        }

        public void OnViewEnd(ElementId elementId)
        {
        }

        public void OnLight(LightNode node)
        {
        }

        /// <summary>
        /// The linked model's document and its combined transform are pushed together; OnLinkEnd
        /// pops both only when that document is still on top.
        /// </summary>
        public RenderNodeAction OnLinkBegin(LinkNode node)
        {
            try
            {
                if (isProcessing)
                {
                    documentStack.Push(node.GetDocument());
                    transformStack.Push(transformStack.Peek().Multiply(node.GetTransform()));
                }
            }
            catch
            {
            }
            return RenderNodeAction.Proceed;
        }

        public void OnLinkEnd(LinkNode node)
        {
            try
            {
                // Only what OnLinkBegin pushed is popped: the linked document is on top exactly
                // when it was pushed.
                if (documentStack.Peek().Equals(node.GetDocument()))
                {
                    documentStack.Pop();
                    transformStack.Pop();
                }
                // The linked elements replaced the link instance's own part; an empty one keeps
                // its OnElementEnd from adding the last of them again.
                currentPart = new VMPart(string.Empty);
            }
            catch
            {
            }
        }

        /// <summary>
        /// RPC content is read as the current element's geometry and handed to ExportGeometry; the
        /// element is looked up in the document on top of the stack.
        /// </summary>
        public void OnRPC(RPCNode node)
        {
            try
            {
                if (isProcessing && currentElementId != null)
                {
                    ExportRpcElement(documentStack.Peek(), uiDocument, currentElementId);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns the encoded image bytes that OnMaterial stores on the record and later copies
        /// into VMMaterial.TextureImageArr.
        /// </summary>
        public byte[] ImageToBytes(Image image)
        {
            using (MemoryStream memoryStream = new MemoryStream())
            {
                // A JPEG keeps its encoding and any other image is saved as PNG, matching the
                // jpg/png tag set from the file extension.
                image.Save(memoryStream, image.RawFormat.Equals(ImageFormat.Jpeg) ? ImageFormat.Jpeg : ImageFormat.Png);
                return memoryStream.ToArray();
            }
        }

        public void ExportRpcElement(Document doc, UIDocument uiDoc, ElementId elementId)
        {
            try
            {
                // The geometry is read with the options made in the constructor; elements with no
                // geometry are skipped.
                GeometryElement geometryElement = doc.GetElement(elementId).get_Geometry(geometryOptions);
                if (geometryElement != null)
                {
                    ExportGeometry(geometryElement);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Sets an opaque mid-grey, 0.5 on each colour channel with alpha 1. The colour is written
        /// into the face's material object, which other faces using the same VMMaterial share.
        /// </summary>
        public void SetDefaultMaterialColor(ref VMFace face)
        {
            face.faceMaterial.DiffuseColor = new VMColor(0.5f, 0.5f, 0.5f, 1f);
        }
    }
}
