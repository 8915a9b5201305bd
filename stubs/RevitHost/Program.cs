// Stand-in for Revit, the add-in's host (a CAD program that does not run here): it loads the
// add-in named by a manifest the way Revit does, prints the ribbon the add-in builds and, given a
// button's name, clicks it on a model read from a JSON file (see ModelFile.cs).
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace RevitHost
{
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length < 2 || args.Length > 3)
            {
                Console.Error.WriteLine("Usage: RevitHost <manifest.addin> <model.json> [button]");
                return 2;
            }
            foreach (string path in args.Take(2).Where(p => !File.Exists(p)))
            {
                Console.Error.WriteLine("File not found: " + path);
                return 1;
            }

            // Revit loads every AddIn entry of a manifest, commands included, and requires each to
            // carry an AddInId. This stub loads only the first entry of type Application and
            // checks no id.
            XElement addIn = XDocument.Load(args[0]).Root.Elements("AddIn").First(a => (string)a.Attribute("Type") == "Application");
            string assemblyPath = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(args[0])), (string)addIn.Element("Assembly"));
            IExternalApplication application = (IExternalApplication)Assembly.LoadFrom(assemblyPath).CreateInstance((string)addIn.Element("FullClassName"));
            UIControlledApplication controlledApplication = new UIControlledApplication();
            Console.WriteLine("OnStartup: " + application.OnStartup(controlledApplication));

            foreach (RibbonPanel panel in controlledApplication.GetRibbonPanels())
            {
                Console.WriteLine("Panel " + panel.Name);
                foreach (PushButton item in panel.GetItems().OfType<PushButton>())
                    Console.WriteLine("  " + item.Name + "  " + item.ClassName + "  " + item.ToolTip);
            }

            int exitCode = 0;
            if (args.Length == 3)
            {
                PushButton button = controlledApplication.GetRibbonPanels().SelectMany(p => p.GetItems()).OfType<PushButton>().FirstOrDefault(b => b.Name == args[2]);
                if (button == null)
                {
                    Console.Error.WriteLine("No button named " + args[2]);
                    exitCode = 1;
                }
                else
                {
                    UIDocument document = ModelFile.Open(args[1]);
                    ExternalCommandData commandData = new ExternalCommandData(new UIApplication(new Autodesk.Revit.ApplicationServices.Application(), document));
                    IExternalCommand command = (IExternalCommand)Assembly.LoadFrom(button.AssemblyName).CreateInstance(button.ClassName);
                    string message = "";
                    Console.WriteLine(button.Name + ": " + command.Execute(commandData, ref message, new ElementSet()) + (message == "" ? "" : " " + message));
                }
            }

            Console.WriteLine("OnShutdown: " + application.OnShutdown(controlledApplication));
            return exitCode;
        }
    }
}
