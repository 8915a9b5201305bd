/*
 * Exposes conversion settings as static reads through FusionSetting, all backed by one lazily
 * created CommonSettings instance that holds the defaults and the current values. Each
 * FusionSetting getter fetches that shared instance via GetSettings and passes it as an Object to
 * a small helper, which casts it back and reads one property. Two getters turn the raw value into
 * a derived one: a bucketed mesh quality and a unit scale factor. Because the instance is cached
 * in a static field, values set through CommonSettings properties are what later FusionSetting
 * calls return. Both classes call the same warm-up routine before doing their own work.
 */
using System;
using System.Runtime.CompilerServices;

namespace ProductSettings
{
    public partial class FusionSetting
    {
        /// <summary>
        /// Reads LevelOfDetail, which is backed by the QUALITY field, not by DETAILING.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int getMeshQuality()
        {
            // The level of detail is bucketed into five mesh quality steps of three levels each, 0
            // to 4; values outside 1..15, including the unset value 0, fall to the default of 2.
            switch (GetLevelOfDetail(GetSettings()))
            {
                case 1:
                case 2:
                case 3:
                    return 0;
                case 4:
                case 5:
                case 6:
                    return 1;
                // The constructor default LevelOfDetail of 8 lands here, giving mesh quality 2,
                // the same value the default branch returns.
                case 7:
                case 8:
                case 9:
                    return 2;
                case 10:
                case 11:
                case 12:
                    return 3;
                case 13:
                case 14:
                case 15:
                    return 4;
                default:
                    return 2;
            }
        }

        /// <summary>
        /// Returns Accuracy unchanged; the constructor default is 4, and no range is enforced when
        /// it is set or read.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int getAccuracyLevel() { return GetAccuracy(GetSettings()); }

        /// <summary>
        /// Returns Normals, which defaults to false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool getNormalValue() { return GetNormals(GetSettings()); }

        /// <summary>
        /// This reads the CheckBoxDontShowAtConvert property, which is backed by IsContinueConvert
        /// rather than CHECKBOXDONTSHOWATCONVERT; the latter is reached only through
        /// ShowMessageBox. It defaults to false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool getCheckBoxDontShowAtConcertValue() { return GetCheckBoxDontShowAtConvert(GetSettings()); }

        /// <summary>
        /// Returns Y_Z_Flip, which the constructor sets to true.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool getFlipYZvalue() { return GetYZFlip(GetSettings()); }

        /// <summary>
        /// Maps the stored unit string to a scale factor by comparing it in order against entries
        /// of the localized string table, and the first equal entry wins. Because the comparison is
        /// against table text, the stored unit must equal that text exactly for its factor to
        /// apply. Any unit that matches no entry, including null when no entry is null, returns
        /// 1.0.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double getUnit()
        {
            // GetUnit hands the string back typed as Object, so it is cast to string before the
            // comparisons.
            string unit = (string)GetUnit(GetSettings());
            if (StringEquals(unit, GetString(0))) return 1.0;
            if (StringEquals(unit, GetString(26))) return 0.0328;
            if (StringEquals(unit, GetString(38))) return 0.393701;
            if (StringEquals(unit, GetString(54))) return 1e-05;
            if (StringEquals(unit, GetString(78))) return 0.01;
            if (StringEquals(unit, GetString(94))) return 393700.79;
            if (StringEquals(unit, GetString(120))) return 10000.0;
            if (StringEquals(unit, GetString(146))) return 6.213e-06;
            if (StringEquals(unit, GetString(160))) return 10.0;
            if (StringEquals(unit, GetString(186))) return 393.70078;
            if (StringEquals(unit, GetString(198))) return 0.0109361;
            // This entry and the first one both map to 1.0, which is also what an unmatched unit
            // returns.
            if (StringEquals(unit, GetString(212))) return 1.0;
            return 1.0;
        }

        /// <summary>
        /// Returns PropCSVExport, which defaults to false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool ExportCSVProperty() { return GetPropCSVExport(GetSettings()); }

        /// <summary>
        /// Returns PropertyToPDF, which the constructor sets to true through the property.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool PropertyToPDF() { return GetPropertyToPDF(GetSettings()); }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public FusionSetting()
        {
            // Warmup runs first, as in the CommonSettings constructor.
            RunInitializer();
        }

        /// <summary>
        /// Returns the shared CommonSettings instance typed as Object, creating it on first use.
        /// Each helper below casts its argument back, so passing any other object to them throws
        /// InvalidCastException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Object GetSettings() { return CommonSettings.getSettings; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetLevelOfDetail(Object o)
        {
            return ((CommonSettings)o).LevelOfDetail;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetAccuracy(Object o)
        {
            return ((CommonSettings)o).Accuracy;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool GetNormals(Object o)
        {
            return ((CommonSettings)o).Normals;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool GetCheckBoxDontShowAtConvert(Object o)
        {
            return ((CommonSettings)o).CheckBoxDontShowAtConvert;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool GetYZFlip(Object o)
        {
            return ((CommonSettings)o).Y_Z_Flip;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Object GetUnit(Object o)
        {
            return ((CommonSettings)o).Unit;
        }

        /// <summary>
        /// Looks up a localized string by integer key for the comparisons in getUnit; the key is
        /// passed through unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Object GetString(int o)
        {
            return Localization.StringTable.GetString(o);
        }

        /// <summary>
        /// Both arguments are cast to string and compared with string equality, which is ordinal
        /// and by value, so case matters and two nulls compare equal.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool StringEquals(Object o, Object s)
        {
            return (string)o == (string)s;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool GetPropCSVExport(Object o)
        {
            return ((CommonSettings)o).PropCSVExport;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool GetPropertyToPDF(Object o)
        {
            return ((CommonSettings)o).PropertyToPDF;
        }

        /// <summary>
        /// Delegates to the same warm-up call that the CommonSettings constructor makes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void RunInitializer()
        {
            Bootstrap.InitGate.WarmUp();
        }
    }

    public partial class CommonSettings
    {
        /// <summary>
        /// Backing fields for the public properties. Several property names differ from their
        /// field: LevelOfDetail uses QUALITY, StadyConversionFlow uses LOADLIGHTS, and
        /// ExportSelecterEntities uses IGNORESELECTION.
        /// </summary>
        private bool Y_Z_FLIP;
        private bool IGNORESELECTION;
        private bool SKIPHIDDENENTITIES;
        private bool SECTIONBOX;

        private string UNIT;

        /// <summary>
        /// DETAILING is never assigned in the constructor, so it starts at 0; TEXTURE likewise
        /// starts at false.
        /// </summary>
        private int DETAILING;
        private int OPTOMISE;
        private bool LOADLIGHTS;

        private int QUALITY;
        private int ACCURACY;

        private bool NORMALS;
        /// <summary>
        /// CHECKBOXDONTSHOWATCONVERT is not set in the constructor and starts at false; it is read
        /// and written through ShowMessageBox.
        /// </summary>
        private bool CHECKBOXDONTSHOWATCONVERT;

        private string PDFLIGHTTYPE;
        private string PDFRENDER;
        private string PDFQUALITY;
        private System.Drawing.Color PDFBG;

        private bool TEXTURE;
        private bool PROP_CSV_EXPORT;
        private bool INCLUDE2DVIEWS;
        private bool IsContinueConvert;
        private bool IsContinueInstruction;
        private bool PROP_PROP_PDF;
        private bool GUIDASNAME;
        private bool SEPARATEOBJ;
        private double CHUNKSIZE;
        private double SCALEFACTOR;

        /// <summary>
        /// Holds the single instance once getSettings has created it.
        /// </summary>
        private static CommonSettings mySettings;

        /// <summary>
        /// Private, so getSettings is the only way to obtain an instance. The warm-up runs first,
        /// and then each default is assigned.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private CommonSettings()
        {
            RunInitializer();
            // A plain literal, whereas getUnit compares against localized table entries, so the
            // factor this default produces depends on the table's contents.
            UNIT = "ft";
            Y_Z_FLIP = true;
            IGNORESELECTION = true;
            SKIPHIDDENENTITIES = false;

            LOADLIGHTS = false;
            // Read as LevelOfDetail; a value of 8 buckets to mesh quality 2 in
            // FusionSetting.getMeshQuality.
            QUALITY = 8;
            ACCURACY = 4;
            NORMALS = false;
            PDFLIGHTTYPE = "SpotLight";
            PDFRENDER = "Lit";
            PDFQUALITY = "High Quality";
            // The three-component FromArgb overload gives opaque white, with alpha 255.
            PDFBG = System.Drawing.Color.FromArgb(255, 255, 255);
            INCLUDE2DVIEWS = true;
            // Assigned through the property, which stores the value in PROP_PROP_PDF.
            PropertyToPDF = true;
            SECTIONBOX = false;
            IsContinueConvert = false;
            IsContinueInstruction = false;
            PROP_CSV_EXPORT = false;

            // Exposed as PolygonReduction.
            OPTOMISE = 25;

            // Exposed as ObjScaleFactor and SeparateObjChunkSize; their setters, like every setter
            // here, accept any value without validation.
            SCALEFACTOR = 1.0;
            CHUNKSIZE = 10.0;
            GUIDASNAME = false;
            SEPARATEOBJ = false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void RunInitializer()
        {
            Bootstrap.InitGate.WarmUp();
        }

        public bool IsGuidAsGroupName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GUIDASNAME; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { GUIDASNAME = value; }
        }

        public double ObjScaleFactor
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return SCALEFACTOR; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SCALEFACTOR = value; }
        }

        public double SeparateObjChunkSize
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return CHUNKSIZE; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { CHUNKSIZE = value; }
        }

        public bool SeparateOBJs
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return SEPARATEOBJ; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SEPARATEOBJ = value; }
        }


        public bool PropertyToPDF
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return PROP_PROP_PDF; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { PROP_PROP_PDF = value; }
        }

        public String Pdf2DViewQuality
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return PDFQUALITY; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { PDFQUALITY = value; }
        }

        public System.Drawing.Color PdfBgColor
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return PDFBG; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { PDFBG = value; }
        }

        public bool Include2dViews
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return INCLUDE2DVIEWS; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { INCLUDE2DVIEWS = value; }
        }

        public String PdfLightType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return PDFLIGHTTYPE; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { PDFLIGHTTYPE = value; }
        }

        /// <summary>
        /// Backed by QUALITY. The setter stores any int, and getMeshQuality is where the value gets
        /// bucketed.
        /// </summary>
        public int LevelOfDetail
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return QUALITY; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { QUALITY = value; }
        }

        public bool PropCSVExport
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return PROP_CSV_EXPORT; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { PROP_CSV_EXPORT = value; }
        }

        public int PolygonReduction
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return OPTOMISE; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { OPTOMISE = value; }
        }

        /// <summary>
        /// Backed by LOADLIGHTS, which defaults to false.
        /// </summary>
        public bool StadyConversionFlow
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return LOADLIGHTS; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { LOADLIGHTS = value; }
        }

        public int Detailing
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return DETAILING; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { DETAILING = value; }
        }

        public bool SectionBox
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return SECTIONBOX; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SECTIONBOX = value; }
        }

        public string Unit
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return UNIT; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { UNIT = value; }
        }

        /// <summary>
        /// Backed by IGNORESELECTION, which defaults to true.
        /// </summary>
        public bool ExportSelecterEntities
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return IGNORESELECTION; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                IGNORESELECTION = value;
            }
        }

        public bool SkipHiddenEntities
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return SKIPHIDDENENTITIES; }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SKIPHIDDENENTITIES = value; }
        }

        public bool Y_Z_Flip
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Y_Z_FLIP; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { Y_Z_FLIP = value; }
        }

        /// <summary>
        /// Backed by CHECKBOXDONTSHOWATCONVERT, not by the similarly named
        /// CheckBoxDontShowAtConvert property.
        /// </summary>
        public bool ShowMessageBox
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return CHECKBOXDONTSHOWATCONVERT; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { CHECKBOXDONTSHOWATCONVERT = value; }
        }

        public int Accuracy
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return ACCURACY; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { ACCURACY = value; }
        }

        public bool Normals
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return NORMALS; }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set { NORMALS = value; }
        }

        /// <summary>
        /// Backed by IsContinueConvert; FusionSetting.getCheckBoxDontShowAtConcertValue returns
        /// this value.
        /// </summary>
        public bool CheckBoxDontShowAtConvert
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return IsContinueConvert; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { IsContinueConvert = value; }
        }

        public String PdfRenderType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return PDFRENDER; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { PDFRENDER = value; }
        }

        public bool Texture
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return TEXTURE; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { TEXTURE = value; }
        }

        /// <summary>
        /// Creates the instance on the first read and returns the cached one on every later read.
        /// As a result, all callers share one object and see each other's changes.
        /// </summary>
        public static CommonSettings getSettings
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (mySettings == null)
                    mySettings = new CommonSettings();
                return mySettings;
            }
        }

        /// <summary>
        /// Backed by IsContinueInstruction, which defaults to false.
        /// </summary>
        public bool CheckBoxDontShowAtInstruction
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return IsContinueInstruction; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { IsContinueInstruction = value; }
        }
    }
}
