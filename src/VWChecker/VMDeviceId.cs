/*
 * Builds a machine identifier from a BIOS serial and a processor ID, both read through WMI, and a
 * value read from the local-machine registry. The three parts are joined with one table string,
 * and the result is encrypted with that same string as the key. Callers must pass a specific table
 * entry as a gate value or they get null. The joined text is cached in the static ldcode field,
 * which the static constructor starts empty, so once it is non-empty later calls skip the hardware
 * reads and only re-encrypt. Each reader catches its own failures and substitutes a fixed table
 * string, so a failing source alters the identifier instead of aborting it.
 */
namespace VWChecker
{
    using VMCommon;
    using System;
    using System.Management;
    using Microsoft.Win32;

    public class VMDeviceId
    {
        /// <summary>
        /// Cache of the unencrypted joined parts, shared by every caller in the process.
        /// </summary>
        private static string ldcode;
        public static string getDeviceId(string uniqueconstant)
        {

            // Any other value, including null, returns null before the cache is read or filled.
            if (IsNotEqual(uniqueconstant, LookupString(1050)))
            {
                return null;
            }

            // If the joined text ever came out empty, the sources would be queried again on the
            // next call.
            if (IsNullOrEmptyString(ldcode))
            {
                // The order is serial, separator, processor ID, separator, registry value.
                // Changing the order or the separator entry changes every identifier produced.
                ldcode = (string)ConcatStrings(new string[]
                {
                    (string)GetBiosSerial(),
                    (string)LookupString(1126), (string)GetProcessorId(),
                    (string)LookupString(1126), (string)GetRegistryValue()
                });
            }
            // Encryption runs on every call, using the separator entry as the key.
            return (string)EncryptString(ldcode, LookupString(1126));

        }
        /// <summary>
        /// Enumerates instances of the named WMI class and returns the string form of the property
        /// from the first instance that reads without throwing. An instance whose property is
        /// absent, or null so that ToString throws, is skipped. For example, if the first instance
        /// fails and the second yields "X", the result is "X". It returns "" when there are no
        /// instances or all of them fail.
        /// </summary>
        private static string QueryFirstProperty(object className, object propertyName)
        {

            string result;
            ManagementObjectCollection.ManagementObjectEnumerator enumerator;
            result = "";
            enumerator = (ManagementObjectCollection.ManagementObjectEnumerator)GetCollectionEnumerator(GetManagementInstances(new ManagementClass((string)className)));
            try
            {
                while (MoveNextItem(enumerator))
                {
                    ManagementObject item = (ManagementObject)GetCurrentObject(enumerator);
                    if (IsStringEqual(result, ""))
                    {
                        try
                        {

                            result = GetPropertyValue(item, propertyName).ToString();
                            // Leaving at the first success keeps the earliest readable instance's
                            // value.
                            break;
                        }
                        catch
                        {

                        }
                    }
                }
            }
            finally
            {
                // Running in finally releases the WMI enumerator even when enumeration itself
                // throws.
                if (enumerator != null)
                {
                    DisposeObject(enumerator);
                }
            }
            return result;
        }
        private static string ReadBiosSerial()
        {

            try
            {

                string serial = (string)QueryWmi(LookupString(1170), LookupString(1204));
                if (IsStringEqual(serial, ""))
                {
                    // A second property of the same class is tried only when the first produced an
                    // empty string.
                    serial = (string)QueryWmi(LookupString(1170), LookupString(1224));
                }
                return serial;
            }
            catch
            {

                // Any exception from either query, such as a failure creating or listing the
                // class, yields this fixed entry.
                return (string)LookupString(1250);
            }
        }
        private static string ReadProcessorId()
        {

            try
            {

                return (string)QueryWmi(LookupString(1282), LookupString(1316));
            }
            catch
            {

                // Any WMI failure gives a fixed entry so the identifier can still be built.
                return (string)LookupString(1344);
            }
        }
        private static string ReadRegistryValue()
        {

            RegistryKey baseKey64, baseKey32;
            try
            {

                string registryValue = string.Empty;
                // This checks the OS bitness, not the process bitness. On a 64-bit OS the 64-bit
                // view is opened explicitly, so even a 32-bit process reads the native key rather
                // than the redirected one.
                if (Is64BitOs())
                {

                    baseKey64 = (RegistryKey)OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
                    {

                        // A missing subkey makes OpenSubKey return null, so the next call throws
                        // and the catch returns the fallback entry. A missing value instead
                        // returns the default passed as the third argument.
                        object subKey64 = OpenSubKey2(baseKey64, LookupString(1394), RegistryKeyPermissionCheck.ReadSubTree);
                        registryValue = (string)GetKeyValue(subKey64, LookupString(1460), LookupString(1486));
                        CloseKey(subKey64);
                        CloseKey(baseKey64);
                        DisposeKey(subKey64);
                    }
                    DisposeKey(baseKey64);
                    return registryValue;
                }
                // Same lookup on the 32-bit view, used only when the OS is not 64-bit.
                baseKey32 = (RegistryKey)OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
                {

                    object subKey32 = OpenSubKey2(baseKey32, LookupString(1394), RegistryKeyPermissionCheck.ReadSubTree);
                    registryValue = (string)GetKeyValue(subKey32, LookupString(1460), LookupString(1486));
                    CloseKey(subKey32);
                    CloseKey(baseKey32);
                    DisposeKey(subKey32);
                }
                DisposeKey(baseKey32);
                return registryValue;
            }
            catch
            {

                return (string)LookupString(1504);
            }
        }
        public VMDeviceId()
        {

            // All members are static; an instance only triggers the warm-up.
            PrepareRuntime();
        }
        static VMDeviceId()
        {

            // Runs before the first static member is used, so warm-up precedes every device-ID
            // read.
            PrepareRuntime();
            ldcode = string.Empty;
        }
        internal static object LookupString(int key)
        {

            return Localization.StringTable.GetString(key);
        }
        internal static bool IsNotEqual(object left, object right)
        {

            // The string casts make this a content comparison; a null argument compares unequal to
            // any non-null string.
            return (string)left != (string)right;
        }
        internal static bool IsNullOrEmptyString(object value)
        {

            return string.IsNullOrEmpty((string)value);
        }
        internal static object GetBiosSerial()
        {

            return ReadBiosSerial();
        }
        internal static object GetProcessorId()
        {

            return ReadProcessorId();
        }
        internal static object GetRegistryValue()
        {

            return ReadRegistryValue();
        }
        internal static object ConcatStrings(object parts)
        {

            // string.Concat treats null elements as empty strings, so a null part adds nothing
            // rather than throwing.
            return string.Concat((string[])parts);
        }
        internal static object EncryptString(object text, object key)
        {

            return VMCommon.VMStringCipher.Encrypt((string)text, (string)key);
        }
        internal static object GetManagementInstances(object managementClass)
        {

            return ((ManagementClass)managementClass).GetInstances();
        }
        internal static object GetCollectionEnumerator(object collection)
        {

            return ((ManagementObjectCollection)collection).GetEnumerator();
        }
        internal static object GetCurrentObject(object enumerator)
        {

            return ((ManagementObjectCollection.ManagementObjectEnumerator)enumerator).Current;
        }
        internal static object GetPropertyValue(object managementObject, object propertyName)
        {

            // The ManagementBaseObject indexer throws when the class has no such property, which
            // the caller's inner catch absorbs.
            return ((ManagementBaseObject)managementObject)[(string)propertyName];
        }
        internal static bool IsStringEqual(object left, object right)
        {

            return (string)left == (string)right;
        }
        internal static bool MoveNextItem(object enumerator)
        {

            return ((ManagementObjectCollection.ManagementObjectEnumerator)enumerator).MoveNext();
        }
        internal static void DisposeObject(object disposable)
        {

            ((IDisposable)disposable).Dispose();
        }
        internal static object QueryWmi(object className, object propertyName)
        {

            return QueryFirstProperty(className, propertyName);
        }
        internal static bool Is64BitOs()
        {

            return Environment.Is64BitOperatingSystem;
        }
        internal static object OpenBaseKey(RegistryHive hive, RegistryView view)
        {

            return Microsoft.Win32.RegistryKey.OpenBaseKey(hive, view);
        }
        internal static object OpenSubKey2(object key, object name, RegistryKeyPermissionCheck permissionCheck)
        {

            return ((Microsoft.Win32.RegistryKey)key).OpenSubKey((string)name, permissionCheck);
        }
        internal static object GetKeyValue(object key, object name, object defaultValue)
        {

            return ((Microsoft.Win32.RegistryKey)key).GetValue((string)name, defaultValue);
        }
        internal static void CloseKey(object key)
        {

            ((Microsoft.Win32.RegistryKey)key).Close();
        }
        internal static void DisposeKey(object key)
        {

            ((Microsoft.Win32.RegistryKey)key).Dispose();
        }
        internal static void PrepareRuntime()
        {

            Bootstrap.InitGate.WarmUp();
        }
    }
}
