/*
 * Builds an encrypted fingerprint of the machine from WMI data, and reads fields back out of
 * encrypted license strings. GetMachineInfoString collects computer and product properties as
 * Key=Value lines, encrypts them with RC2 and returns Base64. GetKeyFromSystemInfo and
 * GetMachineInfo undo that encoding. Every license reader goes through GetLicenseString, which
 * decrypts, reverses and, for the signed form, decrypts again and checks an RSA signature,
 * yielding a '|'-separated text. Each accessor then picks a field by its 0-based index, and
 * GetLicenseValidUntil prefers the LicenseData from GetLicenseData over the plain expiry field.
 */
using TorveNor.ProjectConversion;
using TorveNor.Utilities.Data;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Management;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace TorveNor.Utilities
{
    public static class LicenseUtilities
    {
        // This is the key created when a license is requested.
        public static string GetMachineInfoString()
        {
            // Each property is written as a Name=Value line so that
            // StringUtils.KeyValueStringToDictionary can split the decrypted text back into a
            // dictionary, as GetKeyFromSystemInfo does to read the UUID.
            StringBuilder sb = new StringBuilder();

            ConnectionOptions options = new ConnectionOptions();

            string path = "root\\cimv2";

            // All WMI queries run against the local root\cimv2 namespace with default connection
            // options.
            ManagementScope scope = new ManagementScope(path, options);


            ObjectQuery query = new ObjectQuery("select * from Win32_NetworkAdapterConfiguration where IPEnabled='TRUE'");
            ManagementObjectSearcher searcher = new ManagementObjectSearcher(scope, query);

            ManagementObjectCollection collection = searcher.Get();

            string uuid = "PRODUCT UUID NOT FOUND";

            query = new ObjectQuery("select * from Win32_ComputerSystem");

            searcher = new ManagementObjectSearcher(scope, query);

            collection = searcher.Get();

            // A null WMI property casts to a null string, and AppendLine then writes only the line
            // break, leaving a line such as "Domain=" with an empty value.
            foreach (ManagementObject mo in collection)
            {
                sb.Append("Name=");
                sb.AppendLine((string)mo["Name"]);
                sb.Append("Caption=");
                sb.AppendLine((string)mo["Caption"]);
                sb.Append("Domain=");
                sb.AppendLine((string)mo["Domain"]);
                sb.Append("Manufacturer=");
                sb.AppendLine((string)mo["Manufacturer"]);
                sb.Append("Model=");
                sb.AppendLine((string)mo["Model"]);
                sb.Append("Status=");
                sb.AppendLine((string)mo["Status"]);
                sb.Append("Workgroup=");
                sb.AppendLine((string)mo["Workgroup"]);
                sb.Append("System Type=");
                sb.AppendLine((string)mo["SystemType"]);
            }


            query = new ObjectQuery("select * from Win32_ComputerSystemProduct");

            searcher = new ManagementObjectSearcher(scope, query);

            collection = searcher.Get();

            // The UUID line is the one GetKeyFromSystemInfo reads back. If this query returns no
            // rows, no UUID line is written, and the dictionary lookup there throws
            // KeyNotFoundException.
            foreach (ManagementObject mo in collection)
            {
                uuid = ((string)mo["UUID"]);
                sb.AppendLine("UUID=" + uuid);
                sb.Append("Vendor=");
                sb.AppendLine((string)mo["Vendor"]);
                sb.Append("Version=");
                sb.AppendLine((string)mo["Version"]);
                sb.Append("SKU Number=");
                sb.AppendLine((string)mo["SKUNumber"]);
                sb.Append("Identifying Number=");
                sb.AppendLine((string)mo["IdentifyingNumber"]);
            }

            // ProcessorCount counts logical processors, so hyper-threading shows here as a higher
            // count.
            sb.Append("Cores=");
            sb.AppendLine(Environment.ProcessorCount.ToString());

            sb.ToString();

            // The Probabilistic scheme and RC2 must match the decryption in GetKeyFromSystemInfo
            // and GetMachineInfo; otherwise the returned Base64 key cannot be read back.
            EncryptionHelper helper = new EncryptionHelper(EncryptionScheme.Probabilistic);

            byte[] encrypted = helper.DefaultEncryptString(sb.ToString(), SymetricalCryptographyTypes.RC2);

            string retStr = Convert.ToBase64String(encrypted);
            return retStr;
        }


        /// <summary>
        /// Decodes a key produced by GetMachineInfoString and returns only its UUID value. Invalid
        /// Base64 throws FormatException, which is not caught here.
        /// </summary>
        public static string GetKeyFromSystemInfo(string systemInfo)
        {
            byte[] bytes = Convert.FromBase64String(systemInfo);
            EncryptionHelper helper = new EncryptionHelper(EncryptionScheme.Probabilistic);
            string retStr = helper.DefaultDecryptString(bytes, SymetricalCryptographyTypes.RC2);

            Dictionary<string, string> keyValues = StringUtils.KeyValueStringToDictionary(retStr);
            return keyValues["UUID"];
        }

        /// <summary>
        /// Uses LicenseData.ExpirationDate when field 5 holds structured data. Otherwise it falls
        /// back to field 2 of the pipe text, read first as DateTime ticks and then as a date
        /// string.
        /// </summary>
        public static DateTime? GetLicenseValidUntil(string license)
        {   
                LicenseData licenseData = GetLicenseData(license);

                if (licenseData != null)
                {
                    return licenseData.ExpirationDate;
                }
                else
                {
                    string liceseStr=  GetLicenseString(license);

                    // Fields are 0-based and the text starts with '|', so "|a|b|c" splits into "",
                    // "a", "b" and "c", and index 2 picks "b".
                    string validUntilStr = liceseStr.Split('|')[2];

                    long ticks = 0;

                    DateTime validUntil = DateTime.MinValue;
                    if (long.TryParse(validUntilStr, out ticks))
                    {
                        validUntil = new DateTime(ticks);
                    }
                    else
                    {
                        validUntil = TryMultipleDateFormats(validUntilStr);
                    }

                    // Any date within a year of DateTime.MaxValue counts as no expiration. For
                    // example, a license that stores DateTime.MaxValue.Ticks yields null.
                    if (validUntil > DateTime.MaxValue.Subtract(TimeSpan.FromDays(365)))
                        return null; // no expiration
                    return validUntil;
                }
        }

        /// <summary>
        /// Decodes the same way as GetKeyFromSystemInfo, but returns the whole decrypted Key=Value
        /// text instead of one value.
        /// </summary>
        internal static string GetMachineInfo(string machineKey)
        {
            byte[] bytes = Convert.FromBase64String(machineKey);
            EncryptionHelper helper = new EncryptionHelper(EncryptionScheme.Probabilistic);
            string result = helper.DefaultDecryptString(bytes, SymetricalCryptographyTypes.RC2);

            return result;
        }

        /// <summary>
        /// Tries the current culture first, then dd/MM/yyyy and then dd-MM-yyyy with the invariant
        /// culture. If all three fail, the FormatException from the last ParseExact propagates to
        /// GetLicenseValidUntil.
        /// </summary>
        private static DateTime TryMultipleDateFormats(string dateString)
        {
            try
            {
                // try to convert the date with current culture settings
                return DateTime.Parse(dateString);
            }
            catch
            {
                // use invariant culture settings in the format dd/MM/yyyy, then dd-MM-yyyy
                try
                {
                    return DateTime.ParseExact(dateString, "dd/MM/yyyy", CultureInfo.InvariantCulture);
                }
                catch
                {
                    return DateTime.ParseExact(dateString, "dd-MM-yyyy", CultureInfo.InvariantCulture);
                } 
            }
        }

        /// <summary>
        /// Returns field 1 of the decoded text. For the marker form rebuilt in GetLicenseString,
        /// that field is always empty.
        /// </summary>
        public static string GetUUID(string license)
        {
            string licenseStr = GetLicenseString(license);

            return licenseStr.Split('|')[1];
        }

        private static string GetLicenseString(string license)
        {
            try
            {
                byte[] licenseBytes = Convert.FromBase64String(license);

                EncryptionHelper encHelper = new EncryptionHelper(EncryptionScheme.Probabilistic);

                string licenseText = encHelper.DefaultDecryptString(licenseBytes, SymetricalCryptographyTypes.RC2);

                // The RC2 plaintext is stored reversed. Reversed back, it is either a marker-ended
                // pipe text or a second Base64 payload.
                char[] reverseChars = licenseText.ToCharArray();

                Array.Reverse(reverseChars);

                string reverse = new string(reverseChars);

                // Text ending in "RIAL" carries UTF-8 custom data as Base64 in field 5. It is
                // rebuilt as "|||||data|", which splits into seven pieces, so GetLicenseData finds
                // the data at index 5, while fields 1 to 4 stay empty.
                if (reverse.EndsWith("RIAL"))
                {
                    string customLicenseText = reverse.Split('|')[5];
                    return string.Format("|||||{0}|", Encoding.UTF8.GetString(Convert.FromBase64String(customLicenseText)));
                }
                
                // Otherwise the reversed text is itself Base64 for a TripleDES-encrypted inner
                // text, which must pass the signature check before it is returned.
                licenseBytes = Convert.FromBase64String(reverse);
                string licTextResult = encHelper.DefaultDecryptString(licenseBytes, SymetricalCryptographyTypes.TripleDES);

                ValidateLicTextSignature(licTextResult);
                return licTextResult;
            }
            catch (Exception)
            {
                // Any failure in Base64 decoding, decryption or signature validation ends here
                // with an empty string. That string splits into a single empty piece, so the
                // accessors that check the piece count return null.
                return string.Empty;
            }
        }

        /// <summary>
        /// Verifies an RSA SHA-1 signature against the public key of an embedded certificate. The
        /// signed part runs from index 2 up to the last '|' and is hashed as UTF-16 bytes, and the
        /// Base64 signature follows that '|'. For "XYabc|SIG", stripIndex is 5, the signed part is
        /// "abc" and "SIG" is the signature. A mismatch throws, and GetLicenseString turns that
        /// into an empty result.
        /// </summary>
        private static void ValidateLicTextSignature(string licTextResult)
        {
            X509Certificate2 cert = new X509Certificate2(EmbeddedResourceHelper.LoadBytesFromResource("TorveNor.Utilities.Decisions.cer"));
            RSACryptoServiceProvider csp = (RSACryptoServiceProvider)cert.PublicKey.Key;
            SHA1Managed sha1 = new SHA1Managed();
            UnicodeEncoding encoding = new UnicodeEncoding();

            int stripIndex = licTextResult.LastIndexOf("|");

            string licData = licTextResult.Substring(2, stripIndex - 2);
            byte[] originalData = Convert.FromBase64String(licTextResult.Substring(stripIndex + 1));

            byte[] data = encoding.GetBytes(licData);
            byte[] hash = sha1.ComputeHash(data);
            if (csp.VerifyHash(hash, CryptoConfig.MapNameToOID("SHA1"), originalData))
            {
                // all good!
            }
            else
            {
                throw new Exception("License Data is not valid.");
            }
        }

        /// <summary>
        /// Requires at least five pieces. For example, "|u|d|A,B|x" has five pieces and yields
        /// ["A","B"]. With fewer pieces, or an empty field 3, it returns null.
        /// </summary>
        internal static string[] GetAllowedModulesOldStyle(string licenseText)
        {
            string licenseStr = GetLicenseString(licenseText);

            string[] pieces = licenseStr.Split('|');

            if (pieces.Length > 4)
            {
                string modules = pieces[3];

                if (!string.IsNullOrEmpty(modules))
                {
                    return modules.Split(',');
                }
            }

            return null;
        }

        /// <summary>
        /// Returns field 4, or null when there are fewer than five pieces.
        /// </summary>
        internal static string GetCustomLicenseText(string licenseText)
        {
            string licenseStr = GetLicenseString(licenseText);

            string[] pieces = licenseStr.Split('|');

            if (pieces.Length > 4)
            {
                return pieces[4];
            }

            return null;
        }

        /// <summary>
        /// Requires at least six pieces; otherwise it returns null, which sends
        /// GetLicenseValidUntil to the plain expiry field. Field 5 is DataContract XML, and
        /// malformed XML throws a serialization exception that is not caught here.
        /// </summary>
        internal static LicenseData GetLicenseData(string licenseText)
        {
            string licenseStr = GetLicenseString(licenseText);

            string[] pieces = licenseStr.Split('|');

            if (pieces.Length > 5)
            {
                string licenseData = pieces[5];

                using (Stream stream = new MemoryStream())
                {
                    byte[] data = Encoding.UTF8.GetBytes(licenseData);
                    stream.Write(data, 0, data.Length);
                    // Rewinding is required because Write leaves the position at the end, and
                    // ReadObject would then find no data.
                    stream.Position = 0;


                    DataContractSerializer dcs = new DataContractSerializer(typeof (LicenseData));
                    return (LicenseData) dcs.ReadObject(stream);
                }
            }

            return null;
        }
    }
}
