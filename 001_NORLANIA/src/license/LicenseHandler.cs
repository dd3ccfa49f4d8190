using System;
using System.Linq;
using System.Management;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace NORLANIA.license
{
    /// <summary>
    /// Reads licence files (base64 of an XML-signed LicenseEntity) and builds the machine UID a
    /// Single licence is issued for. Licences are only read here, never made.
    /// </summary>
    public static class LicenseHandler
    {
        public static string GenerateUID(string appName)
        {
            string hardware = read_wmi("Win32_Processor", "ProcessorId") + read_wmi("Win32_BaseBoard", "SerialNumber");

            // Where WMI is missing (Mono), the MAC addresses of the network adapters stand in.
            if (string.IsNullOrWhiteSpace(hardware))
            {
                hardware = string.Join("", NetworkInterface.GetAllNetworkInterfaces()
                    .Where(nic => nic.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                    .Select(nic => nic.GetPhysicalAddress().ToString())
                    .Where(mac => mac.Length > 0).Distinct().OrderBy(mac => mac, StringComparer.Ordinal));
            }

            using (SHA256 sha = SHA256.Create())
            {
                byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(appName + "|" + hardware));
                return BitConverter.ToString(hash, 0, 16).Replace("-", "");
            }
        }

        private static string read_wmi(string wmiClass, string property)
        {
            try
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT " + property + " FROM " + wmiClass))
                {
                    return string.Join("", searcher.Get().Cast<ManagementBaseObject>().Select(obj => obj[property]?.ToString().Trim()));
                }
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// A licence whose text cannot be read or whose signature does not verify against the
        /// certificate's public key is INVALID and gives null; otherwise the status is the one
        /// DoExtraValidation gives.
        /// </summary>
        public static LicenseEntity ParseLicenseFromBASE64String(Type licenseObjType, string licenseString, byte[] certPubKeyData, out LicenseStatus status, out string validationMsg)
        {
            status = LicenseStatus.INVALID;
            validationMsg = "The license is invalid.";
            try
            {
                XmlDocument doc = new XmlDocument { PreserveWhitespace = true };
                doc.LoadXml(Encoding.UTF8.GetString(Convert.FromBase64String(licenseString.Trim())));

                XmlNodeList signatures = doc.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl);
                if (signatures.Count != 1)
                {
                    return null;
                }
                SignedXml signedXml = new SignedXml(doc);
                signedXml.LoadXml((XmlElement)signatures[0]);

                // The one reference must be the whole document, so no part of the licence is left unsigned.
                X509Certificate2 certificate = new X509Certificate2(certPubKeyData);
                if (signedXml.SignedInfo.References.Count != 1 || ((Reference)signedXml.SignedInfo.References[0]).Uri != ""
                    || !signedXml.CheckSignature(certificate.PublicKey.Key))
                {
                    return null;
                }

                doc.DocumentElement.RemoveChild(signatures[0]);
                LicenseEntity license = (LicenseEntity)new XmlSerializer(licenseObjType).Deserialize(new XmlNodeReader(doc));
                status = license.DoExtraValidation(out validationMsg);
                return license;
            }
            catch (Exception e)
            {
                validationMsg = e.Message;
                return null;
            }
        }
    }
}
