/*
 * Registers the add-in's ribbon when Revit starts. OnStartup first passes two enum-derived names
 * to VWChecker.VWLicense.License, then builds three push buttons that each point Revit at a
 * command class in this same assembly, and puts them on one new ribbon panel. Icons and help
 * targets are resolved from the folder holding the loaded DLL, so those files must sit beside it.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Media.Imaging;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CommonFiles;

namespace Revit_ARVR
{
    /// <summary>
    /// Class implements the Revit add-in interface "IExternalApplication"
    /// </summary>
    public class App : IExternalApplication
    {
        public Autodesk.Revit.UI.Result OnStartup(Autodesk.Revit.UI.UIControlledApplication application)
        {
            // Enum.GetName turns each enum member into its identifier text, so the call gets the
            // member names as strings; it runs before any ribbon item is created.
            VWChecker.VWLicense.License(Enum.GetName((typeof(ProductInfocs.AppliactionName)), ProductInfocs.AppliactionName.REVIT_VR_AR_CONVERTER), Enum.GetName((typeof(ProductInfocs.ProductName)), ProductInfocs.ProductName.RVTARVR21));

            // Location is the full path of the loaded DLL; it serves as the assembly path every
            // PushButtonData needs and, through its folder, as the base for the icon files.
            string executingAssemblyPath = Assembly.GetExecutingAssembly().Location;
            string executingAssemblyFolder = Path.GetDirectoryName(executingAssemblyPath);
            string imgPath = Path.Combine(executingAssemblyFolder, "iStreet2Earth.ico");
            // This second icon is shared by the help and image buttons; only the first button uses
            // imgPath.
            string imgPath2 = Path.Combine(executingAssemblyFolder, "f+dVh`Xd*\x7Fc~e");
            string name = ("\x61滱義秵䜷秶郹稻顼零º顽ʶ〵顼घ");
            // The last argument is the full name of the command class Revit creates from this
            // assembly when the button is clicked.
            PushButtonData button = (new PushButtonData("vs_VRARConverterButton", "vs_VRARConverterButton", executingAssemblyPath, "ThreeDViewExport.ThreeDExportCommand"));
            button.ToolTip = "Valridex.Revit20Unity 버튼";
            // The same help string is appended to the folder for all three buttons, so every
            // button's contextual help points to one target.
            ContextualHelp contextualHelp = new ContextualHelp(ContextualHelpType.Url, executingAssemblyFolder + ("e~c\x7F`ydI|yycxGeA\x42yzxb~y|\"")); button.SetContextualHelp(contextualHelp);
            button.LargeImage = (new BitmapImage(new Uri(imgPath)));
            // The fourth argument names a different command class for each button; Revit looks it
            // up by name only when the button is clicked, so a renamed class fails then, not at
            // startup.
            PushButtonData webButton = (new PushButtonData("vs_HelpButton", "vs_HelpButton", executingAssemblyPath, "HelpLauncher.HelpCommand"));
            webButton.ToolTip = ("繝緹緹羒擼桃紱綘缭織簈线綎镅");
            ContextualHelp contextualHelp2 = new ContextualHelp(ContextualHelpType.Url, executingAssemblyFolder + ("e~c\x7F`ydI|yycxGeA\x42yzxb~y|\"")); webButton.SetContextualHelp(contextualHelp2);
            webButton.LargeImage = (new BitmapImage(new Uri(imgPath2)));
            PushButtonData imagebutton = (new PushButtonData("vs_Converter_ImageButton", "vs_Converter_ImageButton", executingAssemblyPath, "ProcessLauncher.OpenProcessCommand"));
            imagebutton.ToolTip = ("ن钶摵铹窱栚○㉳罧报ǲ䵷缯澏ḸĆ㲶㒻淨荘洘ी饭缯澏ḼਮⅩ");
            ContextualHelp contextualHelp3 = new ContextualHelp(ContextualHelpType.Url, executingAssemblyFolder + ("e~c\x7F`ydI|yycxGeA\x42yzxb~y|\"")); imagebutton.SetContextualHelp(contextualHelp3);
            imagebutton.LargeImage = (new BitmapImage(new Uri(imgPath2)));
            // The panel must exist before AddItem, and items appear in the order added: converter,
            // help, then image button.
            Autodesk.Revit.UI.RibbonPanel ribbonPanel = (application.CreateRibbonPanel(name));
            ribbonPanel.AddItem(button);
            ribbonPanel.AddItem(webButton);
            ribbonPanel.AddItem(imagebutton);

            return Autodesk.Revit.UI.Result.Succeeded;
        }

        /// <summary>
        /// Implements the OnShutdown event handler
        /// </summary>
        /// <param name="application"></param>
        /// <returns></returns>
        public Autodesk.Revit.UI.Result OnShutdown(Autodesk.Revit.UI.UIControlledApplication application)
        {
            return Result.Succeeded;
        }
    } // end class
} // namespace
