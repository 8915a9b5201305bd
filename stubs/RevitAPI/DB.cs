// Stand-in for Revit's API, namespace Autodesk.Revit.DB (RevitAPI.dll): the members the add-in
// calls, plus the setters and Add methods that the host stand-in and the tests use to build a
// document. Revit itself does not run here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB.Analysis;

namespace Autodesk.Revit.DB
{
    public class ElementId
    {
        public ElementId(int id)
        {
            IntegerValue = id;
        }

        public int IntegerValue { get; private set; }

        public static ElementId InvalidElementId
        {
            get { return new ElementId(-1); }
        }

        public override bool Equals(object obj)
        {
            ElementId other = obj as ElementId;
            return !ReferenceEquals(other, null) && other.IntegerValue == IntegerValue;
        }

        public override int GetHashCode()
        {
            return IntegerValue;
        }

        public static bool operator ==(ElementId left, ElementId right)
        {
            return ReferenceEquals(left, null) ? ReferenceEquals(right, null) : left.Equals(right);
        }

        public static bool operator !=(ElementId left, ElementId right)
        {
            return !(left == right);
        }
    }

    public class XYZ
    {
        public XYZ(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; private set; }
        public double Y { get; private set; }
        public double Z { get; private set; }

        public double DistanceTo(XYZ source)
        {
            XYZ d = this - source;
            return Math.Sqrt(d.X * d.X + d.Y * d.Y + d.Z * d.Z);
        }

        public XYZ CrossProduct(XYZ source)
        {
            return new XYZ(Y * source.Z - Z * source.Y, Z * source.X - X * source.Z, X * source.Y - Y * source.X);
        }

        public static XYZ operator +(XYZ left, XYZ right)
        {
            return new XYZ(left.X + right.X, left.Y + right.Y, left.Z + right.Z);
        }

        public static XYZ operator -(XYZ left, XYZ right)
        {
            return new XYZ(left.X - right.X, left.Y - right.Y, left.Z - right.Z);
        }

        public static XYZ operator -(XYZ source)
        {
            return new XYZ(-source.X, -source.Y, -source.Z);
        }

        public static XYZ operator *(XYZ left, double value)
        {
            return new XYZ(left.X * value, left.Y * value, left.Z * value);
        }

        internal bool Is(double x, double y, double z)
        {
            return X == x && Y == y && Z == z;
        }
    }

    public class UV
    {
        public UV(double u, double v)
        {
            U = u;
            V = v;
        }

        public double U { get; private set; }
        public double V { get; private set; }
    }

    /// <summary>
    /// An origin and three basis vectors: a point p maps to Origin + BasisX·p.X + BasisY·p.Y +
    /// BasisZ·p.Z.
    /// </summary>
    public class Transform
    {
        public static Transform Identity
        {
            get
            {
                return new Transform
                {
                    Origin = new XYZ(0, 0, 0),
                    BasisX = new XYZ(1, 0, 0),
                    BasisY = new XYZ(0, 1, 0),
                    BasisZ = new XYZ(0, 0, 1)
                };
            }
        }

        public XYZ Origin { get; set; }
        public XYZ BasisX { get; set; }
        public XYZ BasisY { get; set; }
        public XYZ BasisZ { get; set; }

        public bool IsIdentity
        {
            get { return Origin.Is(0, 0, 0) && BasisX.Is(1, 0, 0) && BasisY.Is(0, 1, 0) && BasisZ.Is(0, 0, 1); }
        }

        public XYZ OfPoint(XYZ point)
        {
            return Origin + OfVector(point);
        }

        public XYZ OfVector(XYZ vector)
        {
            return BasisX * vector.X + BasisY * vector.Y + BasisZ * vector.Z;
        }

        /// <summary>
        /// This transform applied after the right one.
        /// </summary>
        public Transform Multiply(Transform right)
        {
            return new Transform
            {
                Origin = OfPoint(right.Origin),
                BasisX = OfVector(right.BasisX),
                BasisY = OfVector(right.BasisY),
                BasisZ = OfVector(right.BasisZ)
            };
        }
    }

    public class BoundingBoxXYZ
    {
        public BoundingBoxXYZ()
        {
            Min = new XYZ(0, 0, 0);
            Max = new XYZ(0, 0, 0);
            Transform = Transform.Identity;
        }

        public XYZ Min { get; set; }
        public XYZ Max { get; set; }
        public Transform Transform { get; set; }
    }

    public class Color
    {
        /// <summary>
        /// A colour with no value, as Revit gives for a material without one.
        /// </summary>
        public Color()
        {
        }

        public Color(byte red, byte green, byte blue)
        {
            Red = red;
            Green = green;
            Blue = blue;
            IsValid = true;
        }

        public byte Red { get; private set; }
        public byte Green { get; private set; }
        public byte Blue { get; private set; }
        public bool IsValid { get; private set; }
    }

    public class Category
    {
        public Category(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    public class Options
    {
    }

    public class ElementSet
    {
    }

    public class Element
    {
        public Element(ElementId id, string name)
        {
            Id = id;
            Name = name;
            Parameters = new List<Parameter>();
            MaterialId = ElementId.InvalidElementId;
        }

        public ElementId Id { get; private set; }
        public string Name { get; set; }
        public Category Category { get; set; }
        public IList<Parameter> Parameters { get; private set; }
        public Document Document { get; internal set; }

        public bool IsValidObject
        {
            get { return Document != null; }
        }

        // What the export walk sends for this element: its material and mesh, the transform it is
        // placed with (null when it is not placed), and whether it is RPC content.
        public ElementId MaterialId { get; set; }
        public PolymeshTopology Mesh { get; set; }
        public Transform Placement { get; set; }
        public bool IsRPC { get; set; }

        /// <summary>
        /// The element's mesh as one solid, inside a geometry instance when the element is placed;
        /// null when it has no mesh.
        /// </summary>
        public GeometryElement get_Geometry(Options options)
        {
            if (Mesh == null)
                return null;
            GeometryElement geometry = new GeometryElement();
            geometry.Add(new Solid(new[] { new Face(new Mesh(Mesh.GetPoints(), Mesh.GetFacets())) }));
            if (Placement == null)
                return geometry;
            GeometryElement placed = new GeometryElement();
            placed.Add(new GeometryInstance(geometry));
            return placed;
        }
    }

    public class Material : Element
    {
        public Material(ElementId id, string name) : base(id, name)
        {
            Color = new Color();
            AppearanceAssetId = ElementId.InvalidElementId;
        }

        public Color Color { get; set; }
        public int Shininess { get; set; }
        public int Transparency { get; set; }
        public ElementId AppearanceAssetId { get; set; }
    }

    public enum StorageType
    {
        None,
        Integer,
        Double,
        String,
        ElementId
    }

    public enum ParameterType
    {
        Invalid,
        Text,
        Integer,
        Number,
        Length,
        YesNo
    }

    public class Definition
    {
        public string Name { get; internal set; }
        public ParameterType ParameterType { get; internal set; }
    }

    public class Parameter
    {
        readonly object value;

        public Parameter(string name, StorageType storageType, ParameterType parameterType, object value)
        {
            Definition = new Definition { Name = name, ParameterType = parameterType };
            StorageType = storageType;
            this.value = value;
        }

        public Definition Definition { get; private set; }
        public StorageType StorageType { get; private set; }

        /// <summary>
        /// This stub formats the value as a plain invariant number, unlike Revit, whose
        /// AsValueString formats it with the document's units.
        /// </summary>
        public string AsValueString()
        {
            return Convert.ToDouble(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
        }

        public ElementId AsElementId()
        {
            return new ElementId(AsInteger());
        }

        public int AsInteger()
        {
            return Convert.ToInt32(value, CultureInfo.InvariantCulture);
        }

        public string AsString()
        {
            return value as string;
        }
    }

    public class RenderingSettings
    {
    }

    public class View : Element
    {
        public View(ElementId id, string name) : base(id, name)
        {
            CanBePrinted = true;
        }

        public bool IsTemplate { get; set; }
        public bool CanBePrinted { get; set; }
        public XYZ Origin { get; protected set; }
        public XYZ ViewDirection { get; protected set; }
        public XYZ RightDirection { get; protected set; }
    }

    public class ViewOrientation3D
    {
        public ViewOrientation3D(XYZ eyePosition, XYZ upDirection, XYZ forwardDirection)
        {
            EyePosition = eyePosition;
            UpDirection = upDirection;
            ForwardDirection = forwardDirection;
        }

        public XYZ EyePosition { get; private set; }
        public XYZ UpDirection { get; private set; }
        public XYZ ForwardDirection { get; private set; }
    }

    public class View3D : View
    {
        ViewOrientation3D orientation;
        BoundingBoxXYZ sectionBox;
        RenderingSettings renderingSettings;

        public View3D(ElementId id, string name) : base(id, name)
        {
            SetOrientation(new ViewOrientation3D(new XYZ(0, 0, 0), new XYZ(0, 0, 1), new XYZ(0, 1, 0)));
            sectionBox = new BoundingBoxXYZ();
            renderingSettings = new RenderingSettings();
        }

        public ViewOrientation3D GetOrientation()
        {
            return orientation;
        }

        /// <summary>
        /// The eye becomes the view's origin; the view direction points back to the viewer.
        /// </summary>
        public void SetOrientation(ViewOrientation3D newViewOrientation3D)
        {
            orientation = newViewOrientation3D;
            Origin = orientation.EyePosition;
            ViewDirection = -orientation.ForwardDirection;
            RightDirection = orientation.ForwardDirection.CrossProduct(orientation.UpDirection);
        }

        public BoundingBoxXYZ GetSectionBox()
        {
            return sectionBox;
        }

        public void SetSectionBox(BoundingBoxXYZ boundingBoxXYZ)
        {
            sectionBox = boundingBoxXYZ;
        }

        public RenderingSettings GetRenderingSettings()
        {
            return renderingSettings;
        }

        public void SetRenderingSettings(RenderingSettings settings)
        {
            renderingSettings = settings;
        }
    }

    public class CategorySettings
    {
        public CategorySettings()
        {
            Area = new AreaVolumeSettings();
        }

        public AreaVolumeSettings Area { get; private set; }
    }

    public class Settings
    {
        public Settings()
        {
            GetCategorySettings = new CategorySettings();
        }

        public CategorySettings GetCategorySettings { get; private set; }
    }

    public class Document
    {
        readonly List<Element> elements = new List<Element>();

        public Document(string pathName)
        {
            PathName = pathName;
            Settings = new Settings();
        }

        public string PathName { get; private set; }
        public View ActiveView { get; set; }
        public Settings Settings { get; private set; }

        public IList<Element> Elements
        {
            get { return elements; }
        }

        public void Add(Element element)
        {
            element.Document = this;
            elements.Add(element);
        }

        public Element GetElement(ElementId id)
        {
            return elements.FirstOrDefault(e => e.Id == id);
        }

        /// <summary>
        /// A renderer stand-in: writes one blank PNG, PixelSize wide and square, per view, named
        /// FilePath without its extension, " - " and the view's name.
        /// </summary>
        public void ExportImage(ImageExportOptions options)
        {
            IEnumerable<View> views = options.ExportRange == ExportRange.SetOfViews
                ? options.GetViewsAndSheets().Select(id => (View)GetElement(id))
                : new[] { ActiveView };
            foreach (View view in views)
            {
                using (System.Drawing.Bitmap image = new System.Drawing.Bitmap(options.PixelSize, options.PixelSize))
                    image.Save(Path.ChangeExtension(options.FilePath, null) + " - " + view.Name + ".png", ImageFormat.Png);
            }
        }
    }

    /// <summary>
    /// A placed link: an element of this document whose LinkNode holds the linked document and
    /// the transform that places it here.
    /// </summary>
    public class RevitLinkInstance : Element
    {
        public RevitLinkInstance(ElementId id, string name, LinkNode link) : base(id, name)
        {
            Link = link;
        }

        public LinkNode Link { get; private set; }
    }

    public class FilteredElementCollector : IEnumerable<Element>
    {
        IEnumerable<Element> elements;

        public FilteredElementCollector(Document document)
        {
            elements = document.Elements;
        }

        public FilteredElementCollector OfClass(Type type)
        {
            elements = elements.Where(type.IsInstanceOfType).ToList();
            return this;
        }

        /// <summary>
        /// This stub lets a collector be iterated without any filter, unlike Revit, which throws if
        /// no filter was applied first.
        /// </summary>
        public IEnumerator<Element> GetEnumerator()
        {
            return elements.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// Every member does nothing in this stub. In Revit, Start opens a transaction, and disposing
    /// one that was started but not committed rolls it back.
    /// </summary>
    public class Transaction : IDisposable
    {
        public Transaction(Document document)
        {
        }

        public void Start(string name)
        {
        }

        public void Commit()
        {
        }

        public void Dispose()
        {
        }
    }

    public enum ExportRange
    {
        CurrentView,
        SetOfViews
    }

    public enum ZoomFitType
    {
        FitToPage
    }

    public enum FitDirectionType
    {
        Horizontal
    }

    public enum ImageFileType
    {
        PNG
    }

    public enum ImageResolution
    {
        DPI_600
    }

    public class ImageExportOptions
    {
        IList<ElementId> viewsAndSheets = new List<ElementId>();

        public string FilePath { get; set; }
        public int PixelSize { get; set; }
        public FitDirectionType FitDirection { get; set; }
        public ImageFileType HLRandWFViewsFileType { get; set; }
        public ImageResolution ImageResolution { get; set; }
        public bool ShouldCreateWebSite { get; set; }
        public ExportRange ExportRange { get; set; }
        public ZoomFitType ZoomType { get; set; }
        public string ViewName { get; set; }

        public static bool IsValidFileName(string fileName)
        {
            return !string.IsNullOrEmpty(fileName) && fileName.IndexOfAny(Path.GetInvalidPathChars()) < 0;
        }

        public IList<ElementId> GetViewsAndSheets()
        {
            return viewsAndSheets;
        }

        public void SetViewsAndSheets(IList<ElementId> viewsToExport)
        {
            viewsAndSheets = new List<ElementId>(viewsToExport);
        }
    }
}

namespace Autodesk.Revit.DB.Analysis
{
    /// <summary>
    /// The volume and area flag that the add-in reaches by reflection through Document.Settings.
    /// </summary>
    public class AreaVolumeSettings
    {
        public bool CalculateVolumeAndArea { get; set; }
    }
}
