using System;
using System.Runtime.CompilerServices;

namespace RegistryPathScanner
{
    internal partial class LibraryPathCollector
    {
        /// <summary>
        /// Finds the texture asset in a material's rendering asset and stores its resolved bitmap
        /// path as the record's TexturePath ("" when the file is not found); a material without a
        /// texture leaves the record as it is.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ReadTexturePath(MaterialData.MaterialRecord record, Autodesk.Revit.DB.Visual.Asset asset)
        {
            Autodesk.Revit.DB.Visual.Asset texture = FindTextureAsset(asset);
            if (texture == null) return;
            Object bitmap = FindPropertyByName(texture, Autodesk.Revit.DB.Visual.UnifiedBitmap.UnifiedbitmapBitmap);
            SetRecordTexturePath(record, ResolveTexturePath((String)GetStringValue(bitmap)));
        }

        /// <summary>
        /// A texture asset is one that holds the bitmap path property.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsTextureAsset(Autodesk.Revit.DB.Visual.Asset asset)
        {
            return FindPropertyByName(asset, Autodesk.Revit.DB.Visual.UnifiedBitmap.UnifiedbitmapBitmap) != null;
        }
    }
}
