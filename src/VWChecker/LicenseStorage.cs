using Microsoft.Win32;

namespace VWChecker
{
    /// <summary>
    /// Keeps the licence records in the current user's registry, one value each under the
    /// product's own key.
    /// </summary>
    public class LicenseStorage
    {
        const string RegistryPath = @"Software\VWChecker";

        /// <summary>
        /// The stored licence for "application\product", or null when there is none.
        /// </summary>
        public string T7WKsIkX9(string appProduct)
        {
            return Read(appProduct);
        }

        public bool iIRSyGloQ(string license, string appProduct)
        {
            return Write(appProduct, license);
        }

        /// <summary>
        /// The trial record stored under regKey, or null when there is none.
        /// </summary>
        public string rDORQgWHU(string regKey)
        {
            return Read(regKey);
        }

        public bool xpcIEFct5(string regKey, string record)
        {
            return Write(regKey, record);
        }

        static string Read(string name)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(RegistryPath))
                return key == null ? null : key.GetValue(name) as string;
        }

        static bool Write(string name, string value)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(RegistryPath))
                key.SetValue(name, value);
            return true;
        }
    }
}
