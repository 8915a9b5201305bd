/*
 * Exercises VWLicense and its registry-backed storage under HKCU\Software\VWChecker. The
 * constructor snapshots whatever values that key holds. Each test then wipes the key through
 * FreshUser to start as a new user. Dispose deletes what the test stored and writes the snapshot
 * back with each value's original kind. xUnit creates a new instance for each test and disposes it
 * afterwards, so every test is wrapped this way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using CommonFiles;
using Microsoft.Win32;
using VMCommon;
using VWChecker;
using Xunit;

namespace Revit_ARVR.Tests
{
    public class LicenseTests : IDisposable
    {
        // The product as App.OnStartup names it, and the trial record's separator in VWLicense.
        const string AppProduct = "REVIT_VR_AR_CONVERTER\\RVTARVR21";
        const string TrialDataKey = "<trial-data-key>";
        const string KeyPath = @"Software\VWChecker";

        // The user's own licence records, kept before a test changes them; null when there were none.
        readonly Dictionary<string, Tuple<object, RegistryValueKind>> kept;

        public LicenseTests()
        {
            // OpenSubKey returns null when the key does not exist, so kept stays null.
            // DoNotExpandEnvironmentNames keeps expandable strings unexpanded, so Dispose writes
            // them back unchanged.
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(KeyPath))
                kept = key?.GetValueNames().ToDictionary(name => name,
                    name => Tuple.Create(key.GetValue(name, null, RegistryValueOptions.DoNotExpandEnvironmentNames), key.GetValueKind(name)));
        }

        static VWLicense FreshUser()
        {
            // With false as its second argument, DeleteSubKeyTree does not throw when the key is
            // already absent.
            Registry.CurrentUser.DeleteSubKeyTree(KeyPath, false);
            return VWLicense.License("REVIT_VR_AR_CONVERTER", "RVTARVR21");
        }

        // The records these tests store would fail the add-in's next start: they go, and the user's
        // come back as they were.
        public void Dispose()
        {
            Registry.CurrentUser.DeleteSubKeyTree(KeyPath, false);
            if (kept == null)
                return;
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(KeyPath))
                foreach (var value in kept)
                    key.SetValue(value.Key, value.Value.Item1, value.Value.Item2);
        }

        [Fact]
        public void NewUser_GetsTheTrialWithAllItsDaysAndPassesTheExportChecks()
        {
            VWLicense license = FreshUser();
            Environment.SetEnvironmentVariable("VW_ONLINE_CHECK_HOST", "127.0.0.1");

            // IsLicense creates the trial; were its days left wrong, checkProductLicense would show
            // the purchase message box and hang the run.
            Assert.True(license.IsLicense());
            Assert.Equal(VWLicense.licenseType.Trial, license.LicenseType);
            Assert.Equal(15, license.No_of_days_left);
            // A trial record must now be stored under the name getstring gives for AppProduct,
            // which is "NULL", as the last test shows.
            Assert.NotNull(new LicenseStorage().rDORQgWHU(productNameForReg.getstring(AppProduct)));

            Assert.True(license.checkProductLicense());
            Assert.True(license.VerifyOnlineLicense());
            // The number of days is unchanged after both checks.
            Assert.Equal(15, license.No_of_days_left);
        }

        [Fact]
        public void IsLicense_FailsForATrialPastItsDaysAndForAStoredLicenceThatDoesNotDecrypt()
        {
            VWLicense license = FreshUser();
            string started = DateTime.Now.AddDays(-20).ToString();
            // The record is the start date, the separator and the day count, encrypted with the
            // separator as key. A start 20 days ago with 15 days allowed is past its end.
            new LicenseStorage().xpcIEFct5(productNameForReg.getstring(AppProduct), VMStringCipher.Encrypt(started + TrialDataKey + 15, TrialDataKey));
            Assert.False(license.IsLicense());

            // A record stored through iIRSyGloQ that is not cipher text must make IsLicense return
            // false.
            new LicenseStorage().iIRSyGloQ("not a licence", AppProduct);
            Assert.False(license.IsLicense());
        }

        [Fact]
        public void ActivateLicense_RefusesAnyKeyHereAndStoresNothing()
        {
            VWLicense license = FreshUser();

            Assert.False(license.ActivateLicense("AAAA-BBBB-CCCC-DDDD"));
            // T7WKsIkX9 returns null for AppProduct after the refusal, so nothing was written.
            Assert.Null(new LicenseStorage().T7WKsIkX9(AppProduct));
        }

        [Fact]
        public void Cipher_DecryptsWithItsKeyOnly()
        {
            string encrypted = VMStringCipher.Encrypt("2026-12-13" + TrialDataKey + 15, "key one");

            Assert.Equal("2026-12-13" + TrialDataKey + 15, VMStringCipher.Decrypt(encrypted, "key one"));
            // A different key makes Decrypt throw CryptographicException rather than return other
            // text.
            Assert.Throws<CryptographicException>(() => VMStringCipher.Decrypt(encrypted, "key two"));
        }

        [Fact]
        public void ProductNameForReg_GivesTheListedFileOrNULL()
        {
            // Listed names map to a file name, and any other name, AppProduct included, gives the
            // literal string "NULL".
            Assert.Equal("VWPublisher.exe", productNameForReg.getstring("visualise html"));
            Assert.Equal("NULL", productNameForReg.getstring(AppProduct));
        }
    }
}
