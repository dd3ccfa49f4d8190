/*
 * Holds the fields of a license that are read from XML, plus AppName, which is kept out of
 * serialization and feeds the machine UID check. DoExtraValidation rejects an expired license
 * first. For a Single license it then compares UID with the UID that LicenseHandler generates for
 * AppName. Any other outcome is VALID, with validationMsg left empty.
 */
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Xml.Serialization;

namespace NORLANIA.license
{
    public class LicenseEntity
    {
        [XmlIgnore]
        public string AppName { get; protected set; } = "NORLANIA_MSW2_Zennebex";

        public LicenseEntity()
        {
        }

        #region Serializable elements

        [XmlElement("UID")]
        public string UID { get; set; }

        [XmlElement("UUID")]
        public string UUID { get; set; }

        [XmlElement("Type")]
        public LicenseType Type { get; set; }

        [XmlElement("CreateDateTime")]
        public DateTime CreateDateTime { get; set; }

        [XmlElement("Level")]
        public LicenceLevel Level { get; set; }

        [XmlElement("Expiration")]
        public DateTime ExpirationDate { get; set; }

        [XmlElement("Nickname")]
        public string Nickname { get; set; }

        #endregion

        public LicenseStatus DoExtraValidation(out string validationMsg)
        {
            validationMsg = String.Empty;
            // Verify license expiration date
            if (ExpirationDate < DateTime.Now)
            {
                validationMsg = "The license has expired.";
                return LicenseStatus.INVALID;
            }

            // For single type license we should verify for the same machine.
            if (Type == LicenseType.Single)
            {
                if (UID != LicenseHandler.GenerateUID(AppName))
                {
                    validationMsg = "The license is not for this computer.";
                    return LicenseStatus.INVALID;
                }
            }

            return LicenseStatus.VALID;
        }
    }
}
