/*
 * Holds the surface settings of one material as plain get/set properties and defines value
 * equality over them. A new record starts from fixed defaults, with its description taken from the
 * localization string table. Equals and GetHashCode read the same twelve values: the description,
 * the three colour channels, transparency, smoothness, texture path and five surface factors.
 * Because both use the same values, records that compare equal also hash equal, which hash-based
 * collections relying on IEquatable need.
 */
using System;
using Autodesk.Revit.DB;
using System.Runtime.CompilerServices;

namespace MaterialData
{
    /// <summary>
    /// Every property is settable, so changing a compared field after a record has been added to a
    /// hash-based collection changes its hash code, and the collection can no longer find it.
    /// </summary>
    internal class MaterialRecord : IEquatable<MaterialRecord>
    {          
        private String _Name;
        public String Name
        {
            get { return _Name; }
            set { _Name = value; }
        }
        private String _Description;
        public String Description
        {
            get { return _Description; }
            set { _Description = value; }
        }
        /// <summary>
        /// Equals compares this colour's Red, Green and Blue channels one by one rather than the
        /// Color objects, so two distinct Color instances with the same channels count as equal.
        /// </summary>
        private Color _SurfaceColor;
        public Color SurfaceColor
        {
            get { return _SurfaceColor; }
            set { _SurfaceColor = value; }
        }
        private Double _Transparency;
        public Double Transparency
        {
            get { return _Transparency; }
            set { _Transparency = value; }
        }
        private Double _Smoothness;
        public Double Smoothness
        {
            get { return _Smoothness; }
            set { _Smoothness = value; }
        }
        private String _TexturePath;
        public String TexturePath
        {
            get { return _TexturePath; }
            set { _TexturePath = value; }
        }
        private String _Tag;
        public String Tag
        {
            get { return _Tag; }
            set { _Tag = value; }
        }
        /// <summary>
        /// The getter and setter pass the array reference itself, so edits made to that array
        /// elsewhere are seen through this record.
        /// </summary>
        private byte[] _ImageData;
        public byte[] ImageData
        {
            get { return _ImageData; }
            set { _ImageData = value; }
        }
        private String _TextureType;
        public String TextureType
        {
            get { return _TextureType; }
            set { _TextureType = value; }
        }
        private double _Luminosity;
        public double Luminosity
        {
            get { return _Luminosity; }
            set { _Luminosity = value; }
        }
        private double _Brightness;
        public double Brightness
        {
            get { return _Brightness; }
            set { _Brightness = value; }
        }
        private double _Reflectivity;
        public double Reflectivity
        {
            get { return _Reflectivity; }
            set { _Reflectivity = value; }
        }
        private double _Bumpiness;
        public double Bumpiness
        {
            get { return _Bumpiness; }
            set { _Bumpiness = value; }
        }
        private double _Roughness;
        public double Roughness
        {
            get { return _Roughness; }
            set { _Roughness = value; }
        }
        /// <summary>
        /// Like ImageData, the array is stored as the reference given, not as a copy.
        /// </summary>
        private string[] _Labels;
        public string[] Labels
        {
            get { return _Labels; }
            set { _Labels = value; }
        }
        private int _Order;
        public int Order
        {
            get { return _Order; }
            set { _Order = value; }
        }
        /// <summary>
        /// Defaults are a mid grey (150,150,150) colour, full luminosity and brightness, and zero
        /// for the other surface factors. TexturePath starts empty so hashing it does not throw.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public MaterialRecord()
        {           
            // The default description is looked up in the localization string table by key rather
            // than written as a literal, and it takes part in equality and hashing.
            _Description = Localization.StringTable.GetString(1918);
            // Each channel is a byte from 0 to 255, so 150 is a little above the middle of the
            // range.
            _SurfaceColor = new  Color(150, 150, 150);        
            _Transparency = 0;
            _Smoothness = 0.0;
            _TexturePath = String.Empty;
            _Luminosity = 1.0;      
            _Brightness = 1.0;  
            _Reflectivity = 0;      
            _Bumpiness = 0;         
            _Roughness = 0;
        }
        /// <summary>
        /// Two records count as equal exactly when the fields that the hash code combines match.
        /// Name, Tag, TextureType, ImageData, Labels and Order play no part in this.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Equals(MaterialRecord  other)
        {
            // Doubles are compared with ==, so a NaN in any compared double field makes a record
            // unequal even to itself.
            if (other == null) { return false; }
            // String == compares content and treats two nulls as equal, so Description and
            // TexturePath match by text here and not by reference.
            if (Description == other.Description && SurfaceColor.Red == other.SurfaceColor.Red
                && SurfaceColor.Green == other.SurfaceColor.Green && SurfaceColor.Blue == other.SurfaceColor.Blue
                && Transparency == other.Transparency && Smoothness == other.Smoothness && TexturePath == other.TexturePath
                && Luminosity == other.Luminosity && Brightness == other.Brightness && Reflectivity == other.Reflectivity
                && Bumpiness == other.Bumpiness && Roughness == other.Roughness)
                return true;
            else
                return false;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetHashCode()
        {
            // Description and TexturePath must be non-null or this throws. Because the parts are
            // combined with XOR, equal parts cancel out. For the default grey, 150 ^ 150 ^ 150
            // leaves 150 from the colour.
            return Description.GetHashCode()
                ^ this.SurfaceColor.Red.GetHashCode()
                ^ this.SurfaceColor.Green.GetHashCode()
                ^ this.SurfaceColor.Blue.GetHashCode()
                ^ this.Transparency.GetHashCode() ^ this.Smoothness.GetHashCode()
                ^ TexturePath.GetHashCode() ^ this.Luminosity.GetHashCode()
                ^ this.Brightness.GetHashCode() ^ this.Reflectivity.GetHashCode()
                ^ this.Bumpiness.GetHashCode() ^ this.Roughness.GetHashCode();
        }
    }
}
