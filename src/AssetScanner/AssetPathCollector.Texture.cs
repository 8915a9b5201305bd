namespace AssetScanner
{
    internal partial class AssetPathCollector
    {
        /// <summary>
        /// Finds the texture asset in a material's rendering asset and stores its resolved bitmap
        /// path as the record's TexturePath ("" when the file is not found); a material without a
        /// texture leaves the record as it is.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ReadTexturePath(MaterialData.MaterialRecord record, Autodesk.Revit.DB.Visual.Asset asset)
        {
            Autodesk.Revit.DB.Visual.Asset texture = FindAsset(asset);
            if (texture == null)
            {
                return;
            }
            object bitmap = FindProperty(texture, Autodesk.Revit.DB.Visual.UnifiedBitmap.UnifiedbitmapBitmap);
            SetRecordTexturePath(record, ResolveFilePath((string)GetStringValue(bitmap)));
        }

        /// <summary>
        /// A texture asset is one that holds the bitmap path property.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool IsTextureAsset(Autodesk.Revit.DB.Visual.Asset asset)
        {
            return FindProperty(asset, Autodesk.Revit.DB.Visual.UnifiedBitmap.UnifiedbitmapBitmap) != null;
        }
    }
}
