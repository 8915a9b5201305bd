/*
 * Maps a product display name to an executable file name by upper-casing both sides, so matching
 * ignores case but not spacing or punctuation. Checks run top to bottom and the first hit wins.
 * Some names share a result: "OBJ" and "Visualise OBJ Converter" both give
 * VisualiseOBJConverter.exe, and the AutoCAD translator and "Visualise CAD FOR DXF-DWG" both give
 * VisualiseAutoCAD.exe. Unmatched input yields the text "NULL".
 */
using System;
using CommonFiles;

namespace CommonFiles
{
    public class productNameForReg
    {
        /// <summary>
        /// productName must not be null, because ToUpper is called on it before any comparison, and
        /// an empty string matches no entry and falls through to "NULL".
        /// </summary>
        public static string getstring(string productName)
        {
            // For example, "obj" upper-cases to "OBJ" and returns here, while " obj" keeps its
            // leading space, matches nothing and ends at "NULL".
            if (productName.ToUpper() == "OBJ".ToUpper())
            {
                return "VisualiseOBJConverter.exe";
            }
            if (productName.ToUpper() == "FBX".ToUpper())
            {
                return "VisualiseFBXConverter.exe";
            }
            if (productName.ToUpper() == "Translator Technology for Autodesk 3ds Max".ToUpper())
            {
                return "VisualiseMaxExporter.exe";
            }
            if (productName.ToUpper() == "Translator Technology for Autodesk Maya".ToUpper())
            {
                return "VisualiseMayaExporter.exe";
            }
            if (productName.ToUpper() == "Translator Technology for Autodesk AutoCAD".ToUpper())
            {
                return "VisualiseAutoCAD.exe";
            }
            if (productName.ToUpper() == "Translator Technology for Autodesk Navisworks".ToUpper())
            {
                return "VisualiseNWExporter.exe";
            }
            if (productName.ToUpper() == "Translator Technology for Autodesk Inventor".ToUpper())
            {
                return "VisualiseInventorExporter.exe";
            }
            if (productName.ToUpper() == "Translator Technology for Autodesk Fusion 360".ToUpper())
            {
                return "VisualiseFusionExporter.exe";
            }
            if (productName.ToUpper() == "Translator Technology for Autodesk Revit".ToUpper())
            {
                return "VisualiseRevitExporter.exe";
            }
            if (productName.ToUpper() == "Translator Technology for Solidworks".ToUpper())
            {
                return "VisualiseSWExporter.exe";
            }
            // The match text has two spaces after "for", and comparison is exact apart from case,
            // so the input must carry both spaces to reach this branch.
            if (productName.ToUpper() == "Auxiliary Files for  Autodesk Revit".ToUpper())
            {
                return "VW2019ARVRChecker.exe";
            }
            if (productName.ToUpper() == "Visualise Surface".ToUpper())
            {
                return "VWReader.exe";
            }
            if (productName.ToUpper() == "Visualise HTML".ToUpper())
            {
                return "VWPublisher.exe";
            }
           
            if (productName.ToUpper() == "3D PDF Converter CADConverter".ToUpper())
            {
                return "Visualise3DPDFConverter.exe";
            }
            // This returns the same executable as the AutoCAD translator branch above, so callers
            // cannot tell these two products apart from the result.
            if (productName.ToUpper() == "Visualise CAD FOR DXF-DWG".ToUpper())
            {
                return "VisualiseAutoCAD.exe";
            }
           
            if (productName.ToUpper() == "Visualise PLY Converter".ToUpper())
            {
                return "VisualisePLYCon.exe";
            }
            if (productName.ToUpper() == "Visualise PLD Converter".ToUpper())
            {
                return "VisualisePLDConverter.exe";
            }
            if (productName.ToUpper() == "Visualise OBJ Converter".ToUpper())
            {
                return "VisualiseOBJConverter.exe";
            }


            // Callers receive the four-character string "NULL" rather than a null reference, so a
            // failed lookup must be detected by comparing against that text.
            return "NULL";

        }
    }


}
