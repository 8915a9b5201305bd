/*
 * Revit external command that shows the help window as a modal dialog and then reports success to
 * Revit.
 */
using System.Windows.Forms;

using Autodesk.Revit.DB;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;


namespace HelpLauncher
{
    [TransactionAttribute(TransactionMode.Manual)]
    class HelpCommand : IExternalCommand
    {
        public Result Execute(Autodesk.Revit.UI.ExternalCommandData rvtCommand, ref string rvtPotentialMessage, Autodesk.Revit.DB.ElementSet rvtElementSet)
        {
            // The using block disposes the help window once its modal dialog closes.
            using (UserInterface.Help helpManager = new UserInterface.Help(false))
                helpManager.ShowDialog();

            return Autodesk.Revit.UI.Result.Succeeded;

        }
    }
}
