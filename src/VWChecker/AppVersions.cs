/*
 * Maps a product name to a version string by checking it against a fixed series of string-table
 * entries fetched through LookupString. It returns the entry paired with the first match, or a
 * fallback entry when none match. The comparison is exact ordinal equality through AreEqual, so
 * case and whitespace must match. getVersion is static and does not run the warm-up routine; only
 * constructing an instance does.
 */
namespace VWChecker
{
    using VMCommon;
    using System.Management;
    using System.Windows.Forms;

    public class AppVersions
    {
        public static string getVersion(string productName)
        {

            string version;
            // Branches are tested top to bottom and the first equal entry wins. Several products
            // share one version entry: 134 is returned for five names, and 60, 586 and 754 for two
            // each. Editing a shared entry therefore changes every product that points at it.
            if (AreEqual(productName, LookupString(16)))
            {
                version = (string)LookupString(60);
            }
            else if (AreEqual(productName, LookupString(88)))
            {
                version = (string)LookupString(134);
            }
            else if (AreEqual(productName, LookupString(162)))
            {
                version = (string)LookupString(212);
            }
            else if (AreEqual(productName, LookupString(240)))
            {
                version = (string)LookupString(284);
            }
            else if (AreEqual(productName, LookupString(316)))
            {
                version = (string)LookupString(360);
            }
            else if (AreEqual(productName, LookupString(392)))
            {
                version = (string)LookupString(60);
            }
            else if (AreEqual(productName, LookupString(444)))
            {
                version = (string)LookupString(502);
            }
            else if (AreEqual(productName, LookupString(534)))
            {
                version = (string)LookupString(586);
            }
            else if (AreEqual(productName, LookupString(614)))
            {
                version = (string)LookupString(684);
            }
            else if (AreEqual(productName, LookupString(712)))
            {
                version = (string)LookupString(754);
            }
            else if (AreEqual(productName, LookupString(782)))
            {
                version = (string)LookupString(754);
            }
            else if (AreEqual(productName, LookupString(830)))
            {
                version = (string)LookupString(134);
            }
            else if (AreEqual(productName, LookupString(872)))
            {
                version = (string)LookupString(134);
            }
            else if (AreEqual(productName, LookupString(896)))
            {
                version = (string)LookupString(586);
            }
            else if (AreEqual(productName, LookupString(942)))
            {
                version = (string)LookupString(134);
            }
            else if (AreEqual(productName, LookupString(978)))
            {
                version = (string)LookupString(134);
            }
            else
            {
                // Reached when nothing matched, including a null productName, which == treats as
                // unequal to any non-null entry.
                version = (string)LookupString(1024);
            }
            return version;
        }

        public AppVersions()
        {
            // Each construction repeats the shared warm-up call.
            InitRuntimeState();
        }

        internal static object LookupString(int key)
        {
            return Localization.StringTable.GetString(key);
        }

        internal static bool AreEqual(object left, object right)
        {
            // Casting both sides to string makes == compare string contents rather than object
            // references; a non-string argument throws InvalidCastException.
            return (string)left == (string)right;
        }

        internal static void InitRuntimeState()
        {
            Bootstrap.InitGate.WarmUp();
        }
    }

}
