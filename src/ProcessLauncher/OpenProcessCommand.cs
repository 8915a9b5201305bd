using System.Diagnostics;
using System.Windows.Forms;

using Autodesk.Revit.DB;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

using UserInterface;
using Localization;

namespace ProcessLauncher
{
    [TransactionAttribute(TransactionMode.Manual)]
    class OpenProcessCommand : IExternalCommand
    {
        /// <summary>
        /// Opens the page whose address is stored in the string table in the default handler for
        /// it.
        /// </summary>
        public Result Execute(Autodesk.Revit.UI.ExternalCommandData rvtCommand, ref string rvtPotentialMessage, Autodesk.Revit.DB.ElementSet rvtElementSet)
        {
            try
            {
                string Web = LookupStringAt(1014);
                // Process.Start on an address hands it to the shell's registered handler; it
                // throws if none exists.
                Process.Start(Web);
            }
            catch
            {
                //can show a MessageBox that tells there is no valid default Web Browser installed
                //but since we can easily check this, we just simply won't care.
            }
           
            // Succeeded is returned even when the page could not be opened, because the failure is
            // swallowed above.
            return Autodesk.Revit.UI.Result.Succeeded;

        }

        /// <summary>
        /// This copy of the lookup keeps the command independent of the converter class.
        /// </summary>
        internal static string LookupStringAt(int id)
        {
            return StringTable.GetString(id);
        }
    }
}
