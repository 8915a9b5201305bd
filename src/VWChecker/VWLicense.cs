/*
 * Decides whether the product may run. It reads a stored license or trial record, compares it with
 * values taken from this machine's device id, and uses message boxes to steer the user toward
 * activation or purchase. The two-argument License call creates one shared instance that holds the
 * application and product names plus three device fields split off in the constructor; later
 * checks reach it through License(). checkProductLicense runs IsLicense, which sets the license
 * type and days left, and then acts on them. ActivateLicense queries a web endpoint and writes a
 * full, batch or trial record through LicenseStorage.
 */
using System;
using System.Linq;
using System.Text;
using System.Management;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Windows.Forms;

using VMCommon;
using System.Net;
using System.Runtime.CompilerServices;

namespace VWChecker
{
    public class VWLicense
    {
        /// <summary>
        /// Trial length used when a new trial record is written; IsLicense and ActivateLicense
        /// overwrite it with the length read from a stored or downloaded record.
        /// </summary>
        int trialDays = 15; //number of trial days
        string appName; //application name
        string prodName; //product name
        string prodVersion; //product version
        string thumbprint; //thumbprint
        string publicKey; //pubkey
        string privateKey; //privkey
        /// <summary>
        /// Goes negative once a trial has run out; No_of_days_left clamps it for callers.
        /// </summary>
        int daysLeft;//number of left days
        string appProductName;
        bool fromBatch;
        /// <summary>
        /// Set by IsLicense, CheckLicense and ActivateLicense; normalCheck branches on it only
        /// after calling IsLicense, because before that it still holds Unknown.
        /// </summary>
        licenseType LicenseIsFor;
        /// <summary>
        /// The two-argument License call creates this once, and every later call returns the same
        /// object whatever arguments it is given.
        /// </summary>
        static VWLicense licenseInstance;

        /// <summary>
        /// The same seed is used in the constructor, VerifyOnlineLicense and ActivateLicense, so
        /// all three work from one device id.
        /// </summary>
        const string DeviceIdSeed = "<device-id-seed>";
        /// <summary>
        /// Serves both as the cipher key and as the separator that splits the device string into
        /// thumbprint, public key and private key.
        /// </summary>
        const string DeviceKey = "<device-key>";
        /// <summary>
        /// Like DeviceKey, each of these keys is both the cipher key and the field separator for
        /// its own record: StoredLicenseKey for the saved license, TrialDataKey for the trial date
        /// and length, and LicenseDataKey for the downloaded license fields.
        /// </summary>
        const string StoredLicenseKey = "<stored-license-key>";
        const string TrialDataKey = "<trial-data-key>";
        const string LicenseDataKey = "<license-data-key>";

        public static StringBuilder logStringBuilder;

        #region public propery

        public bool FromBatch
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return fromBatch;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                fromBatch = value;
            }
        }

        public string ApplicationProductName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return appProductName;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                appProductName = value;
            }
        }

        /// <summary>
        /// Reports an expired trial as 0; for example, a daysLeft of -4 is returned as 0.
        /// </summary>
        public int No_of_days_left
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (daysLeft > 0)
                    return daysLeft;
                else
                    return 0;
            }
        }
        public string AppliactionName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return appName;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                appName = value;
            }
        }
        public string ProductName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return prodName;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                prodName = value;
            }
        }
        public string ProductVersion
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return prodVersion;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                prodVersion = value;
            }
        }
        /// <summary>
        /// Read-only, so only the check and activation methods can change the type.
        /// </summary>
        public licenseType LicenseType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return LicenseIsFor;
            }
        }

        #endregion public properties

        #region Constructor & Singleton

        [MethodImpl(MethodImplOptions.NoInlining)]
        static VWLicense()
        {
            logStringBuilder = new StringBuilder();
            licenseInstance = null;
        }

        /// <summary>
        /// Private, so instances come only from License(applicationName, productName). Any
        /// exception is swallowed, for example a device string that splits into fewer than three
        /// parts. The fields then keep whatever was set before the throw, and the three device
        /// fields stay null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private VWLicense(string applicationName, string productName)
        {
            try
            {
                appName = applicationName;
                prodName = productName;
                // Same backslash-joined form that the other methods build as the lookup key for
                // storage and for server requests.
                appProductName = applicationName + "\\" + productName;
                prodVersion = AppVersions.getVersion(applicationName + "\\" + productName);
                // The three parts kept here are the reference values that ValidateDeviceId
                // compares a stored record against.
                string[] splitKeys = VMStringCipher.Decrypt(VMDeviceId.getDeviceId(DeviceIdSeed), DeviceKey).Split(new string[] { DeviceKey }, StringSplitOptions.None);

                thumbprint = splitKeys[0];//thumbprint
                publicKey = splitKeys[1];//pubkey
                privateKey = splitKeys[2];//privkey
                LicenseIsFor = licenseType.Unknown;
                FromBatch = false;
            }
            catch
            {

            }
        }

        /// <summary>
        /// Arguments matter only on the first call; after that a different application or product
        /// name is ignored and the existing instance is returned.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static VWLicense License(string applicationName, string productName)
        {
            if (licenseInstance == null)
            {
                licenseInstance = new VWLicense(applicationName, productName);
                return licenseInstance;
            }
            else
            {
                return licenseInstance;
            }
        }

        /// <summary>
        /// Returns null until the two-argument overload has run; the instance methods call this, so
        /// they depend on that order.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static VWLicense License()
        {
            return licenseInstance;
        }

        #endregion

        #region Check & Validation

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool checkProductLicense()
        {
            return normalCheck();
        }


        /// <summary>
        /// Returns false only when the server reply equals the failure text, after showing a
        /// message and the purchase prompt. A full license skips the check entirely, and a failed
        /// ping or any exception passes with true. For example, on an offline machine whose ping
        /// reply is not Success the method returns true without contacting the server.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool VerifyOnlineLicense()
        {
            licenseType lt = License().LicenseType;
            try
            {
                if (lt != licenseType.Full)
                {
                    Ping pingSender = new Ping();
                    // The host can be overridden through the environment variable; otherwise a
                    // fixed default is pinged.
                    string host = Environment.GetEnvironmentVariable("VW_ONLINE_CHECK_HOST") ?? "8.8.8.8";
                    byte[] buffer = new byte[32];
                    int timeout = 1000;
                    PingOptions pingOptions = new PingOptions();

                    PingReply reply = pingSender.Send(host, timeout, buffer, pingOptions);
                    if (reply.Status != IPStatus.Success) return true;

                    WebClient wb = new WebClient();
                    string product = License().AppliactionName + "\\" + License().ProductName;
                    // Sends the same decoded device string the constructor split, so the server
                    // receives all three device fields in one value.
                    string p = VMStringCipher.Decrypt(VMDeviceId.getDeviceId(DeviceIdSeed), DeviceKey);
                    string dat = wb.DownloadString(
                        "https://license.vendor.example/check?product=" + product + "&license=" + lt + "&deviceId=" + p);

                    if (dat.Equals("Software Update Failed!", StringComparison.OrdinalIgnoreCase))
                    {
                        MessageBox.Show("Update Failed. Error: Please contact support@vendor.example", "Failed");
                        showPurchaseMessage();
                        return false;
                    }
                }

            }
            catch
            {
            }

            return true;
        }

        /// <summary>
        /// Calls IsLicense first because it sets the LicenseType and daysLeft that the branches
        /// read. A trial with time left passes, full and batch licenses pass silently, and every
        /// other outcome shows a message box and fails. Example: with daysLeft 2 the two-day
        /// warning appears, then the purchase prompt, and the method returns true.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        bool normalCheck()
        {
            try
            {
                if (License().IsLicense())
                {
                    if (License().LicenseType == licenseType.Trial)
                    {
                        int daysRemaining = License().No_of_days_left;
                        if (daysRemaining == 3)
                        {
                            MessageBox.Show("Your trial subscription will expire in 3 days. Kindly purchase the full version.", "Trial Version", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        }
                        else if (daysRemaining == 2)
                        {
                            MessageBox.Show("Your trial subscription will expire in 2 days. Kindly purchase the full version.", "Trial Version", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        }
                        else if (daysRemaining == 1)
                        {
                            MessageBox.Show("Your trial subscription will expire in 1 day. Kindly purchase the full version.", "Trial Version", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        }

                        // Adds the purchase prompt after the day warnings for any remainder below
                        // 4.
                        if (daysRemaining < 4)
                        {
                            showPurchaseMessage();
                        }
                        return true;
                    }
                    else if (License().LicenseType == licenseType.Full || License().LicenseType == licenseType.Batch)
                    {
                        return true;
                    }
                    else
                    {
                        MessageBox.Show("Please try to update your license online! Turn on your internet before opening Arvr Checker in this computer.", "License");
                        return false;
                    }
                }
                else
                {
                    // In the trial path IsLicense returns false only when daysLeft is 0 or less,
                    // so this branch is the expired-trial case.
                    if (License().LicenseType == licenseType.Trial)
                    {
                        MessageBox.Show("Your trial subscription is expired. Kindly purchase the full version. After purchase. please update your key to unlock the full version", "Trial Version", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        showPurchaseMessage();
                        return false;
                    }
                    else if (License().LicenseType == licenseType.Full || License().LicenseType == licenseType.Batch)
                    {
                        // Reached, for example, when the stored record names Full or Batch but its
                        // application or product field differs from this instance's.
                        MessageBox.Show("Your subscription is full, kindly update your Arvr checker after every 4 months.", "License");
                        return false;
                    }
                    else
                    {
                        MessageBox.Show("Please try to update your license online! Turn on your internet before opening Arvr Checker in this computer.", "No License");
                        return false;
                    }
                }
            }
            catch
            {
            }

            // Exceptions from IsLicense or from the message boxes end here as a failed check.
            return false;
        }

        /// <summary>
        /// On a yes answer, picks a download page by comparing ApplicationProductName with fixed
        /// names. Two of the names open nothing, and any name that matches none of them opens a
        /// general page. A failure to start the browser is swallowed separately in each branch, and
        /// any other exception is swallowed by the outer catch.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void showPurchaseMessage()
        {
            try
            {
                string applicationName = VWLicense.License().ApplicationProductName;

                if (MessageBox.Show("Your license key has expired, wish to extend subscription  for free?", "License Expired", MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    if (applicationName == "Britezo VisualWarehouse as Revit Plugin")
                    {
                        try
                        {
                            System.Diagnostics.Process.Start("https://downloads.vendor.example/revit-plugin");
                        }
                        catch { }
                    }
                    else if (applicationName == "Britezo VisualWarehouse as Standalone Viewer")
                    {
                    }
                    else if (applicationName == "Britezo VisualWarehouse as AutoCAD Plugin")
                    {
                        try
                        {
                            System.Diagnostics.Process.Start("https://downloads.vendor.example/autocad-plugin");
                        }
                        catch { }
                    }
                    else if (applicationName == "Britezo VisualWarehouse as Navisworks Plugin")
                    {
                        try
                        {
                            System.Diagnostics.Process.Start("https://downloads.vendor.example/navisworks-plugin");
                        }
                        catch { }
                    }
                    else if (applicationName == "Britezo VisualWarehouse as Private Cloud Checklist")
                    {
                        try
                        {
                            System.Diagnostics.Process.Start("https://downloads.vendor.example/cloud-checklist");
                        }
                        catch { }
                    }
                    else if (applicationName == "Britezo VisualWarehouse as Batch Processor")
                    {
                    }
                    else if (applicationName == "Britezo VisualWarehouse as Private Cloud Scanner")
                    {
                        try
                        {
                            System.Diagnostics.Process.Start("https://downloads.vendor.example/cloud-scanner");
                        }
                        catch { }
                    }
                    else
                    {
                        try
                        {
                            System.Diagnostics.Process.Start("https://downloads.vendor.example/visualwarehouse");
                        }
                        catch { }
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Looks for a stored license first and falls back to the trial record only when none is
        /// found, creating that record on first run. It sets LicenseType and daysLeft as side
        /// effects and returns false on any exception.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsLicense()
        {
            string[] days;
            try
            {
                // ReadRegistryKeyForCurrentUser is called twice, once to test and once to use the
                // value. Because it returns the text Exception rather than null when its lookup
                // throws, that case takes this branch, not the trial branch.
                if (ReadRegistryKeyForCurrentUser() != null)
                {
                    #region key exist

                    // The stored record splits on StoredLicenseKey into a device part and a
                    // license part, which parse checks in that order. ActivateLicense builds the
                    // record in the same layout from deviceId and the downloaded data.
                    string[] storedParts = VMStringCipher.Decrypt(ReadRegistryKeyForCurrentUser(), StoredLicenseKey).Split(new string[] { StoredLicenseKey }, StringSplitOptions.None);
                    return parse(storedParts);

                    #endregion
                }
                else
                {
                    #region key not exist

                    LicenseStorage objKeyMgmt = new LicenseStorage();
                    // The trial record is keyed by a name derived from the same application and
                    // product string that ActivateLicense uses when it writes a Limited trial.
                    string regKey = CommonFiles.productNameForReg.getstring(License().AppliactionName + "\\" + License().ProductName);
                    string trialData = objKeyMgmt.rDORQgWHU(regKey);

                    if (trialData != null)
                    {
                        days = VMStringCipher.Decrypt(trialData, TrialDataKey).Split(new string[] { TrialDataKey }, StringSplitOptions.None);
                        // Convert.ToDateTime parses using the current culture, matching the
                        // now.ToString() text written when the record was created.
                        DateTime firstRun = Convert.ToDateTime(days[0]);
                        TimeSpan used = DateTime.Now - firstRun;
                        // Convert.ToInt32 rounds the fractional day count to the nearest integer,
                        // with halves going to even. Example: a first run 10.6 days ago with a
                        // length of 15 gives 11 days used and 4 left.
                        int usedDays = Convert.ToInt32(used.TotalDays);
                        trialDays = Convert.ToInt32(days[1]);
                        daysLeft = trialDays - usedDays;
                        LicenseIsFor = licenseType.Trial;
                        // Even when no days remain the type stays Trial, which lets normalCheck
                        // choose the expired-trial message.
                        return daysLeft > 0;
                    }
                    else
                    {
                        //no license key found, first run: create the trial key
                        DateTime now = DateTime.Now;
                        // Written in the same layout that is read back above: date, TrialDataKey,
                        // then length.
                        string newTrial = now.ToString() + TrialDataKey + trialDays;
                        objKeyMgmt.xpcIEFct5(regKey, VMStringCipher.Encrypt(newTrial, TrialDataKey));
                        daysLeft = trialDays;
                        LicenseIsFor = licenseType.Trial;
                        return true;
                    }

                    #endregion
                }
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Looks up the stored license string for this application and product through
        /// LicenseStorage, falling back to the literal text Exception when the lookup throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        string ReadRegistryKeyForCurrentUser()
        {
            try
            {
                string errkey = License().AppliactionName + "\\" + License().ProductName;
                string returnn = new LicenseStorage().T7WKsIkX9(errkey);
                return returnn;
            }
            catch
            {
                return "Exception";
            }
        }


        /// <summary>
        /// Short-circuits, so CheckLicense, which sets LicenseType, runs only when the device part
        /// matches. An array with fewer than two parts throws, and IsLicense turns that into false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        bool parse(string[] str)
        {
            return ((ValidateDeviceId(str[0])) && (CheckLicense(str[1])));
        }



        /// <summary>
        /// Accepts the stored device part only when its thumbprint, public key and private key, in
        /// that order, all equal the values the constructor split from this machine's device id.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ValidateDeviceId(string deviceInfo)
        {
            string[] strSplit = VMStringCipher.Decrypt(deviceInfo, DeviceKey).Split(new string[] { DeviceKey }, StringSplitOptions.None);
            if (strSplit[0] == thumbprint)
            {
                if (strSplit[1] == publicKey)
                {
                    return strSplit[2] == privateKey;
                }
            }
            return false;
        }

        /// <summary>
        /// Decoded fields are application, product and type, with type at index 2, the same index
        /// ExtractLicenseType reads. The type is set before the name checks, so a record for
        /// another product still changes LicenseType. Example: fields for this application, a
        /// different product and Full set the type to Full but return false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        bool CheckLicense(string strLicense)
        {
            string[] strs = VMStringCipher.Decrypt(strLicense, LicenseDataKey).Split(new string[] { LicenseDataKey }, StringSplitOptions.None);
            string strPlainString = strs[2];

            #region licenseType
            if (strPlainString == "Full")
            {
                LicenseIsFor = VWLicense.licenseType.Full;
            }
            else if (strPlainString == "Batch")
            {
                LicenseIsFor = VWLicense.licenseType.Batch;
            }
            else
            {
                LicenseIsFor = VWLicense.licenseType.Unknown;
            }
            #endregion

            if (strs[0] == appName)
            {
                if (strs[1] == prodName)
                {
                    return strs[2] == "Full" || strs[2] == "Batch";
                }
            }
            return false;
        }

        #endregion

        /// <summary>
        /// Sends the key, the product string and the decoded device string to the activation
        /// endpoint, then acts on the reply. A reply containing ] and longer than 29 characters is
        /// split on ]]], and the part after the first separator is treated as license data. Shorter
        /// replies, the fixed error texts and anything else show a message and return false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ActivateLicense(string licenseKey)//when user try full version, this function get triggered
        {
            try
            {
                string deviceId = VMDeviceId.getDeviceId(DeviceIdSeed);
                string p = VMStringCipher.Decrypt(deviceId, DeviceKey);
                string product = License().AppliactionName + "\\" + License().ProductName;
                string url = "https://license.vendor.example/activate?product=" + product + "&licensekey=" + licenseKey + "&deviceId=" + p;
                string dat = new WebClient().DownloadString(url);
                if (dat.Contains("]"))
                {
                    if (dat.Length <= 29)
                    {
                        MessageBox.Show("Your subscription is full, kindly update your Arvr checker after every 4 months.", "License" + dat);
                        return false;
                    }

                    string[] splitData = dat.Split(new string[] { "]]]" }, StringSplitOptions.None);
                    dat = splitData[1];

                    string s = ExtractLicenseType(dat);
                    // The raw device id is stored alongside the license data, so IsLicense can
                    // later check it with ValidateDeviceId after splitting on StoredLicenseKey.
                    string str = VMStringCipher.Encrypt(deviceId + StoredLicenseKey + dat, StoredLicenseKey);
                    LicenseStorage objKeyMgmt = new LicenseStorage();

                    // A Limited license writes a fresh trial record starting now, using the length
                    // from field 3 of the data, and saves no license record. IsLicense reads that
                    // trial record only when no stored license exists.
                    if (s == VWLicense.licenseType.Limited.ToString())
                    {
                        trialDays = 0;
                        string regKey = CommonFiles.productNameForReg.getstring(product);
                        trialDays = Convert.ToInt32(ExtractTrialDays(dat));
                        DateTime now = DateTime.Now;
                        string trialData = now.ToString() + TrialDataKey + trialDays;
                        objKeyMgmt.xpcIEFct5(regKey, VMStringCipher.Encrypt(trialData, TrialDataKey));
                        LicenseIsFor = licenseType.Trial;
                        return true;
                    }
                    else if (s == VWLicense.licenseType.Full.ToString())
                    {
                        // The result of saving through LicenseStorage becomes the activation
                        // result; Batch below takes the same path.
                        return objKeyMgmt.iIRSyGloQ(str, product);
                    }
                    else if (s == VWLicense.licenseType.Batch.ToString())
                    {
                        return objKeyMgmt.iIRSyGloQ(str, product);
                    }
                    else
                    {
                        return false;
                    }
                }
                else if (dat == "Tkeyneeded")
                {
                    MessageBox.Show("Your subscription is full, kindly update your Arvr checker after every 4 months.", "Invalid Key");
                    return false;
                }
                else if (dat == "Software Update Failed!")
                {
                    MessageBox.Show("Your subscription is full, kindly update your Arvr checker after every 4 months.", "Server Issue");
                    return false;
                }
                else
                {
                    MessageBox.Show("Your subscription is full, kindly update your Arvr checker after every 4 months.", "License" + dat);
                    return false;
                }
            }

            catch
            {
                return false;
            }
        }
        #region helper
        /// <summary>
        /// Field 2 of the decoded license data is the type name, which ActivateLicense compares
        /// with licenseType member names.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string ExtractLicenseType(string o)
        {
            return VMStringCipher.Decrypt(o, LicenseDataKey).Split(new string[] { LicenseDataKey }, StringSplitOptions.None)[2];
        }
        /// <summary>
        /// Field 3 is the trial length in days; ActivateLicense reads it only for Limited licenses.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string ExtractTrialDays(string o)
        {
            return VMStringCipher.Decrypt(o, LicenseDataKey).Split(new string[] { LicenseDataKey }, StringSplitOptions.None)[3];
        }
        #endregion helper
        #region fields

        /// <summary>
        /// Member names double as the text of the type field in downloaded license data and are
        /// compared through ToString, so renaming a member changes which replies ActivateLicense
        /// accepts.
        /// </summary>
        public enum licenseType
        {
            Unknown,            //not licensed
            Trial,              //trial license
            Full,               //full license - good for 1 per computer
            Batch,              //batch license - good for batch process
            Limited,            //limited license
            Viewer,             //viewer license
        }

        #endregion
    }
}
