/*
 * Writes a model tree, its materials and its cameras through a writer interface in a fixed order:
 * set up the files, write each tree node with its parts between OpenTreeNode and CloseTreeNode,
 * write the materials, then save and close. The writer's output type decides whether parts are
 * split per face and whether material colours are adjusted for Unity, and it sets the part3dUsage
 * flag passed at setup. An error on a single part is ignored. Other errors in the writing stage
 * end that stage early and make the method return false.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using VMModelContainer;
using WriterFactory;
using CommonFiles;
using VWChecker;
using  System.Windows.Forms;
using System.Runtime.CompilerServices;

namespace ModelExport
{
    class ModelExporter
    {
        /// <summary>
        /// Set to 1 for Unity or COLLADA output and passed to InitFilesAndData; nothing here sets
        /// it back to 0, so it stays 1 for later calls on the same instance.
        /// </summary>
        int part3dUsage = 0;
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ExportModel(RevTree rTree, List<VMMaterial> _mats, WriterFactoryInterface wi, List<BaseCamera> _cams, String _fileName, String _savePath)
        {
            #region 파일관련
            bool IsMobile = false;
            // A Viewer licence marks the export as mobile; the flag is used only by
            // InitFilesAndData.
            if (VWChecker.VWLicense.License().LicenseType == VWChecker.VWLicense.licenseType.Viewer)
            {
                IsMobile = true;
            }
            if (wi.OutputType == ProductInfocs.ProductName.Unity) { part3dUsage = 1; }
            if (wi.OutputType == ProductInfocs.ProductName.COLLADA) { part3dUsage = 1; }

            // This runs before any node is written and outside the try, so an exception here
            // leaves the method without saving or closing files.
            wi.InitFilesAndData(_fileName, _savePath, IsMobile , VWLicense.License().ProductVersion, 1.0,part3dUsage);
            #endregion

            #region 파트 writer
            bool written = true;
            try
            {
                foreach (KeyValuePair<string, List<VMPart>> kpair in rTree.rTree)
                {
                    //writting transform node
                    string nodeName = kpair.Key;
                    // Each key of rTree.rTree becomes a named node, and that node's parts are
                    // written between this call and CloseTreeNode.
                    wi.OpenTreeNode(nodeName);

                    if (wi.OutputType == ProductInfocs.ProductName.Unity)
                    {
                        foreach (VMPart eachPart in kpair.Value)
                        {
                            try
                            {
                                // For Unity, each face goes out as its own part; a part with 3
                                // faces becomes 3 single-face copies written in order. The try
                                // wraps the whole loop, so an exception skips that part's
                                // remaining faces but not the other parts.
                                for (int faceIndex = 0; faceIndex < eachPart.faceList.Count; faceIndex++)
                                {
                                    VMPart onelementpart = new VMPart(eachPart);
                                    onelementpart.faceList.Clear();
                                    onelementpart.faceList.Add(eachPart.faceList[faceIndex]);
                                    wi.WritePartToFile(ref onelementpart);
                                }
                            }
                            catch
                            { }
                        }
                    }
                    else
                    {
                        foreach (VMPart eachPart in kpair.Value)
                        {
                            // A foreach iteration variable cannot be passed by ref, so the part is
                            // first copied into a local.
                            VMPart writtenPart = eachPart;
                            try
                            {
                                wi.WritePartToFile(ref writtenPart);
                            }
                            catch { }
                        }

                    }
                    // If an exception escapes the node's steps, this is skipped and the outer
                    // catch ends all remaining writing.
                    wi.CloseTreeNode();
                }
                #endregion

                if (wi.OutputType == ProductInfocs.ProductName.Unity)
                {
                    for (int i = 0; i < _mats.Count; i++)
                    {
                        // For Unity, the ambient, emissive and specular colours of each entry in
                        // _mats are overwritten with its diffuse colour before writing.
                        _mats[i].AmbientColor = _mats[i].DiffuseColor;
                        _mats[i].EmissiveColor = _mats[i].DiffuseColor;
                        _mats[i].SpecularColor = _mats[i].DiffuseColor;

                    }
                }

                // Materials are written once, after all nodes, and are skipped if a node step
                // threw.
                wi.WriteMaterial(_mats);
            }
            catch (System.Exception)
            { written = false; }
            // Runs even when part or material writing failed, so a file is still saved and closed.
            // The method returns false when that writing failed.
            wi.SaveFile(false, false, _cams);
            wi.CloseOpenFiles();
            return written;
        }
    }
}
