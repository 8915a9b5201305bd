using System;

///this class is a pure data containter, supports further feature development of a platform for sharing VR content
///used to simply move/share data between modules/languages/systems

///general rule for this class is, attempt to make complex object builders that parse structures (builders stored in VMModelUtils namespace)
///the methods that exist within each class, should be used primarily as getters/setters or i/o operators. 
///adding more methods may cause a tighter coupling between this 'simple' data module and the rest of the project, which is not a good idea.


namespace VMModelContainer { 
    /// <summary>
    /// Two materials are equal when their ambient, diffuse and emissive colours and texture path
    /// match; the specular colour, name and texture bytes are not compared.
    /// </summary>
    public class VMMaterial : IEquatable<VMMaterial> {
        //raw values of any type are not stored here. you can store your converted materials however you like, but create color/string
        //containers to pass through the interface.
        
        VMColor diffuseColor;
        VMColor ambientColor;
        VMColor specularColor;
        VMColor emissiveColor;
        string textureName;
        string textureFilePath;
        byte[] textureImageArr;
        string textureImageType;

        public string TextureImageType
        {
            get { return textureImageType; }
            set { textureImageType = value; }
        }
        public byte[] TextureImageArr
        {
            get { return textureImageArr; }
            set { textureImageArr = value; }
        }

        /// <summary>
        /// Name reads and writes the texture name field, so renaming a material changes its texture
        /// name too.
        /// </summary>
        public string Name
        {
            get { return this.textureName; }
            set { this.textureName = value;  }
        }
        public string TexturePath
        {
            get { return this.textureFilePath; }
            set { this.textureFilePath = value; }
        }
        /// <summary>
        /// Starts with four fresh colours and empty strings rather than nulls, so string
        /// comparisons in Equals never meet a null from this constructor.
        /// </summary>
        public VMMaterial() {
            DiffuseColor = new VMColor();
            AmbientColor = new VMColor();
            SpecularColor = new VMColor();
            EmissiveColor = new VMColor();
            textureName = "";
            textureFilePath = "";
            textureImageType = ""; 
        }
        /// <summary>
        /// The colours are kept as passed, not copied, and any of them may be null here.
        /// </summary>
        public VMMaterial(VMColor diffuseColor, VMColor ambientColor, VMColor specularColor, VMColor emissiveColor)
        {
            this.diffuseColor = diffuseColor;
            this.ambientColor = ambientColor;
            this.specularColor = specularColor;
            this.emissiveColor = emissiveColor;
            textureName = "";
            textureFilePath="";
            textureImageType = ""; 
        }

        public VMColor DiffuseColor { get { return this.diffuseColor; } set { this.diffuseColor = value; } }
        public VMColor AmbientColor { get { return this.ambientColor; } set { this.ambientColor = value; } }
        public VMColor SpecularColor { get { return this.specularColor; } set { this.specularColor = value; } }
        public VMColor EmissiveColor { get { return this.emissiveColor; } set { this.emissiveColor = value; } }

        /// <summary>
        /// A colour pair is only compared when both sides are non-null; if either side is null that
        /// colour counts as a match, so a material with null colours equals one with any colours.
        /// </summary>
        public bool Equals(VMMaterial obj)
        {
            bool ambientMatch = true;
            bool diffuseMatch = true;
            bool emissiveMatch = true;
            if (obj == null)
                return false;
            if (obj.AmbientColor != null && this.AmbientColor != null)
            {
                ambientMatch = (this.AmbientColor.R == obj.AmbientColor.R &&
                                this.AmbientColor.G == obj.AmbientColor.G &&
                                this.AmbientColor.B == obj.AmbientColor.B &&
                                this.AmbientColor.A == obj.AmbientColor.A);
            }
            if (obj.DiffuseColor != null && this.DiffuseColor != null)
            {
                diffuseMatch = (this.DiffuseColor.R == obj.DiffuseColor.R &&
                                this.DiffuseColor.G == obj.DiffuseColor.G &&
                                this.DiffuseColor.B == obj.DiffuseColor.B &&
                                this.DiffuseColor.A == obj.DiffuseColor.A);
            }
            if (obj.EmissiveColor != null && this.EmissiveColor != null)
            {
                emissiveMatch = (this.EmissiveColor.R == obj.EmissiveColor.R &&
                                 this.EmissiveColor.G == obj.EmissiveColor.G &&
                                 this.EmissiveColor.B == obj.EmissiveColor.B &&
                                 this.EmissiveColor.A == obj.EmissiveColor.A);
            }
            // The texture path is compared with string equality, so "" and null differ.
            return (ambientMatch && diffuseMatch && emissiveMatch &&
                   this.TexturePath == obj.TexturePath
                   );
        }

        /// <summary>
        /// Every material hashes to the same bucket, which keeps hashing consistent with the loose
        /// Equals above at the cost of linear lookups in hash sets and dictionaries.
        /// </summary>
        public override int GetHashCode()
        {
            return 0;
        }
    }
}
