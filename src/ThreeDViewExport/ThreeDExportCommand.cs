/*
 * Exports a Revit 3D view to a file the user picks, as a Revit external command. Execute first
 * requires two license checks and an open document, and can show the settings dialog. It then asks
 * for a target path and clears a named folder under the temp directory. It picks a 3D view by a
 * looked-up name, or falls back to the active view, and runs Revit's CustomExporter with a
 * RevitSceneExporter to collect the scene. The resulting tree, materials and cameras go to
 * ModelExporter through a writer factory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using Autodesk.Revit.DB;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

using VWChecker;
using ProductSettings;
using CommonFiles;
using VMModelContainer;
using WriterFactory;
using UserInterface;
using RevitExport;
using ModelExport;
using ViewImageExport;
using Localization;

namespace ThreeDViewExport
{
    [Autodesk.Revit.Attributes.TransactionAttribute(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    class ThreeDExportCommand : Autodesk.Revit.UI.IExternalCommand
    {
        /// <summary>
        /// Each early exit after a shown message returns Failed without setting
        /// rvtPotentialMessage; only caught exceptions fill it.
        /// </summary>
        public Autodesk.Revit.UI.Result Execute(Autodesk.Revit.UI.ExternalCommandData rvtCommand, ref string rvtPotentialMessage, Autodesk.Revit.DB.ElementSet rvtElementSet)
        {
            try
            {
                //  The license check must be the first statement in this program.
                VWLicense lic = VWLicense.License();
                // Both license checks are needed. The first one that fails shows the same
                // looked-up message and stops the command before the document is read.
                if (!lic.checkProductLicense())
                {
                    string message = LookupString(116);
                    System.Windows.Forms.MessageBox.Show(LookupString(0), message);
                    return Autodesk.Revit.UI.Result.Failed;
                }

                if (!VWLicense.License().VerifyOnlineLicense())
                {
                    string message = LookupString(116);
                    System.Windows.Forms.MessageBox.Show(LookupString(0), message);
                    return Autodesk.Revit.UI.Result.Failed;
                }

                Document rvtDocument = rvtCommand.Application.ActiveUIDocument.Document;

                if (rvtDocument == null)
                {
                    System.Windows.Forms.MessageBox.Show(LookupString(146));
                    return Autodesk.Revit.UI.Result.Failed;
                }

                // The settings dialog is skipped once the don't-show option is set in the shared
                // settings.
                if (!ProductSettings.CommonSettings.getSettings.CheckBoxDontShowAtConvert)
                {
                    DialogResult res;
                    using (ProductSettingsDialog settingsDialog = new ProductSettingsDialog())
                        res = settingsDialog.ShowDialog();
                    // Only Cancel and Abort stop the command; OK or any other result carries on to
                    // the save dialog.
                    if (res == System.Windows.Forms.DialogResult.Cancel ||
                        res == System.Windows.Forms.DialogResult.Abort)
                        return Autodesk.Revit.UI.Result.Failed;
                }

                SaveFileDialog saveFile = new SaveFileDialog();

                saveFile.Title = LookupString(218);

                //  Provide a default file name.
                saveFile.FileName = System.IO.Path.GetFileNameWithoutExtension(rvtDocument.PathName);
                saveFile.Filter = LookupString(268);

                // FilterIndex is one-based, so the first entry of the looked-up filter string is
                // preselected.
                saveFile.FilterIndex = 1;
                saveFile.RestoreDirectory = true;

                if (saveFile.ShowDialog() == DialogResult.OK)
                {
                    // The result is ignored, so a missing or undeletable folder does not stop the
                    // export.
                    DeleteAllFilesInDir(LookupString(342));

                    string exportPath;
                    // An empty file name after OK skips the export and goes to the message in the
                    // else branch below.
                    if (!string.IsNullOrEmpty(saveFile.FileName))
                    {
                        exportPath = saveFile.FileName;
                        // The lock test runs only for an existing file; a locked target ends the
                        // command before any export work.
                        if (File.Exists(saveFile.FileName) &&
                            UserInterface.FileLock.isFileLocked(saveFile.FileName))
                        {
                            string message = LookupString(360);
                            System.Windows.Forms.MessageBox.Show(message);
                            return Autodesk.Revit.UI.Result.Failed;
                        }

                        // Template and non-printable 3D views are left out. The same list is used
                        // for the view lookup and later to build the cameras.
                        List<View3D> views3D = new List<View3D>(new FilteredElementCollector(rvtDocument)
                                            .OfClass(typeof(View3D)).Cast<View3D>()
                                            .Where(view => !view.IsTemplate && view.CanBePrinted));

                        View3D rvt3DView = null;
                        try
                        {
                            // First throws when no view has the looked-up name. The empty catch
                            // leaves rvt3DView null, so the active-view fallback below takes over.
                            rvt3DView = views3D.First<View3D>(s => s.Name == LookupString(1890));
                        }
                        catch (Exception)
                        { 
                        
                        }

                        if(rvt3DView == null)
                        {
                            // The active view is used only if it is itself a 3D view; otherwise
                            // the user is told and the command fails.
                            if (rvtDocument.ActiveView is View3D)
                            {
                                rvt3DView = (View3D)rvtDocument.ActiveView;
                            }
                            else
                            {
                                string message = LookupString(458);
                                System.Windows.Forms.MessageBox.Show(message, LookupString(558));
                                return Autodesk.Revit.UI.Result.Failed;
                            }
                        }
                        
                        // The exporter gathers the scene while CustomExporter walks the view, so
                        // GetRevTree and GetMaterialList further down read what Export collected.
                        RevitSceneExporter exporter = new RevitSceneExporter(rvtCommand, exportPath);
                        CustomExporter customExporter = new CustomExporter(rvtDocument, exporter);

                        // An export error ends the command as Failed with its message, so no
                        // partial scene is written.
                        try
                        {
                            customExporter.IncludeGeometricObjects = true;
                            RenderingSettings renderSettings = rvt3DView.GetRenderingSettings();
                            // The view's own rendering settings are written back to it unchanged
                            // before the export, inside a transaction as the manual mode asks.
                            using (Transaction transaction = new Transaction(rvtDocument))
                            {
                                transaction.Start("Export");
                                rvt3DView.SetRenderingSettings(renderSettings);
                                transaction.Commit();
                            }

                            customExporter.Export(rvt3DView);
                        }
                        catch (Exception ex)
                        {
                            rvtPotentialMessage = ex.Message;
                            return Autodesk.Revit.UI.Result.Failed;
                        }
                        finally
                        {
                            // Dispose runs on both success and failure, before the collected scene
                            // is read.
                            if (customExporter != null)
                                customExporter.Dispose();
                        }

                        BoundingBox bbox = new BoundingBox();
                        // bbox is passed by ref to GetRevTree and then to BuildCameras, so
                        // whatever GetRevTree stores in it bounds the cameras.
                        RevTree rTree = exporter.GetRevTree(ref bbox);

                        ModelExporter converter = new ModelExporter();

                        WriterFactory.WriterFactoryInterface writerFactory = new WriterFactory.CommonUnityDataWriterFactory();
                        // The save message and caption set here are reused for the success box
                        // after ExportModel.
                        writerFactory.FilePath = saveFile.FileName;
                        writerFactory.OutputType = CommonFiles.ProductInfocs.ProductName.Revit;
                        writerFactory.m_ProgressMessage = LookupString(602);
                        writerFactory.m_SaveMessage = LookupString(652);
                        writerFactory.m_SaveMessageCaption = LookupString(732);

                        // This flag is on the shared settings object, so it stays true after this
                        // command ends.
                        ProductSettings.CommonSettings.getSettings.Y_Z_Flip = true;

                        ViewImageExporter viewImageExporter = new ViewImageExporter();
                        viewImageExporter.BuildCameras(views3D, rvtDocument, bbox);
                        // The boolean result only picks between the success box and the looked-up
                        // failure message.
                        if (converter.ExportModel(rTree, exporter.GetMaterialList(), writerFactory, viewImageExporter.Cameras,
                                                  writerFactory.FilePath, rvtDocument.PathName))
                        {
                            System.Windows.Forms.MessageBox.Show(writerFactory.m_SaveMessage, writerFactory.m_SaveMessageCaption);
                        }
                        else
                        {
                            System.Windows.Forms.MessageBox.Show(LookupString(754), LookupString(834));
                        }
                    }
                    else
                    {
                        System.Windows.Forms.MessageBox.Show(LookupString(870), LookupString(972));
                    }
                }
                // Reached after a success or a failure message alike; only exceptions and early
                // exits return Failed, an exception with its message.
                return Autodesk.Revit.UI.Result.Succeeded;
            }
            catch (Exception ex)
            {
                rvtPotentialMessage = ex.Message;
                return Autodesk.Revit.UI.Result.Failed;
            }
        }

        /// <summary>
        /// Deletes the named folder under the user's temp path, with all its contents. Returns true
        /// only if the folder existed and was removed. Returns false when it is absent or when
        /// deletion throws, because the empty catch swallows the error.
        /// </summary>
        bool DeleteAllFilesInDir(string FolderName)
        {
            string tempDirectory = Path.GetTempPath();
            string selectedDirectory = Path.Combine(tempDirectory, FolderName);
            try
            {
                if (Directory.Exists(selectedDirectory))
                {
                    Directory.Delete(selectedDirectory, true);
                    return true;
                }
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Every user-facing text in Execute is fetched by numeric id from StringTable through
        /// here.
        /// </summary>
        internal static string LookupString(int id)
        {
            return StringTable.GetString(id);
        }
    }
}
