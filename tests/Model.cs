/*
 * Each helper writes its JSON to a new file under a shared temp folder and opens it through
 * ModelFile, so no two calls share a document. Export wraps the document in command data, attaches
 * a RevitSceneExporter to a CustomExporter and walks the active view. That view must be a View3D,
 * or the cast throws.
 */
using System;
using System.IO;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RevitExport;
using RevitHost;
using Xunit;

// The settings, the licence and its registry key are shared by the whole process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Revit_ARVR.Tests
{
    /// <summary>
    /// Stand-in documents, written in the host stand-in's model format, and the export walk that
    /// ThreeDExportCommand runs over them.
    /// </summary>
    static class Model
    {
        public static UIDocument Open(string json)
        {
            string path = TempPath(".json");
            File.WriteAllText(path, json);
            return ModelFile.Open(path);
        }

        public static ExternalCommandData CommandData(UIDocument document)
        {
            // The command data is built from a new Application and the given document, which is
            // the form the exporter and the commands take.
            return new ExternalCommandData(new UIApplication(new Autodesk.Revit.ApplicationServices.Application(), document));
        }

        public static RevitSceneExporter Export(UIDocument document, string outputPath)
        {
            RevitSceneExporter exporter = new RevitSceneExporter(CommandData(document), outputPath);
            // The using disposes the CustomExporter after the walk. What was collected stays in
            // the returned RevitSceneExporter.
            using (CustomExporter customExporter = new CustomExporter(document.Document, exporter))
            {
                customExporter.IncludeGeometricObjects = true;
                customExporter.Export((View3D)document.Document.ActiveView);
            }
            return exporter;
        }

        public static RevitSceneExporter Export(string json)
        {
            return Export(Open(json), TempPath(".json"));
        }

        public static string TempPath(string extension)
        {
            // A new Guid for each name means repeated calls never collide. The files are left in
            // place afterwards.
            return Path.Combine(Path.GetTempPath(), "Revit_ARVR.Tests", Guid.NewGuid() + extension);
        }

        /// <summary>
        /// The static constructor creates the folder before the first use of Model, so
        /// File.WriteAllText in Open always has its directory.
        /// </summary>
        static Model()
        {
            Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "Revit_ARVR.Tests"));
        }
    }
}
