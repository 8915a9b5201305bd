/*
 * Defines a base export writer whose int-returning virtual methods all return -1 and whose void
 * methods do nothing, so a writer that overrides none of them exports nothing. The message fields
 * and properties are public and are not set here.
 */
using System;
using System.Collections.Generic;
using CommonFiles;

using VMModelContainer;

namespace WriterFactory
{
    public class WriterFactoryInterface
    {
        public String m_ProgressMessage;
        public String m_SaveMessageCaption;
        public String m_SaveMessage;
        public string FilePath { get; set; }
        public ProductInfocs.ProductName OutputType { get; set; }

        public virtual int InitFilesAndData(String iOutputFilePath, String iActiveDocPath, bool isLicenseFull, String iAppVersion, double iUnitScaleFactor, int iGlobalVerticesCount)
        {
            // A caller gets -1 from every non-overridden int method.
            return -1;
        }

        public virtual int WriteMaterial(List<VMMaterial> iVmMaterialList)
        {
            return -1;
        }

        /// <summary>
        /// Because of ref, an override can replace the caller's part reference.
        /// </summary>
        public virtual int WritePartToFile(ref VMPart iPart)
        {
            return -1;
        }

        public virtual int WritePropertyCSV(String iCsvText)
        {
            return -1;
        }
 
        public virtual int CloseOpenFiles()
        {
            return -1;
        }

        public virtual void OpenTreeNode(string nodeName)
        {
        }

        public virtual void CloseTreeNode()
        {
        }

        public virtual void SaveFile(bool isSelectedExport, bool isSectionBoxExport, List<BaseCamera> cameraList)
        {
        }

        public virtual void OpenFile()
        {
        }
    }
}
