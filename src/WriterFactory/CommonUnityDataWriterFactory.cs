/*
 * Exports mesh parts as a folder of binary vertex and index streams plus one JSON file that lists
 * game objects, cameras, parts and materials. InitFilesAndData must run first: it opens the
 * writers, creates the lists and culture, and resets the counters that the other methods share.
 * WritePartToFile appends vertex floats and 1-based triangle indices, and records each part's
 * offsets in a JSON entry. WriteMaterial and SaveFile add material and camera entries.
 * CloseOpenFiles must run last, because it closes the streams and writes the collected JSON.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ProductSettings;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Media.Media3D;
using VMModelContainer;

namespace WriterFactory
{
    public class CommonUnityDataWriterFactory : WriterFactoryInterface
    {
        /// <summary>
        /// Path of the JSON file written by CloseOpenFiles; it lies beside the binary files and
        /// shares their base name.
        /// </summary>
        private string meshDataFilePath;

        /// <summary>
        /// Receives three floats (X, Y, Z) per vertex, in the order the faces are walked in
        /// WritePartToFile.
        /// </summary>
        private BinaryWriter meshDataFileWriter;

        private BinaryWriter indexWriter;

        /// <summary>
        /// Opened only when the Normals setting is on, and closed in CloseOpenFiles when it is set.
        /// </summary>
        private BinaryWriter normalsWriter;

        /// <summary>
        /// Starts from the global vertex count passed to InitFilesAndData and grows by each
        /// exported face's vertex count.
        /// </summary>
        private int exportVerticesCount;

        private double scaleFactor;

        private List<JObject> m_PartsJsonObjectList;

        private List<JObject> m_Materials;

        private List<JObject> m_Cameras;

        private List<JObject> m_GameObjectList;

        /// <summary>
        /// Suffix added to each part name, starting at 1 and rising by one per exported part.
        /// </summary>
        private int partIndex;

        /// <summary>
        /// Running number of index values written for all earlier parts, which is each new part's
        /// starting offset in the index file.
        /// </summary>
        private int globalIndicesCount;

        /// <summary>
        /// Running number of floats written to the vertex file for all earlier parts; each vertex
        /// adds 3.
        /// </summary>
        private int globalCoordinatesCount;

        /// <summary>
        /// A copy of the invariant culture with "." as decimal separator, so numbers in the JSON do
        /// not depend on the machine's locale.
        /// </summary>
        private CultureInfo cultureInfo;

        /// <summary>
        /// Adds one JSON entry per material, in list order, so a part's materialIndex points into
        /// this array; m_Materials exists only after InitFilesAndData.
        /// </summary>
        public override int WriteMaterial(List<VMMaterial> iVmMaterialList)
        {
            for (int i = 0; i < iVmMaterialList.Count; i++)
            {
                // Each colour is written as "R G B" separated by spaces; transparency comes from
                // the ambient colour's alpha channel.
                JObject item = new JObject(new JProperty("diffuseColor", iVmMaterialList[i].DiffuseColor.R.ToString(cultureInfo) + " " + iVmMaterialList[i].DiffuseColor.G.ToString(cultureInfo) + " " + iVmMaterialList[i].DiffuseColor.B.ToString(cultureInfo)), new JProperty("ambientColor", iVmMaterialList[i].AmbientColor.R.ToString(cultureInfo) + " " + iVmMaterialList[i].AmbientColor.G.ToString(cultureInfo) + " " + iVmMaterialList[i].AmbientColor.B.ToString(cultureInfo)), new JProperty("specularColor", iVmMaterialList[i].SpecularColor.R.ToString(cultureInfo) + " " + iVmMaterialList[i].SpecularColor.G.ToString(cultureInfo) + " " + iVmMaterialList[i].SpecularColor.B.ToString(cultureInfo)), new JProperty("transparency", iVmMaterialList[i].AmbientColor.A.ToString(cultureInfo)));
                m_Materials.Add(item);
            }
            return 1;
        }

        /// <summary>
        /// With an output path of out/model.x, this creates out/model and writes model.vertex.bin
        /// there; ChangeExtension swaps only ".bin", so the other files are model.vertex.index.bin,
        /// model.vertex.json and model.vertex.normals.bin.
        /// </summary>
        public override int InitFilesAndData(string iOutputFilePath, string iActiveDocPath, bool isLicenseFull, string iAppVersion, double iUnitScaleFactor, int iGlobalVerticesCount)
        {
            string directoryName = Path.GetDirectoryName(iOutputFilePath);
            string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(iOutputFilePath);
            string folder = Path.Combine(directoryName, fileNameWithoutExtension);
            Directory.CreateDirectory(folder);
            string vertexFilePath = Path.Combine(folder, fileNameWithoutExtension + ".vertex.bin");
            meshDataFileWriter = new BinaryWriter(new FileStream(vertexFilePath, FileMode.Create));
            indexWriter = new BinaryWriter(new FileStream(Path.ChangeExtension(vertexFilePath, ".index.bin"), FileMode.Create));
            meshDataFilePath = Path.ChangeExtension(vertexFilePath, ".json");
            if (CommonSettings.getSettings.Normals)
            {
                normalsWriter = new BinaryWriter(new FileStream(Path.ChangeExtension(vertexFilePath, ".normals.bin"), FileMode.Create));
            }
            exportVerticesCount = iGlobalVerticesCount;
            scaleFactor = iUnitScaleFactor;
            m_PartsJsonObjectList = new List<JObject>();
            m_Materials = new List<JObject>();
            m_Cameras = new List<JObject>();
            m_GameObjectList = new List<JObject>();
            // Counters are reset here, so offsets in the JSON are relative to this export.
            partIndex = 1;
            globalIndicesCount = 0;
            globalCoordinatesCount = 0;
            // The gameObjects array always begins with one entry whose isConnected is false.
            JObject item = new JObject(new JProperty("isConnected", false));
            m_GameObjectList.Add(item);
            cultureInfo = (CultureInfo)CultureInfo.InvariantCulture.Clone();
            cultureInfo.NumberFormat.NumberDecimalSeparator = ".";
            return 1;
        }

        /// <summary>
        /// Works in two passes over the same faces: all vertices first, then all indices. Both
        /// passes skip faces with no vertices, so index offsets line up with the order of vertices
        /// in the file.
        /// </summary>
        public override int WritePartToFile(ref VMPart iPart)
        {
            try
            {
                try
                {
                    for (int i = 0; i < iPart.faceList.Count; i++)
                    {
                        // A part not yet merged that has a face without indices gets that face
                        // rebuilt from ShareFaceVerticeMap; the result is stored back in the list,
                        // so the index pass and the caller see it.
                        VMFace face = ((!iPart.IsMerged && iPart.faceList[i].indices.Count <= 0) ? new VMFace(VMFace.ShareFaceVerticeMap(iPart.faceList[i])) : iPart.faceList[i]);
                        iPart.faceList[i] = face;
                        if (face.vertices.Count < 1)
                        {
                            continue;
                        }
                        foreach (Point3D vertex in face.vertices)
                        {
                            // Each vertex is moved by its face's transformation, then scaled, and
                            // cast to float before it is written.
                            Matrix3D iTransform = face.Transformation;
                            Point3D iPt = iTransform.Transform(vertex);
                            iPt.Y = (float)(iPt.Y * scaleFactor);
                            iPt.Z = (float)(iPt.Z * scaleFactor);
                            iPt.X = (float)(iPt.X * scaleFactor);
                            // With the flip on, a point (x, y, z) is written as (x, z, -y).
                            if (CommonSettings.getSettings.Y_Z_Flip)
                            {
                                // Accuracy 5 writes values unrounded; any other value rounds to
                                // that many decimal digits, so 1.23456 with Accuracy 2 becomes
                                // 1.23. Math.Round throws for digit counts outside 0 to 15, and
                                // that lands in the catch below.
                                if (CommonSettings.getSettings.Accuracy == 5)
                                {
                                    meshDataFileWriter.Write((float)iPt.X);
                                    meshDataFileWriter.Write((float)iPt.Z);
                                    meshDataFileWriter.Write((float)(-iPt.Y));
                                }
                                else
                                {
                                    meshDataFileWriter.Write((float)Math.Round(iPt.X, CommonSettings.getSettings.Accuracy));
                                    meshDataFileWriter.Write((float)Math.Round(iPt.Z, CommonSettings.getSettings.Accuracy));
                                    meshDataFileWriter.Write((float)Math.Round(-iPt.Y, CommonSettings.getSettings.Accuracy));
                                }
                            }
                            else if (CommonSettings.getSettings.Accuracy == 5)
                            {
                                meshDataFileWriter.Write((float)iPt.X);
                                meshDataFileWriter.Write((float)iPt.Y);
                                meshDataFileWriter.Write((float)iPt.Z);
                            }
                            else
                            {
                                meshDataFileWriter.Write((float)Math.Round(iPt.X, CommonSettings.getSettings.Accuracy));
                                meshDataFileWriter.Write((float)Math.Round(iPt.Y, CommonSettings.getSettings.Accuracy));
                                meshDataFileWriter.Write((float)Math.Round(iPt.Z, CommonSettings.getSettings.Accuracy));
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error: " + ex.Message + ".", "Error");
                    return 0;
                }
                // ioTotalVertices counts this part's vertices so far, and ioTotalIndices counts
                // the index values written for this part.
                int ioTotalVertices = 0;
                int ioTotalIndices = 0;
                try
                {
                    foreach (VMFace face in iPart.faceList)
                    {
                        if (face.vertices.Count < 1)
                        {
                            continue;
                        }
                        // Indices are read as triangles, three at a time.
                        for (int indicesIndex = 0; indicesIndex < face.indices.Count; indicesIndex += 3)
                        {
                            // Indices are made 1-based and local to the part: if the first face
                            // has 4 vertices, index 0 of the second face is written as 0 + 4 + 1 =
                            // 5.
                            indexWriter.Write(face.indices[indicesIndex] + ioTotalVertices + 1);
                            indexWriter.Write(face.indices[indicesIndex + 1] + ioTotalVertices + 1);
                            indexWriter.Write(face.indices[indicesIndex + 2] + ioTotalVertices + 1);
                            ioTotalIndices += 3;
                        }
                        ioTotalVertices += face.vertices.Count;
                        exportVerticesCount += face.vertices.Count;
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error: " + ex.Message + ".", "Error");
                }
                // For a first part with 4 vertices and 6 indices, the entry holds triangleCount 0,
                // indicesCount 6, totalVerticesTillNow 0 and totalIndicesTillNow 12. The next part
                // starts at 6 and 12. An empty face list makes faceList[0] throw here, and the
                // outer catch reports it.
                JObject item = new JObject(new JProperty("name", iPart.partName + "_" + partIndex), new JProperty("triangleCount", globalIndicesCount), new JProperty("indicesCount", ioTotalIndices), new JProperty("totalVerticesTillNow", globalCoordinatesCount), new JProperty("totalIndicesTillNow", ioTotalVertices * 3), new JProperty("materialIndex", iPart.faceList[0].materialIndex));
                m_PartsJsonObjectList.Add(item);
                globalIndicesCount += ioTotalIndices;
                globalCoordinatesCount += ioTotalVertices * 3;
                partIndex++;
                // Marking the part merged makes a later call on the same part skip the face
                // rebuild; the caller sees this through the ref parameter.
                iPart.IsMerged = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error while exporting part: " + ex.Message + ".", "Error");
            }
            return 1;
        }

        /// <summary>
        /// Only adds camera entries to m_Cameras; nothing is written to disk until CloseOpenFiles.
        /// </summary>
        public override void SaveFile(bool isSelectedExport, bool isSectionBoxExport, List<BaseCamera> cameraList)
        {
            foreach (BaseCamera camera in cameraList)
            {
                string position = null;
                string forward = null;
                string up = null;
                string right = null;
                if (CommonSettings.getSettings.Y_Z_Flip)
                {
                    // Cameras use the same axis flip as the vertices, but scaleFactor is not
                    // applied to them. Numbers are written in the invariant format, as colours are.
                    position = camera.CameraPosition.X.ToString(cultureInfo) + " " + camera.CameraPosition.Z.ToString(cultureInfo) + " " + (-camera.CameraPosition.Y).ToString(cultureInfo);
                    forward = camera.ViewDirection.X.ToString(cultureInfo) + " " + camera.ViewDirection.Z.ToString(cultureInfo) + " " + (-camera.ViewDirection.Y).ToString(cultureInfo);
                    up = camera.UpVector.X.ToString(cultureInfo) + " " + camera.UpVector.Z.ToString(cultureInfo) + " " + (-camera.UpVector.Y).ToString(cultureInfo);
                    right = camera.LeftDirection.X.ToString(cultureInfo) + " " + camera.LeftDirection.Z.ToString(cultureInfo) + " " + (-camera.LeftDirection.Y).ToString(cultureInfo);
                }
                else
                {
                    position = camera.CameraPosition.X.ToString(cultureInfo) + " " + camera.CameraPosition.Y.ToString(cultureInfo) + " " + camera.CameraPosition.Z.ToString(cultureInfo);
                    forward = camera.ViewDirection.X.ToString(cultureInfo) + " " + camera.ViewDirection.Y.ToString(cultureInfo) + " " + camera.ViewDirection.Z.ToString(cultureInfo);
                    up = camera.UpVector.X.ToString(cultureInfo) + " " + camera.UpVector.Y.ToString(cultureInfo) + " " + camera.UpVector.Z.ToString(cultureInfo);
                    right = camera.LeftDirection.X.ToString(cultureInfo) + " " + camera.LeftDirection.Y.ToString(cultureInfo) + " " + camera.LeftDirection.Z.ToString(cultureInfo);
                }
                // The "right" field carries LeftDirection unchanged, and "matrix" joins the A, B,
                // C and D values of ViewRotation with spaces.
                JObject item = new JObject(new JProperty("name", camera.ViewName), new JProperty("position", position), new JProperty("up", up), new JProperty("forward", forward), new JProperty("right", right), new JProperty("matrix", camera.ViewRotation.A.ToString(cultureInfo) + " " + camera.ViewRotation.B.ToString(cultureInfo) + " " + camera.ViewRotation.C.ToString(cultureInfo) + " " + camera.ViewRotation.D.ToString(cultureInfo)));
                m_Cameras.Add(item);
            }
        }

        /// <summary>
        /// Closes the binary streams before writing the JSON. The JSON collects every entry added
        /// since InitFilesAndData, so calls after this one add nothing to the output.
        /// </summary>
        public override int CloseOpenFiles()
        {
            if (meshDataFileWriter != null)
            {
                meshDataFileWriter.Close();
            }
            if (indexWriter != null)
            {
                indexWriter.Close();
            }
            if (normalsWriter != null)
            {
                normalsWriter.Close();
            }
            // The four arrays appear in this order in the file, and File.WriteAllText replaces any
            // JSON file already at that path.
            JObject json = new JObject(new JProperty("gameObjects", m_GameObjectList), new JProperty("cameras", m_Cameras), new JProperty("parts", m_PartsJsonObjectList), new JProperty("materials", m_Materials));
            JsonSerializerSettings settings = new JsonSerializerSettings();
            settings.Formatting = Formatting.Indented;
            File.WriteAllText(meshDataFilePath, JsonConvert.SerializeObject(json, settings));
            return 1;
        }
    }
}
