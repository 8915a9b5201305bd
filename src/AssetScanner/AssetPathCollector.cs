/*
 * Builds an ordered, duplicate-free list of folders where texture files may live, and resolves
 * texture file names against that list. CollectFromDocument stores the Revit document and then
 * rebuilds the list: first the folder of the document's saved path, then folders derived from the
 * subkeys of two registry keys read from the 32-bit view of LocalMachine. ResolveFilePath tries a
 * path as given, then with anything from '|' onward removed, then as a bare file name, and last
 * inside each listed folder in insertion order. FindAsset walks nested and connected asset
 * properties depth-first, returning the first asset accepted by IsTextureAsset. The static
 * one-line helpers each make a single framework or Revit API call, casting from object.
 */
using System;

namespace AssetScanner
{
    internal partial class AssetPathCollector
    {
        /// <summary>
        /// Holds folders in insertion order, with no duplicates. Order matters because
        /// FindInSearchPaths returns the first folder that holds the file. It stays null until
        /// CollectSearchPaths first runs.
        /// </summary>
        private System.Collections.Generic.ICollection<string> searchPaths;

        /// <summary>
        /// Kept as object and cast back to Document by GetDocumentPathName. CollectFromDocument
        /// sets it just before CollectSearchPaths reads it.
        /// </summary>
        private object document;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public AssetPathCollector()
        {
            // Every instance runs the shared startup call before any other member can be used.
            InitializeStartup();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ResetPaths()
        {
            // Clears the list in place and does not rebuild it. searchPaths must already exist, so
            // CollectFromDocument has to run first or the cast-and-clear throws.
            ClearCollection(searchPaths);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void CollectSearchPaths()
        {
            // A new list is made on each call, so paths from an earlier document are dropped
            // rather than merged.
            searchPaths = new System.Collections.Generic.List<string>();
            string documentDirectory = "";
            // Any exception from reading the document path or taking its directory is swallowed.
            // The registry sections still run, and the list may then start without the document
            // folder.
            try
            {
                documentDirectory = (string)GetDirectory(GetDocumentPathName(document));
                if (!searchPaths.Contains(documentDirectory))
                {
                    searchPaths.Add(documentDirectory);
                }
            }
            catch (Exception)
            {
            }

            // Registry32 selects the 32-bit registry view on 64-bit Windows. The hive is closed
            // right after the subkey is opened, because the opened subkey is a separate handle
            // that stays usable.
            Microsoft.Win32.RegistryKey hive = (Microsoft.Win32.RegistryKey)OpenRegistryHive(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry32);
            Microsoft.Win32.RegistryKey key = (Microsoft.Win32.RegistryKey)OpenRegistrySubKey(hive, GetString(1954));
            CloseKey(hive);
            // If this registry key is absent, the second registry section is still read; the
            // paths already gathered are kept.
            if (key != null)
            {
                // The names are read once, and each loop index pairs a name with the subkey count
                // read from the same key.
                string[] libraryNames = (string[])ListSubKeyNames(key);
                for (int index = 0; index < GetSubKeyCount(key); index++)
                {
                    object libraryKey = OpenRegistrySubKey(key, libraryNames[index]);
                    // OpenSubKey and GetValue return null for missing entries. A subkey with no
                    // such value is skipped but is still closed.
                    string location = (string)GetRegistryValue(libraryKey, GetString(2050));
                    if (location != null)
                    {
                        // The parts are joined by plain concatenation with no separator added. For
                        // a location of C:\A\B\x.dll, the result is C:\A\B followed directly by
                        // the table string.
                        string path = (string)ConcatPaths(GetDirectory(location), GetString(2078));
                        if (!searchPaths.Contains(path))
                        {
                            searchPaths.Add(path);
                        }
                    }
                    CloseKey(libraryKey);
                }
                CloseKey(key);
            }

            // The hive was closed above, so it is opened again for the second key.
            hive = (Microsoft.Win32.RegistryKey)OpenRegistryHive(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry32);
            key = (Microsoft.Win32.RegistryKey)OpenRegistrySubKey(hive, GetString(2126));
            CloseKey(hive);
            // A missing key ends collection; the first key was already closed above.
            if (key == null)
            {
                // Returning here keeps the document folder and first-section folders already
                // added.
                return;
            }
            string[] versionNames = (string[])ListSubKeyNames(key);
            for (int index = 0; index < GetSubKeyCount(key); index++)
            {
                object versionKey = OpenRegistrySubKey(key, versionNames[index]);
                string location = (string)GetRegistryValue(versionKey, GetString(2050));
                if (location != null)
                {
                    // Joins four parts: the directory of the location, the same table string that
                    // FindInSearchPaths puts between a folder and a file name, the subkey's own
                    // name, and a trailing table string. Each subkey therefore yields a distinct
                    // folder.
                    string path = (string)ConcatRegistryPath(GetDirectory(location), GetString(2226), versionNames[index], GetString(2232));
                    if (!searchPaths.Contains(path))
                    {
                        searchPaths.Add(path);
                    }
                }
                CloseKey(versionKey);
            }
            CloseKey(key);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private Autodesk.Revit.DB.Visual.Asset FindAsset(Autodesk.Revit.DB.Visual.AssetProperty property)
        {
            // Only APT_Asset-typed properties are searched inward. Any other property goes
            // straight to the name filter and its connected properties.
            if (GetPropertyType(property) == Autodesk.Revit.DB.Visual.AssetPropertyType.APT_Asset)
            {
                // If the cast yields null, or any call in the nested walk throws, the exception is
                // swallowed and the search goes on with the name filter below.
                try
                {
                    Autodesk.Revit.DB.Visual.Asset asset = property as Autodesk.Revit.DB.Visual.Asset;
                    if (IsTextureAsset(asset))
                    {
                        return asset;
                    }
                    // Depth-first over the nested properties. The first non-null result wins, and
                    // later siblings are not visited.
                    for (int index = 0; index < GetPropertyCount(asset); index++)
                    {
                        Autodesk.Revit.DB.Visual.Asset found = FindAsset((Autodesk.Revit.DB.Visual.AssetProperty)GetPropertyAt(asset, index));
                        if (found != null)
                        {
                            return found;
                        }
                    }
                }
                catch (Exception)
                {
                }
            }

            // If the property name contains any of the six table strings, ignoring case, null is
            // returned and its connected properties are never searched. This check also runs for
            // an APT_Asset property whose nested search found nothing.
            foreach (int ignoredNameId in new[] { 2290, 2302, 2320, 2336, 2354, 2366 })
            {
                if (IndexOfText(GetPropertyName(property), GetString(ignoredNameId), System.StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    return null;
                }
            }

            // Each connected property is searched with the same rules, recursively, and the first
            // hit is returned.
            for (int index = 0; index < GetConnectedCount(property); index++)
            {
                Autodesk.Revit.DB.Visual.Asset connected = FindAsset((Autodesk.Revit.DB.Visual.AssetProperty)GetConnectedAt(property, index));
                if (connected != null)
                {
                    return connected;
                }
            }
            return null;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string FindInSearchPaths(string fileName)
        {
            // Folders are tried in insertion order, so the document folder is tried first when it
            // was found.
            System.Collections.Generic.IEnumerator<string> enumerator = searchPaths.GetEnumerator();
            try
            {
                while (MoveNextItem(enumerator))
                {
                    // Builds folder + table string + file name by concatenation. The file name is
                    // either a bare name or whatever rooted path ResolveFilePath passed on.
                    string candidate = (string)ConcatPathParts(enumerator.Current, GetString(2226), fileName);
                    if (FileExists(candidate))
                    {
                        return candidate;
                    }
                }
            }
            finally
            {
                // Runs even when the loop returns early with a match, so the enumerator is always
                // disposed.
                if (enumerator != null)
                {
                    DisposeEnumerator(enumerator);
                }
            }
            // An empty string means not found, the same result ResolveFilePath gives for empty
            // input.
            return "";
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string ResolveFilePath(string path)
        {
            // Empty input short-circuits. A null path would throw here, because the length is read
            // without a null check.
            if (GetStringLength(path) == 0)
            {
                return "";
            }
            string resolved = path;
            // Everything from the first '|' is cut off. For example, C:\tex\wood.png|0 becomes
            // C:\tex\wood.png.
            if (IndexOfChar(resolved, '|') >= 0)
            {
                resolved = (string)RemoveFrom(resolved, IndexOfChar(resolved, '|'));
            }
            // A relative path is checked against the process's current directory.
            if (FileExists(resolved))
            {
                return resolved;
            }
            // Only non-rooted paths are reduced to a file name. For example, textures\wood.png
            // becomes wood.png, while a rooted path that failed is passed on unchanged.
            if (!IsRootedPath(resolved))
            {
                resolved = (string)GetFileNameOnly(resolved);
            }
            // This second check is what lets a bare file name match in the current directory
            // before the folder search runs.
            if (FileExists(resolved))
            {
                return resolved;
            }
            return FindInSearchPaths(resolved);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private Autodesk.Revit.DB.Visual.AssetProperty FindProperty(Autodesk.Revit.DB.Visual.Asset asset, string name)
        {
            // This is a linear scan that returns the first property whose name matches exactly and
            // case-sensitively. It returns null when none matches.
            for (int index = 0; index < GetPropertyCount(asset); index++)
            {
                if (AreEqualStrings(GetPropertyName(GetPropertyAt(asset, index)), name))
                {
                    return (Autodesk.Revit.DB.Visual.AssetProperty)GetPropertyAt(asset, index);
                }
            }
            return null;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void CollectFromDocument(Autodesk.Revit.DB.Document revitDocument)
        {
            // The field must be set before CollectSearchPaths runs, because that method reads the
            // document path from it.
            document = revitDocument;
            CollectSearchPaths();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void InitializeStartup()
        {
            Bootstrap.InitGate.WarmUp();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void ClearCollection(object a)
        {
            ((System.Collections.Generic.ICollection<string>)a).Clear();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetDocumentPathName(object a)
        {
            // For an unsaved document this can be empty, which is why the caller wraps its use in
            // try/catch.
            return ((Autodesk.Revit.DB.Document)a).PathName;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetDirectory(object a)
        {
            return System.IO.Path.GetDirectoryName((string)a);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object OpenRegistryHive(Microsoft.Win32.RegistryHive a, Microsoft.Win32.RegistryView o)
        {
            // Opens the machine hive in the given view, so the two callers read the same view.
            return Microsoft.Win32.RegistryKey.OpenBaseKey(a, o);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetString(int a)
        {
            return Localization.StringTable.GetString(a);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object OpenRegistrySubKey(object a, object o)
        {
            // Opens the subkey read-only and returns null when it is absent, which is what the
            // callers test.
            return ((Microsoft.Win32.RegistryKey)a).OpenSubKey((string)o);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object ListSubKeyNames(object a)
        {
            return ((Microsoft.Win32.RegistryKey)a).GetSubKeyNames();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetRegistryValue(object a, object o)
        {
            // Returns null when the named value is absent, which the loops treat as skip.
            return ((Microsoft.Win32.RegistryKey)a).GetValue((string)o);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object ConcatPaths(object a, object o)
        {
            // Plain concatenation. Any separator must come from the inputs themselves.
            return string.Concat((string)a, (string)o);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void CloseKey(object a)
        {
            ((Microsoft.Win32.RegistryKey)a).Close();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static int GetSubKeyCount(object a)
        {
            // This is re-read on each loop test in CollectSearchPaths.
            return ((Microsoft.Win32.RegistryKey)a).SubKeyCount;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object ConcatRegistryPath(object a, object o, object s, object v)
        {
            return string.Concat((string)a, (string)o, (string)s, (string)v);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetAssetProperty(object a, object o)
        {
            // Looks up an asset property by its name rather than by position.
            return ((Autodesk.Revit.DB.Visual.AssetProperties)a)[(string)o];
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetStringValue(object a)
        {
            return ((Autodesk.Revit.DB.Visual.AssetPropertyString)a).Value;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetRecordTexturePath(object a, object o)
        {
            ((MaterialData.MaterialRecord)a).TexturePath = (string)o;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetRecordTexturePath(object a)
        {
            return ((MaterialData.MaterialRecord)a).TexturePath;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetFileNameOnly(object a)
        {
            return System.IO.Path.GetFileName((string)a);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object ReplaceText(object a, object o, object s)
        {
            return ((string)a).Replace((string)o, (string)s);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetRecordTag(object a, object o)
        {
            ((MaterialData.MaterialRecord)a).Tag = (string)o;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static Autodesk.Revit.DB.Visual.AssetPropertyType GetPropertyType(object a)
        {
            return ((Autodesk.Revit.DB.Visual.AssetProperty)a).Type;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetPropertyAt(object a, int o)
        {
            // Looks up a property by index, valid from 0 up to Size minus 1.
            return ((Autodesk.Revit.DB.Visual.AssetProperties)a)[o];
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static int GetPropertyCount(object a)
        {
            // This is the upper bound for the index loops in FindAsset and FindProperty.
            return ((Autodesk.Revit.DB.Visual.AssetProperties)a).Size;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetPropertyName(object a)
        {
            return ((Autodesk.Revit.DB.Visual.AssetProperty)a).Name;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static int IndexOfText(object a, object o, System.StringComparison s)
        {
            // Returns -1 when the text is absent, so the caller's >= 0 test means contains.
            return ((string)a).IndexOf((string)o, s);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetConnectedAt(object a, int o)
        {
            // Index must be below NumberOfConnectedProperties, which FindAsset's loop ensures.
            return ((Autodesk.Revit.DB.Visual.AssetProperty)a).GetConnectedProperty(o);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static int GetConnectedCount(object a)
        {
            return ((Autodesk.Revit.DB.Visual.AssetProperty)a).NumberOfConnectedProperties;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object ConcatPathParts(object a, object o, object s)
        {
            return string.Concat((string)a, (string)o, (string)s);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool FileExists(object a)
        {
            // Returns false, rather than throwing, for null, empty or invalid paths and for
            // directories.
            return System.IO.File.Exists((string)a);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool MoveNextItem(object a)
        {
            // Takes the non-generic interface, which the generic enumerator also implements.
            return ((System.Collections.IEnumerator)a).MoveNext();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void DisposeEnumerator(object a)
        {
            ((System.IDisposable)a).Dispose();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static int GetStringLength(object a)
        {
            // Throws on null input, since the cast gives null and Length is then read.
            return ((string)a).Length;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static int IndexOfChar(object a, char o)
        {
            // Returns the position of the first match, or -1 when the character is absent.
            return ((string)a).IndexOf(o);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object RemoveFrom(object a, int o)
        {
            // Drops every character from the index to the end of the string.
            return ((string)a).Remove(o);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsRootedPath(object a)
        {
            // True for paths that start with a drive or a separator, even if relative to a drive.
            return System.IO.Path.IsPathRooted((string)a);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool AreEqualStrings(object a, object o)
        {
            // String == compares ordinally and case-sensitively, and two nulls compare equal.
            return (string)a == (string)o;
        }
    }
}
