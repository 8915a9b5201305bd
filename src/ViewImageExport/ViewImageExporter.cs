/*
 * Collects cameras for 3D views and exports the other views as PNG images. BuildCameras hands the
 * view list to a ViewCamera builder, which appends to Cameras. ExportViews makes a new GUID-named
 * folder under the temp path and writes one image per printable, non-template, non-3D view. It
 * returns the folder path, or null if creating the folder throws an IOException.
 */
using Autodesk.Revit.DB;

using ProductSettings;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using VMModelContainer;

using ViewCameras;

namespace ViewImageExport
{
    internal class ViewImageExporter
    {
        public List<BaseCamera> Cameras;

        public ViewImageExporter()
        {
            Cameras = new List<BaseCamera>();
        }

        /// <summary>
        /// The active 3D view is removed from views3D during this call.
        /// </summary>
        public void BuildCameras(List<View3D> views3D, Document document, BoundingBox bounds)
        {
            ViewCamera builder = new ViewCamera();
            builder.BuildFor(views3D, document, bounds, Cameras);
        }

        public static string ExportViews(Document document)
        {
            using(Transaction t = new Transaction(document))
            {
                // Each image is named after this file and its view, inside the new folder.
                string fileName = Path.ChangeExtension("View", ".png");

                int resolution = 512;
                try
                {
                    // Keeps 512 pixels when the setting is missing or does not parse as an
                    // integer.
                    resolution = int.Parse(CommonSettings.getSettings.Pdf2DViewQuality);
                }
                catch
                {

                }

                string filePath = "";
                DirectoryInfo directory = null;

                try
                {

                    string tmpDir = Path.GetTempPath();
                    directory = Directory.CreateDirectory(Path.Combine(tmpDir, Guid.NewGuid().ToString()));
                    filePath = Path.Combine(directory.FullName, fileName);
                }
                catch (IOException)
                {
                    return null;
                }

                IList<ElementId> viewIds = new List<ElementId>();
                List<View> views =
                    new List<View>(from View v in new FilteredElementCollector(document).OfClass(typeof(View))
                                   where v.CanBePrinted && !v.IsTemplate && !(v is View3D)
                                   select v);

                ImageExportOptions exportOptions = new ImageExportOptions();
                exportOptions.FilePath = filePath;
                // With a horizontal fit, PixelSize is the image width in pixels.
                exportOptions.PixelSize = resolution;
                exportOptions.FitDirection = FitDirectionType.Horizontal;
                exportOptions.HLRandWFViewsFileType = ImageFileType.PNG;
                exportOptions.ImageResolution = ImageResolution.DPI_600;
                exportOptions.ShouldCreateWebSite = false;

                foreach (View view in views)
                {
                    // The set gets one id and is cleared right after, so each export covers just
                    // the current view.
                    viewIds.Add(view.Id);
                    if (viewIds.Count > 0)
                    {
                        exportOptions.SetViewsAndSheets(viewIds);
                        viewIds.Clear();
                        exportOptions.ExportRange = ExportRange.SetOfViews;
                    }
                    else
                    {
                        exportOptions.ExportRange = ExportRange.CurrentView;
                    }

                    exportOptions.ZoomType = ZoomFitType.FitToPage;

                    exportOptions.ViewName = view.Name;
                    // A view is not exported when the path is rejected as a file name.
                    if (ImageExportOptions.IsValidFileName(filePath))
                    {

                        try
                        {
                            // A failed export is skipped silently and the loop goes on; the folder
                            // path is still returned afterwards.
                            document.ExportImage(exportOptions);
                        }
                        catch
                        {

                        }
                    }


                }

                if (directory != null)
                {
                    return (directory.FullName);
                }
                return "";
            }
        }
    }
}
