/*
 * Builds an ordered, duplicate-free list of folders to search for texture files, and uses it to
 * resolve texture references and texture assets from Revit material appearance data.
 * LoadFromDocument stores the Revit document and fills the list from the document's own folder
 * plus two registry sources read from the 32-bit view of HKEY_LOCAL_MACHINE. ResolveTexturePath
 * tries a reference as given, then its bare file name, then each listed folder in order.
 * FindTextureAsset walks an asset property tree depth-first. The static helpers at the end each
 * wrap a single framework or Revit API call behind object-typed parameters.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Microsoft.Win32;

namespace RegistryPathScanner
{
    internal partial class LibraryPathCollector
    {
        /// <summary>
        /// Search folders kept in insertion order, which is also the lookup priority; null until
        /// CollectLibraryPaths runs, and replaced with a new list on each run.
        /// </summary>
        private System.Collections.Generic.ICollection<string> libraryPaths;
        /// <summary>
        /// Revit document set by LoadFromDocument; it is typed as object and cast back only when
        /// its path is read.
        /// </summary>
        private Object document;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ClearPaths()
        {
            // LoadFromDocument must have run first, because the list is only created in
            // CollectLibraryPaths; clearing empties that same list instance rather than replacing
            // it.
            ClearCollection(libraryPaths);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CollectLibraryPaths()
        {
            RegistryKey HkLM = null;
            String[] subkeys = null;
            // Each run starts a fresh list, so folders from a previously loaded document do not
            // carry over.
            libraryPaths = new System.Collections.Generic.List<String>();
            String documentDirectory = "";
            // Any exception from reading or splitting the document path is swallowed, so a
            // document without a usable path still gets the registry folders.
            try
            {
                documentDirectory = (String)GetParentDirectory(GetDocumentPath(document));
                // Added first, so the document's own folder is searched before any registry
                // folder.
                if (!libraryPaths.Contains(documentDirectory)) libraryPaths.Add(documentDirectory);
            }
            catch (Exception) { }

            // Registry32 selects the 32-bit registry view, which on 64-bit Windows is the
            // redirected WOW6432Node area.
            RegistryKey baseKey = (RegistryKey)OpenBaseRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry32);
            HkLM = (RegistryKey)OpenRegistrySubKey(baseKey, LookupString(1954));
            // The base key can be closed straight away; the opened subkey is a separate handle and
            // stays usable.
            CloseRegistryKey(baseKey);
            // If this first key is missing, the second registry source is still read.
            if (HkLM != null)
            {
                subkeys = (String[])ListSubKeyNames(HkLM);
                for (int i = 0; i < GetSubKeyCount(HkLM); i++)
                {
                    Object subKey = OpenRegistrySubKey(HkLM, subkeys[i]);
                    // A subkey contributes a folder only if it has the value looked up here;
                    // subkeys without it are skipped but still closed.
                    String location = (String)GetRegistryValue(subKey, LookupString(2050));
                    if (location != null)
                    {
                        // ConcatPath inserts no separator, so the looked-up suffix is appended
                        // directly to the parent directory of the stored location.
                        String path = (String)ConcatPath(GetParentDirectory(location), LookupString(2078));
                        // Contains uses case-sensitive comparison, so this skips exact duplicates
                        // only; two paths that differ only in letter case both stay.
                        if (!libraryPaths.Contains(path)) libraryPaths.Add(path);
                    }
                    CloseRegistryKey(subKey);
                }
                CloseRegistryKey(HkLM);
            }

            baseKey = (RegistryKey)OpenBaseRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry32);
            HkLM = (RegistryKey)OpenRegistrySubKey(baseKey, LookupString(2126));
            CloseRegistryKey(baseKey);
            // Unlike the first source, a missing second key ends collection here, leaving whatever
            // was gathered so far.
            if (HkLM == null) return;
            subkeys = (String[])ListSubKeyNames(HkLM);
            for (int i = 0; i < GetSubKeyCount(HkLM); i++)
            {
                Object subKey = OpenRegistrySubKey(HkLM, subkeys[i]);
                String location = (String)GetRegistryValue(subKey, LookupString(2050));
                if (location != null)
                {
                    // Here the subkey's own name becomes part of the folder: the parent directory
                    // of the location, a looked-up piece, the subkey name, and another looked-up
                    // piece are joined with no separators added.
                    String path = (String)JoinFourParts(GetParentDirectory(location), LookupString(2226), subkeys[i], LookupString(2232));
                    if (!libraryPaths.Contains(path)) libraryPaths.Add(path);
                }
                CloseRegistryKey(subKey);
            }
            CloseRegistryKey(HkLM);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private Autodesk.Revit.DB.Visual.Asset FindTextureAsset(Autodesk.Revit.DB.Visual.AssetProperty property)
        {
            // Only asset-typed properties can be a texture themselves or hold child properties, so
            // only they are checked and descended into here.
            if (GetPropertyType(property) == Autodesk.Revit.DB.Visual.AssetPropertyType.APT_Asset)
            {
                // A failure anywhere in this branch is swallowed, and the search falls through to
                // the name filter and connected properties below.
                try
                {
                    Autodesk.Revit.DB.Visual.Asset asset = property as Autodesk.Revit.DB.Visual.Asset;
                    if (IsTextureAsset(asset)) return asset;
                    // Children are searched depth-first in index order, and the first texture
                    // found anywhere below wins.
                    for (int i = 0; i < GetPropertyCount(asset); i++)
                    {
                        Autodesk.Revit.DB.Visual.Asset found = FindTextureAsset((Autodesk.Revit.DB.Visual.AssetProperty)GetPropertyAt(asset, i));
                        if (found != null) return found;
                    }
                }
                catch (Exception) { }
            }

            // A property whose name contains any of six looked-up substrings, ignoring case, is
            // pruned: its connected properties are never followed. This check runs after the asset
            // branch, so it does not block that branch.
            if (IndexOfText(GetPropertyName(property), LookupString(2290), StringComparison.OrdinalIgnoreCase) >= 0
                || IndexOfText(GetPropertyName(property), LookupString(2302), StringComparison.OrdinalIgnoreCase) >= 0
                || IndexOfText(GetPropertyName(property), LookupString(2320), StringComparison.OrdinalIgnoreCase) >= 0
                || IndexOfText(GetPropertyName(property), LookupString(2336), StringComparison.OrdinalIgnoreCase) >= 0
                || IndexOfText(GetPropertyName(property), LookupString(2354), StringComparison.OrdinalIgnoreCase) >= 0
                || IndexOfText(GetPropertyName(property), LookupString(2366), StringComparison.OrdinalIgnoreCase) >= 0)
                return null;

            // Connected properties are searched recursively in order; if every one yields null,
            // the result is null.
            for (int i = 0; i < GetConnectedPropertyCount(property); i++)
            {
                Autodesk.Revit.DB.Visual.Asset v = FindTextureAsset((Autodesk.Revit.DB.Visual.AssetProperty)GetConnectedPropertyAt(property, i));
                if (v != null) return v;
            }
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private String FindInLibraryPaths(String fileName)
        {
            string result = "";
            // For each folder in list order, builds folder + looked-up piece + file name and
            // returns the first path that exists on disk; an empty string means no folder had the
            // file.
            foreach (String folder in libraryPaths) { string candidate = (String)JoinThreeParts(folder, LookupString(2226), fileName); if (FileExists(candidate)) { result = candidate; break; } }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private String ResolveTexturePath(String reference)
        {
            // An empty reference resolves to an empty string without touching the file system; the
            // reference must not be null, because GetTextLength reads its length.
            if (GetTextLength(reference) == 0) return "";
            string path = reference;
            // Everything from the first '|' on is dropped; for example, "wood.png|0" becomes
            // "wood.png".
            if (IndexOfChar(path, '|') >= 0) path = (String)RemoveFrom(path, IndexOfChar(path, '|'));
            if (FileExists(path)) return path;
            // A relative reference is reduced to its bare file name, so "maps\wood.png" becomes
            // "wood.png". That name is checked against the current directory before the library
            // folders are searched.
            if (!IsRootedPath(path)) path = (String)GetFileNameOf(path);
            if (FileExists(path)) return path;
            // A rooted path that does not exist is passed to the folder search whole.
            return FindInLibraryPaths(path);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private Autodesk.Revit.DB.Visual.AssetProperty FindPropertyByName(Autodesk.Revit.DB.Visual.Asset asset, String name)
        {
            int i = 0;
            // A linear scan using ordinal, case-sensitive equality; the first property with the
            // exact name is returned, and null if there is none.
            for (; i < GetPropertyCount(asset); i++) { if (AreEqualText(GetPropertyName(GetPropertyAt(asset, i)), name)) return (Autodesk.Revit.DB.Visual.AssetProperty)GetPropertyAt(asset, i); }
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LoadFromDocument(Autodesk.Revit.DB.Document revitDocument) { document = revitDocument; CollectLibraryPaths(); }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ClearCollection(object a) { ((System.Collections.Generic.ICollection<string>)a).Clear(); }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetDocumentPath(object a) { return ((Autodesk.Revit.DB.Document)a).PathName; }

        /// <summary>
        /// Path.GetDirectoryName returns null for a root path; the concatenating helpers below then
        /// treat that null as an empty string.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetParentDirectory(object a) { return System.IO.Path.GetDirectoryName((string)a); }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object OpenBaseRegistryKey(Microsoft.Win32.RegistryHive a, Microsoft.Win32.RegistryView o) { return Microsoft.Win32.RegistryKey.OpenBaseKey(a, o); }

        /// <summary>
        /// Returns the table text stored under the given index; callers cast the result to string.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object LookupString(int a) { return Localization.StringTable.GetString(a); }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object OpenRegistrySubKey(object a, object o) { return ((Microsoft.Win32.RegistryKey)a).OpenSubKey((string)o); }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ListSubKeyNames(object a) { return ((Microsoft.Win32.RegistryKey)a).GetSubKeyNames(); }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetRegistryValue(object a, object o) { return ((Microsoft.Win32.RegistryKey)a).GetValue((string)o); }

        /// <summary>
        /// Plain concatenation: no separator is added, and a null part counts as empty.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ConcatPath(object a, object o) { return ((string)a) + ((string)o); }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void CloseRegistryKey(object a) { ((Microsoft.Win32.RegistryKey)a).Close(); }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetSubKeyCount(object a) { return ((Microsoft.Win32.RegistryKey)a).SubKeyCount; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object JoinFourParts(object a, object o, object s, object v) { return ((string)a) + ((string)o) + ((string)s) + ((string)v); }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetAssetPropertyByName(object a, object o) { return ((Autodesk.Revit.DB.Visual.AssetProperties)a)[(string)o]; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetStringValue(object a) { return ((Autodesk.Revit.DB.Visual.AssetPropertyString)a).Value; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetRecordTexturePath(object a, object o) { ((MaterialData.MaterialRecord)a).TexturePath = (string)o; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetRecordTexturePath(object a) { return ((MaterialData.MaterialRecord)a).TexturePath; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetFileNameOf(object a) { return System.IO.Path.GetFileName((string)a); }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ReplaceText(object a, object o, object s) { return ((string)a).Replace((string)o, (string)s); }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetRecordTag(object a, object o) { ((MaterialData.MaterialRecord)a).Tag = (string)o; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Autodesk.Revit.DB.Visual.AssetPropertyType GetPropertyType(object a) { return ((Autodesk.Revit.DB.Visual.AssetProperty)a).Type; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetPropertyAt(object a, int o) { return ((Autodesk.Revit.DB.Visual.AssetProperties)a)[o]; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetPropertyCount(object a) { return ((Autodesk.Revit.DB.Visual.AssetProperties)a).Size; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetPropertyName(object a) { return ((Autodesk.Revit.DB.Visual.AssetProperty)a).Name; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int IndexOfText(object a, object o, StringComparison s) { return ((string)a).IndexOf((string)o, s); }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetConnectedPropertyAt(object a, int o) { return ((Autodesk.Revit.DB.Visual.AssetProperty)a).GetConnectedProperty(o); }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetConnectedPropertyCount(object a) { return ((Autodesk.Revit.DB.Visual.AssetProperty)a).NumberOfConnectedProperties; }

        /// <summary>
        /// Same concatenation rule as ConcatPath, applied to three parts; FindInLibraryPaths relies
        /// on it to build each candidate path.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object JoinThreeParts(object a, object o, object s) { return ((string)a) + ((string)o) + ((string)s); }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool FileExists(object a) { return System.IO.File.Exists((string)a); }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool MoveToNext(object a) { return ((System.Collections.IEnumerator)a).MoveNext(); }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void DisposeEnumerator(object a) { ((System.IDisposable)a).Dispose(); }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetTextLength(object a) { return ((string)a).Length; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int IndexOfChar(object a, char o) { return ((string)a).IndexOf(o); }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object RemoveFrom(object a, int o) { return ((string)a).Remove(o); }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsRootedPath(object a) { return System.IO.Path.IsPathRooted((string)a); }

        /// <summary>
        /// String == compares ordinally and case-sensitively, and two nulls count as equal.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool AreEqualText(object a, object o) { return ((string)a) == ((string)o); }
    }
}
