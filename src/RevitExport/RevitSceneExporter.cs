/*
 * Collects Revit model geometry for export by serving as an IExportContext. Revit's export walk
 * calls Start, then the view, element, instance, link, material and polymesh callbacks in nesting
 * order, and Finish last. Each included element becomes a VMPart whose faces come from polymesh
 * callbacks, using the material set by the latest OnMaterial call and the transform on top of a
 * stack that the instance and link callbacks push and pop. Finished parts are grouped by category
 * name in a RevTree, a running bounding box grows with each face, and materials are gathered in a
 * list. Callers read these results through GetRevTree and GetMaterialList once the walk is done,
 * and most callbacks catch and discard every exception.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using Revit_Common;
using ProductSettings;
using VMModelContainer;
using RegistryPathScanner;
using MaterialData;
using Localization;
using Point3D = System.Windows.Media.Media3D.Point3D;

namespace RevitExport
{
    internal partial class RevitSceneExporter : IExportContext
    {
        Document document;
        UIDocument uiDocument;
        Options geometryOptions;
        bool hasSelection;
        /// <summary>
        /// Ids picked in the UI when Start ran; while hasSelection is set, only these elements are
        /// exported.
        /// </summary>
        List<ElementId> selectedIds;
        string outputPath;
        /// <summary>
        /// Id of the element now being walked, kept so OnRPC can fetch that element's geometry.
        /// </summary>
        ElementId currentElementId;
        /// <summary>
        /// The top entry is the full transform from the current instance or link space to the host
        /// model; Start seeds it with Identity.
        /// </summary>
        Stack<Transform> transformStack;
        /// <summary>
        /// The top entry is the document whose elements are being walked: the host, or a linked
        /// document between OnLinkBegin and OnLinkEnd.
        /// </summary>
        Stack<Document> documentStack;
        string materialName;
        LibraryPathCollector pathCollector;
        /// <summary>
        /// Material records keyed by document and material id together, because the same id in a
        /// linked document names a different material.
        /// </summary>
        Dictionary<Tuple<Document, ElementId>, MaterialRecord> materialCache;
        /// <summary>
        /// Whether the element now being walked is exported; every geometry callback checks it, and
        /// OnElementEnd resets it to true.
        /// </summary>
        bool isElementIncluded;
        /// <summary>
        /// Grows as each face is added and is handed out through GetRevTree.
        /// </summary>
        BoundingBox boundingBox;
        /// <summary>
        /// Part for the current element; OnPolymesh adds faces to it and OnElementEnd files it
        /// under a category.
        /// </summary>
        VMPart currentPart;
        List<string> nameList;
        /// <summary>
        /// Its rTree maps a category name to the parts exported under it.
        /// </summary>
        RevTree revTree;
        /// <summary>
        /// Material set by the latest OnMaterial call and given to the faces that follow.
        /// </summary>
        VMMaterial currentMaterial;
        List<VMMaterial> materials;
        string fileName;

        public bool IsCanceled()
        {
            // Always returns false, so the exporter itself never asks Revit to stop the walk.
            return false;
        }

        public List<VMMaterial> GetMaterialList()
        {
            return materials;
        }

        /// <summary>
        /// Writes the gathered bounds into the caller's variable and returns the category tree;
        /// both are complete only after the walk has ended.
        /// </summary>
        public RevTree GetRevTree(ref BoundingBox bounds)
        {
            bounds = boundingBox;
            return revTree;
        }

        public RevitSceneExporter(ExternalCommandData revit, string path)
        {
            // Collections are built before the try block, so they exist even when reading the
            // active document below throws.
            Bootstrap.InitGate.WarmUp();
            outputPath = string.Empty;
            transformStack = new Stack<Transform>();
            documentStack = new Stack<Document>();
            materialCache = new Dictionary<Tuple<Document, ElementId>, MaterialRecord>();
            isElementIncluded = true;
            boundingBox = new BoundingBox();
            nameList = new List<string>();
            revTree = new RevTree();
            fileName = "";

            // Any failure here is swallowed, which leaves the document, options, collector and
            // lists unset.
            try
            {
                document = revit.Application.ActiveUIDocument.Document;
                uiDocument = revit.Application.ActiveUIDocument;
                geometryOptions = revit.Application.Application.Create.NewGeometryOptions();
                outputPath = path;
                pathCollector = new LibraryPathCollector();
                selectedIds = new List<ElementId>();
                materials = new List<VMMaterial>();
                openVolumeProperty.CalculateVolumeArea2(document, true);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Must run before any other callback: it seeds both stacks that later callbacks Peek.
        /// </summary>
        public bool Start()
        {
            try
            {
                // A selection made before export limits the output to those elements; with nothing
                // selected, hasSelection stays false and everything is exported.
                if (uiDocument.Selection.GetElementIds().Count > 0)
                {
                    hasSelection = true;
                    selectedIds.AddRange(uiDocument.Selection.GetElementIds());
                }

                // The export name is the output file name without its folder or extension, with
                // the text of resource 1788 replaced by that of resource 1794.
                string name = System.IO.Path.GetFileNameWithoutExtension(outputPath);
                fileName = name.Contains(GetResourceString(1788))
                    ? name.Replace(GetResourceString(1788), GetResourceString(1794))
                    : name;

                transformStack.Clear();
                // Identity at the bottom means points outside any instance or link are used
                // exactly as Revit reports them.
                transformStack.Push(Transform.Identity);
                documentStack.Clear();
                documentStack.Push(document);
                // Loads the collector from the host document so CreateMaterialRecord can later
                // resolve texture paths through it.
                pathCollector.LoadFromDocument(document);
            }
            catch
            {
            }

            // Returns true in every case, so the walk goes ahead whatever the try block did.
            return true;
        }

        public void Finish()
        {
            try
            {
                // selectedIds is not cleared here, only the flag that makes OnElementBegin test
                // it.
                hasSelection = false;
            }
            catch
            {
            }
        }

        public RenderNodeAction OnViewBegin(ViewNode node)
        {
            // A setting from 0 to 15 is used as it stands; anything else falls back to 8, so -1
            // and 16 both give 8, while 5 gives 5.
            int lod = CommonSettings.getSettings.LevelOfDetail;
            if (lod <= -1 || lod >= 16)
                node.LevelOfDetail = 8;
            else
                node.LevelOfDetail = lod;

            return RenderNodeAction.Proceed;
        }

        public RenderNodeAction OnElementBegin(ElementId elementId)
        {
            try
            {
                // Without a selection the flag keeps the true value set by the constructor or the
                // last OnElementEnd, so every element is included.
                if (hasSelection)
                    isElementIncluded = selectedIds.Contains(elementId);

                if (isElementIncluded)
                {
                    currentElementId = elementId;
                    // Looks the element up in the document on top of the stack, so elements inside
                    // a link resolve in the linked document.
                    Element element = documentStack.Peek().GetElement(currentElementId);
                    currentPart = new VMPart(element.Name);

                    // Element properties are copied onto the part only when the PropertyToPDF
                    // setting is on.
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

        /// <summary>
        /// Joins all of a part's faces into one face with a shared vertex list. It needs at least
        /// one face, because the merged material is copied from faceList[0].
        /// </summary>
        void MergeFaces(ref VMPart part)
        {
            int vertexOffset = 0;
            int materialIndex = 0;
            VMFace mergedFace = new VMFace();

            foreach (VMFace face in part.faceList)
            {
                // With mixed materials, each face's material is kept and one entry per triangle
                // records which one it uses: a face with 6 indices adds two entries holding that
                // face's position.
                if (!part.IsSameMaterial)
                {
                    part.faceMaterialList.Add(face.faceMaterial);
                    for (int i = 0; i < face.indices.Count; i += 3)
                        part.materialIndicesForPDF.Add(materialIndex);
                    materialIndex++;
                }

                // Set again on every pass, so the merged face ends up with the index of the last
                // face.
                mergedFace.materialIndex = face.materialIndex;
                mergedFace.vertices.AddRange(face.vertices);
                mergedFace.normals.AddRange(face.normals);

                // Indices are local to their face, so they are shifted by the number of vertices
                // already merged: if the first face has 4 vertices, the second face's index 0
                // becomes 4.
                for (int i = 0; i < face.indices.Count; i++)
                    mergedFace.indices.Add(face.indices[i] + vertexOffset);

                if (part.HaveTexture)
                {
                    if (face.uvList.Count > 0)
                    {
                        for (int i = 0; i < face.uvList.Count; i++)
                            mergedFace.uvList.Add(new VMUVPoint(face.uvList[i].U, face.uvList[i].V));
                    }
                    else
                    {
                        // A face without UVs gets one (0,0) pair per vertex, which keeps the UV
                        // list the same length as the vertex list.
                        for (int i = 0; i < face.vertices.Count; i++)
                            mergedFace.uvList.Add(new VMUVPoint(0f, 0f));
                    }
                }

                vertexOffset += face.vertices.Count;
            }

            // The merged face takes colour and texture from the first face only; per-face
            // materials survive only in faceMaterialList.
            VMMaterial firstMaterial = part.faceList[0].faceMaterial;
            mergedFace.faceMaterial.DiffuseColor = firstMaterial.DiffuseColor;
            mergedFace.faceMaterial.TexturePath = firstMaterial.TexturePath;
            if (firstMaterial.TextureImageArr != null)
                mergedFace.faceMaterial.TextureImageArr = firstMaterial.TextureImageArr;
            mergedFace.faceMaterial.TextureImageType = firstMaterial.TextureImageType;

            part.faceList.Clear();
            part.faceList.Add(mergedFace);
            part.IsMerged = true;
        }

        /// <summary>
        /// Parts with no faces are dropped, so elements that gave no polymesh geometry do not show
        /// up in the tree.
        /// </summary>
        public void OnElementEnd(ElementId elementId)
        {
            if (isElementIncluded && currentPart.faceList.Count > 0)
            {
                Element element = documentStack.Peek().GetElement(elementId);
                // Elements with no category, or a category with an empty name, go under the name
                // from resource 1800.
                string category = GetResourceString(1800);
                if (element.Category != null && !string.IsNullOrEmpty(element.Category.Name))
                    category = element.Category.Name;

                // Parts of the same category share one list: two walls in the same category are
                // both added to the list stored under that category's name.
                if (revTree.rTree.ContainsKey(category))
                {
                    List<VMPart> parts;
                    revTree.rTree.TryGetValue(category, out parts);
                    parts.Add(currentPart);
                }
                else
                {
                    List<VMPart> parts = new List<VMPart>();
                    parts.Add(currentPart);
                    revTree.rTree.Add(category, parts);
                }
            }

            // Resets the filter so the next element begins included unless the selection test in
            // OnElementBegin says otherwise.
            isElementIncluded = true;
        }

        public RenderNodeAction OnInstanceBegin(InstanceNode node)
        {
            try
            {
                if (isElementIncluded)
                {
                    Transform transform = node.GetTransform();
                    // An identity transform is not pushed, and OnInstanceEnd tests the same
                    // condition, so pushes and pops stay paired as long as the node reports the
                    // same transform at both ends.
                    if (!transform.IsIdentity)
                        transformStack.Push(transformStack.Peek().Multiply(transform));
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
                if (isElementIncluded)
                {
                    if (!node.GetTransform().IsIdentity)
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
                if (isElementIncluded)
                {
                    Tuple<Document, ElementId> key = new Tuple<Document, ElementId>(documentStack.Peek(), node.MaterialId);

                    // A cache miss builds the record and reads any texture file once; a hit reuses
                    // the stored record and image bytes.
                    if (!materialCache.ContainsKey(key))
                    {
                        MaterialRecord record = CreateMaterialRecord(key);
                        // The material name is the record's description with the text of resource
                        // 1788 replaced by that of resource 1794, the same swap Start makes for
                        // the file name.
                        materialName = record.Description.Replace(GetResourceString(1788), GetResourceString(1794));

                        // When texturing is on, the image at the record's TexturePath is loaded and
                        // its bytes are kept in the cache, so each material's file is read only once. An image that cannot be read leaves
                        // the material untextured.
                        if (CommonSettings.getSettings.Texture && !string.IsNullOrEmpty(record.TexturePath))
                        {
                            try
                            {
                                using (System.Drawing.Image image = System.Drawing.Image.FromFile(record.TexturePath))
                                    record.ImageData = ImageToBytes(image);
                                // The extension is compared in lower case against resource 1816,
                                // and the texture type is set from resource 1828 on a match or
                                // resource 1838 otherwise.
                                if (System.IO.Path.GetExtension(record.TexturePath).ToLower() == GetResourceString(1816))
                                    record.TextureType = GetResourceString(1828);
                                else
                                    record.TextureType = GetResourceString(1838);
                            }
                            catch (Exception)
                            {
                                // Clearing the path makes the checks below treat this material as
                                // untextured, and the cached record keeps it so.
                                record.TexturePath = string.Empty;
                            }
                        }

                        // The record goes into the cache whether or not the texture loaded.
                        materialCache.Add(key, record);
                        currentMaterial = new VMMaterial();
                        currentMaterial.Name = materialName;

                        // Transparency is read as a 0–100 percentage and turned into opacity, and
                        // any non-zero transparency then divides the result by four. For example,
                        // a transparency of 50 gives 1 − 50/100 = 0.5, then 0.5 / 4 = 0.125; a
                        // transparency of 0 stays fully opaque at 1.0.
                        double alpha = 1d - record.Transparency / 100d;
                        if (record.Transparency > 0d)
                            alpha /= 4d;
                        // Revit colour channels of 0–255 are scaled to 0–1: 255 gives 1.0 and 51
                        // gives 0.2.
                        currentMaterial.DiffuseColor = new VMColor(
                            record.SurfaceColor.Red / 255f,
                            record.SurfaceColor.Green / 255f,
                            record.SurfaceColor.Blue / 255f,
                            (float)alpha);

                        if (CommonSettings.getSettings.Texture && !string.IsNullOrEmpty(record.TexturePath))
                        {
                            currentMaterial.TexturePath = record.TexturePath;
                            currentMaterial.TextureImageArr = record.ImageData;
                            currentMaterial.TextureImageType = record.TextureType;
                        }
                    }
                    else
                    {
                        MaterialRecord record;
                        materialCache.TryGetValue(key, out record);
                        materialName = record.Description.Replace(GetResourceString(1788), GetResourceString(1794));
                        currentMaterial = new VMMaterial();
                        currentMaterial.Name = materialName;
                        currentMaterial.TexturePath = record.TexturePath;

                        // Same opacity rule as for a new record, so a material gives the same
                        // alpha whether it comes from the cache or is built fresh. With a
                        // transparency of 40, 1 − 0.4 = 0.6, divided by four gives 0.15.
                        double alpha = 1d - record.Transparency / 100d;
                        if (record.Transparency > 0d)
                            alpha /= 4d;
                        currentMaterial.DiffuseColor = new VMColor(
                            record.SurfaceColor.Red / 255f,
                            record.SurfaceColor.Green / 255f,
                            record.SurfaceColor.Blue / 255f,
                            (float)alpha);

                        if (CommonSettings.getSettings.Texture && !string.IsNullOrEmpty(record.TexturePath))
                        {
                            currentMaterial.TexturePath = record.TexturePath;
                            currentMaterial.TextureImageArr = record.ImageData;
                            currentMaterial.TextureImageType = record.TextureType;
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Builds a record from the material with this id in the given document. A missing or
        /// invalid material gives a record with only default values, and colour is copied only when
        /// Revit reports it as valid.
        /// </summary>
        MaterialRecord CreateMaterialRecord(Tuple<Document, ElementId> key)
        {
            Document sourceDocument = key.Item1;
            ElementId materialId = key.Item2;
            MaterialRecord record = new MaterialRecord();
            Material material = sourceDocument.GetElement(materialId) as Material;

            if (material != null && material.IsValidObject)
            {
                record.Description = material.Name;
                if (material.Color.IsValid)
                    record.SurfaceColor = new Color(material.Color.Red, material.Color.Green, material.Color.Blue);
                record.Smoothness = material.Shininess;
                record.Transparency = material.Transparency;

                // A texture path is read from the appearance asset only when texturing is on and
                // the material has one.
                if (CommonSettings.getSettings.Texture && material.AppearanceAssetId != ElementId.InvalidElementId)
                {
                    Autodesk.Revit.DB.Visual.Asset asset =
                        (sourceDocument.GetElement(material.AppearanceAssetId) as AppearanceAssetElement).GetRenderingAsset();
                    pathCollector.ReadTexturePath(record, asset);
                }
            }

            return record;
        }

        public void OnPolymesh(PolymeshTopology node)
        {
            try
            {
                // Polymeshes with no facets add nothing.
                if (isElementIncluded && node.NumberOfFacets > 0)
                {
                    bool useUvs = false;
                    // UVs are written only when texturing is on and the current material kept a
                    // texture path; the normals branch below is tried only when that is not the
                    // case, so textured faces carry no normals.
                    if (CommonSettings.getSettings.Texture && !string.IsNullOrEmpty(currentMaterial.TexturePath))
                        useUvs = true;

                    VMFace face = new VMFace();
                    // The Accuracy setting is the number of decimal places kept: with 3, an X of
                    // 1.23456 becomes 1.235.
                    int accuracy = CommonSettings.getSettings.Accuracy;

                    foreach (XYZ point in node.GetPoints())
                    {
                        // Points are mapped by the transform on top of the stack, which holds the
                        // whole chain of enclosing instances and links.
                        XYZ transformed = transformStack.Peek().IsIdentity
                            ? point
                            : transformStack.Peek().OfPoint(point);

                        if (transformed != null)
                        {
                            face.vertices.Add(new Point3D(
                                (float)Math.Round(transformed.X, accuracy),
                                (float)Math.Round(transformed.Y, accuracy),
                                (float)Math.Round(transformed.Z, accuracy)));
                        }
                    }

                    if (useUvs)
                    {
                        double uvScale = 1d;
                        foreach (UV uv in node.GetUVs())
                        {
                            face.uvList.Add(new VMUVPoint(
                                (float)Math.Round(uv.U * uvScale, accuracy),
                                (float)Math.Round(uv.V * uvScale, accuracy)));
                        }
                    }
                    else if (CommonSettings.getSettings.Normals)
                    {
                        if (node.DistributionOfNormals == DistributionOfNormals.AtEachPoint)
                            AddNormalsAtEachPoint(node, ref face, accuracy);
                        else if (node.DistributionOfNormals == DistributionOfNormals.OnEachFacet)
                            AddNormalsOnEachFacet(node, ref face, accuracy);
                        else if (node.DistributionOfNormals == DistributionOfNormals.OnePerFace)
                            AddUniformNormals(node, ref face, accuracy);
                    }

                    // Each facet adds three indices into this polymesh's own point list;
                    // MergeFaces later shifts them when faces are joined.
                    foreach (PolymeshFacet facet in node.GetFacets())
                    {
                        face.indices.Add(facet.V1);
                        face.indices.Add(facet.V2);
                        face.indices.Add(facet.V3);
                    }

                    // A face is kept only if it got vertices; it is then tagged with its material
                    // and position in the materials list, and the bounding box is widened by the
                    // part.
                    if (face.vertices.Count > 0)
                    {
                        if (!materials.Contains(currentMaterial))
                            materials.Add(currentMaterial);
                        face.materialIndex = materials.IndexOf(currentMaterial);
                        face.faceMaterial = currentMaterial;
                        currentPart.AddFace(face);
                        boundingBox.UpdateBoundingBox(currentPart);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Copies the normals one for one, since here Revit gives one normal per point.
        /// </summary>
        public void AddNormalsAtEachPoint(PolymeshTopology node, ref VMFace face, int accuracy)
        {
            foreach (XYZ normal in node.GetNormals())
            {
                face.normals.Add(new Point3D(
                    Math.Round(normal.X, accuracy),
                    Math.Round(normal.Y, accuracy),
                    Math.Round(normal.Z, accuracy)));
            }
        }

        public void AddNormalsOnEachFacet(PolymeshTopology node, ref VMFace face, int accuracy)
        {
            // Each facet's normal is given to its three corner points, so there is one normal per
            // point; a point shared by facets keeps the normal of the last of them.
            Point3D[] pointNormals = new Point3D[node.NumberOfPoints];
            // Normals are paired with facets by position in the list, so the n-th normal belongs
            // to the n-th facet.
            IList<PolymeshFacet> facets = node.GetFacets();
            int facetIndex = 0;
            foreach (XYZ normal in node.GetNormals())
            {
                PolymeshFacet facet = facets[facetIndex++];
                foreach (int i in new[] { facet.V1, facet.V2, facet.V3 })
                {
                    pointNormals[i] = new Point3D(
                        Math.Round(normal.X, accuracy),
                        Math.Round(normal.Y, accuracy),
                        Math.Round(normal.Z, accuracy));
                }
            }
            face.normals.AddRange(pointNormals);
        }

        /// <summary>
        /// Copies the single normal Revit gives for the whole face to every point: 4 points give 4
        /// identical normals.
        /// </summary>
        public void AddUniformNormals(PolymeshTopology node, ref VMFace face, int accuracy)
        {
            int pointCount = node.NumberOfPoints;
            XYZ normal = node.GetNormal(0);
            for (int i = 0; i < pointCount; i++)
            {
                face.normals.Add(new Point3D(
                    Math.Round(normal.X, accuracy),
                    Math.Round(normal.Y, accuracy),
                    Math.Round(normal.Z, accuracy)));
            }
        }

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
        /// Links are followed only when the element that holds them is included.
        /// </summary>
        public RenderNodeAction OnLinkBegin(LinkNode node)
        {
            try
            {
                if (isElementIncluded)
                {
                    // Links push a document and a transform together, and OnLinkEnd pops both
                    // when the linked document is on top, that is when they were pushed here.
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
                // Pops only when the linked document is on top, which matches the push in
                // OnLinkBegin.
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

        public void OnRPC(RPCNode node)
        {
            try
            {
                // RPC content is exported from the element's own geometry, read with the options
                // made in the constructor in the document on top of the stack.
                if (isElementIncluded && currentElementId != null)
                    ExportElementGeometry(documentStack.Peek(), uiDocument, currentElementId);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Saves the image in its own RawFormat, so the bytes keep the encoding of the file it was
        /// loaded from.
        /// </summary>
        public byte[] ImageToBytes(System.Drawing.Image image)
        {
            using (System.IO.MemoryStream stream = new System.IO.MemoryStream())
            {
                image.Save(stream, image.RawFormat);
                return stream.ToArray();
            }
        }

        public void ExportElementGeometry(Document sourceDocument, UIDocument activeUiDocument, ElementId elementId)
        {
            try
            {
                GeometryElement geometry = sourceDocument.GetElement(elementId).get_Geometry(geometryOptions);
                // Elements that return no geometry are skipped.
                if (geometry != null)
                    ProcessGeometryElement(geometry);
            }
            catch
            {
            }
        }

        public void SetDefaultColor(ref VMFace face)
        {
            // Sets the face's diffuse colour to an opaque mid grey with 0.5 in each channel.
            face.faceMaterial.DiffuseColor = new VMColor(0.5f, 0.5f, 0.5f, 1f);
        }

        public void OnDaylightPortal(DaylightPortalNode node)
        {
        }

        /// <summary>
        /// Looks up the text with this numeric id in StringTable.
        /// </summary>
        static string GetResourceString(int id)
        {
            return StringTable.GetString(id);
        }
    }
}
