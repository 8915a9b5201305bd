// Stand-in for Revit's UI and application API (Autodesk.Revit.UI, UI.Selection, Attributes,
// ApplicationServices, Creation; RevitAPI.dll and RevitAPIUI.dll): what the add-in calls, and the
// constructors and ribbon read-back that the host stand-in uses. Revit itself does not run here.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.Attributes
{
    /// <summary>
    /// Revit's TransactionMode has further members, such as ReadOnly. This stub has only Manual.
    /// </summary>
    public enum TransactionMode
    {
        Manual
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class TransactionAttribute : Attribute
    {
        public TransactionAttribute(TransactionMode mode)
        {
        }
    }
}

namespace Autodesk.Revit.Creation
{
    public class Application
    {
        public Options NewGeometryOptions()
        {
            return new Options();
        }
    }
}

namespace Autodesk.Revit.ApplicationServices
{
    public class Application
    {
        public Application()
        {
            Create = new Creation.Application();
        }

        public Creation.Application Create { get; private set; }
    }
}

namespace Autodesk.Revit.UI.Selection
{
    public class Selection
    {
        ICollection<ElementId> elementIds = new List<ElementId>();

        public ICollection<ElementId> GetElementIds()
        {
            return new List<ElementId>(elementIds);
        }

        public void SetElementIds(ICollection<ElementId> elementIds)
        {
            this.elementIds = new List<ElementId>(elementIds);
        }
    }
}

namespace Autodesk.Revit.UI
{
    /// <summary>
    /// Revit's Result also has Cancelled, which this stub lacks.
    /// </summary>
    public enum Result
    {
        Failed = -1,
        Succeeded = 0
    }

    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }

    public interface IExternalApplication
    {
        Result OnStartup(UIControlledApplication application);
        Result OnShutdown(UIControlledApplication application);
    }

    public class UIDocument
    {
        public UIDocument(Document document)
        {
            Document = document;
            Selection = new Selection.Selection();
        }

        public Document Document { get; private set; }
        public Selection.Selection Selection { get; private set; }
    }

    public class UIApplication
    {
        public UIApplication(ApplicationServices.Application application, UIDocument activeUIDocument)
        {
            Application = application;
            ActiveUIDocument = activeUIDocument;
        }

        public ApplicationServices.Application Application { get; private set; }
        public UIDocument ActiveUIDocument { get; private set; }
    }

    public class ExternalCommandData
    {
        public ExternalCommandData(UIApplication application)
        {
            Application = application;
        }

        public UIApplication Application { get; private set; }
    }

    public enum ContextualHelpType
    {
        Url
    }

    public class ContextualHelp
    {
        public ContextualHelp(ContextualHelpType helpType, string helpPath)
        {
        }
    }

    public abstract class RibbonItemData
    {
        /// <summary>
        /// The text argument is dropped here. Revit keeps it as the label shown on the button.
        /// </summary>
        protected RibbonItemData(string name, string text)
        {
            Name = name;
        }

        public string Name { get; private set; }
        public string ToolTip { get; set; }
        public ImageSource LargeImage { get; set; }

        /// <summary>
        /// Empty in this stub. In Revit this attaches the help shown when the user presses F1 over
        /// the item.
        /// </summary>
        public void SetContextualHelp(ContextualHelp contextualHelp)
        {
        }
    }

    public class PushButtonData : RibbonItemData
    {
        public PushButtonData(string name, string text, string assemblyName, string className) : base(name, text)
        {
            AssemblyName = assemblyName;
            ClassName = className;
        }

        public string AssemblyName { get; set; }
        public string ClassName { get; set; }
    }

    public class RibbonItem
    {
        internal RibbonItem(RibbonItemData data)
        {
            Name = data.Name;
            ToolTip = data.ToolTip;
        }

        public string Name { get; private set; }
        public string ToolTip { get; set; }
    }

    public class PushButton : RibbonItem
    {
        internal PushButton(PushButtonData data) : base(data)
        {
            AssemblyName = data.AssemblyName;
            ClassName = data.ClassName;
        }

        public string AssemblyName { get; private set; }
        public string ClassName { get; private set; }
    }

    public class RibbonPanel
    {
        readonly List<RibbonItem> items = new List<RibbonItem>();

        internal RibbonPanel(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public RibbonItem AddItem(RibbonItemData itemData)
        {
            RibbonItem item = itemData is PushButtonData ? new PushButton((PushButtonData)itemData) : new RibbonItem(itemData);
            items.Add(item);
            return item;
        }

        public IList<RibbonItem> GetItems()
        {
            return items;
        }
    }

    public class UIControlledApplication
    {
        readonly List<RibbonPanel> panels = new List<RibbonPanel>();

        /// <summary>
        /// Refuses a panel name that is already used, as Revit does.
        /// </summary>
        public RibbonPanel CreateRibbonPanel(string panelName)
        {
            if (panels.Any(p => p.Name == panelName))
                throw new ArgumentException("A ribbon panel named '" + panelName + "' already exists.");
            RibbonPanel panel = new RibbonPanel(panelName);
            panels.Add(panel);
            return panel;
        }

        public List<RibbonPanel> GetRibbonPanels()
        {
            return panels;
        }
    }
}
