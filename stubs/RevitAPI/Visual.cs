// Stand-in for Revit's appearance asset API (Autodesk.Revit.DB.Visual and AppearanceAssetElement,
// RevitAPI.dll): a tree of named properties, with Add methods for the host stand-in and the tests.
// Revit itself does not run here.
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.Visual;

namespace Autodesk.Revit.DB
{
    public class AppearanceAssetElement : Element
    {
        readonly Asset renderingAsset;

        public AppearanceAssetElement(ElementId id, string name, Asset renderingAsset) : base(id, name)
        {
            this.renderingAsset = renderingAsset;
        }

        public Asset GetRenderingAsset()
        {
            return renderingAsset;
        }
    }
}

namespace Autodesk.Revit.DB.Visual
{
    /// <summary>
    /// Only three of the property types in Revit's enum are declared here.
    /// </summary>
    public enum AssetPropertyType
    {
        APT_DoubleArray4d,
        APT_String,
        APT_Asset
    }

    public static class UnifiedBitmap
    {
        /// <summary>
        /// The name of a texture asset's property that holds the bitmap's file path.
        /// </summary>
        public static string UnifiedbitmapBitmap
        {
            get { return "unifiedbitmap_Bitmap"; }
        }
    }

    public class AssetProperty
    {
        readonly List<AssetProperty> connectedProperties = new List<AssetProperty>();

        public AssetProperty(string name, AssetPropertyType type)
        {
            Name = name;
            Type = type;
        }

        public string Name { get; private set; }
        public AssetPropertyType Type { get; private set; }

        public int NumberOfConnectedProperties
        {
            get { return connectedProperties.Count; }
        }

        public AssetProperty GetConnectedProperty(int index)
        {
            return connectedProperties[index];
        }

        public void AddConnectedProperty(AssetProperty property)
        {
            connectedProperties.Add(property);
        }
    }

    public class AssetPropertyString : AssetProperty
    {
        public AssetPropertyString(string name, string value) : base(name, AssetPropertyType.APT_String)
        {
            Value = value;
        }

        public string Value { get; set; }
    }

    public class AssetProperties : AssetProperty
    {
        readonly List<AssetProperty> properties = new List<AssetProperty>();

        public AssetProperties(string name, AssetPropertyType type) : base(name, type)
        {
        }

        public int Size
        {
            get { return properties.Count; }
        }

        public AssetProperty this[int index]
        {
            get { return properties[index]; }
        }

        public AssetProperty this[string name]
        {
            get { return properties.FirstOrDefault(p => p.Name == name); }
        }

        public void Add(AssetProperty property)
        {
            properties.Add(property);
        }
    }

    public class Asset : AssetProperties
    {
        public Asset(string name) : base(name, AssetPropertyType.APT_Asset)
        {
        }
    }
}
