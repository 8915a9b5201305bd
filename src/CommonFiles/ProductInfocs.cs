/*
 * Groups two enums that name converter products and host applications, and neither sets explicit
 * values, so each member's number is its declared position.
 */
using System.Management;
using System.Windows.Forms;

namespace CommonFiles
{
    public class ProductInfocs
    {
        /// <summary>
        /// Numbering follows declared order, from OBJ_Converter at 0 to ALL at 14, so inserting a
        /// member shifts every later value and changes any stored or compared number.
        /// </summary>
        public enum ProductName
        {
            OBJ_Converter,
            PLD_Converter,
            PLY_Converter,
            OBJ_Importer,
            HTML_Converter,
            FBX_Converter,
            _3DPDF_Converter,
            Publish_to_Mobile_View,
            DXF_Converter,
            AR_VR,
            RVTARVR21,
            Unity,
            COLLADA,
            /// <summary>
            /// This Revit is 13 and is a different type from AppliactionName.Revit, which is 7, so
            /// the two never compare equal without a cast.
            /// </summary>
            Revit,
            ALL
        }

        /// <summary>
        /// Numbering follows declared order too, from Fusion at 0 to REVIT_VR_AR_CONVERTER at 10.
        /// </summary>
        public enum AppliactionName
        {
            Fusion,
            Inventor,
            Navisworks,
            AutoCAD,
            Max,
            Maya,
            Solidworks,
            Revit,
            General,
            CADConverter,
            REVIT_VR_AR_CONVERTER
        }




    }
}
