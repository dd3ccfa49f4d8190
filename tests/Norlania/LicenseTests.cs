using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Xml;
using NORLANIA.license;
using Xunit;

namespace Tests.Norlania
{
    // The licence check: a licence file is read against the embedded certificate, whose private key
    // exists nowhere, so every licence is refused and the program runs at level None.
    public class LicenseTests : IDisposable
    {
        /// <summary>
        /// A Volume licence ignores the UID, and this expiration lies far ahead, so only the
        /// signature can make it invalid.
        /// </summary>
        private const string LicenceXml = "<LicenseEntity><UID>X</UID><Type>Volume</Type><Level>Developer</Level>" +
            "<Expiration>2999-01-01T00:00:00</Expiration></LicenseEntity>";
        /// <summary>
        /// The Signature element is present but empty, leaving nothing to verify.
        /// </summary>
        private const string LicenceXmlWithEmptySignature = "<LicenseEntity><Type>Volume</Type><Level>Developer</Level>" +
            "<Signature xmlns=\"http://www.w3.org/2000/09/xmldsig#\" /></LicenseEntity>";

        private static byte[] Certificate()
        {
            using (Stream stream = typeof(LicenseHandler).Assembly.GetManifestResourceStream("NORLANIA.license.certificate.crt"))
            using (MemoryStream memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                return memory.ToArray();
            }
        }

        private static LicenseStatus Parse(string licence, out LicenseEntity entity)
        {
            entity = LicenseHandler.ParseLicenseFromBASE64String(typeof(LicenseEntity), licence, Certificate(), out LicenseStatus status, out string _);
            return status;
        }

        private static string Base64(string text) => Convert.ToBase64String(Encoding.UTF8.GetBytes(text));

        /// <summary>
        /// SetLicenseLevel changes static state shared by every test. Each test therefore ends at
        /// level None, so the next one starts from a known state.
        /// </summary>
        public void Dispose() => SettingsManager.SetLicenseLevel(LicenceLevel.None);

        [Fact]
        public void LicenceSignedWithAnotherKeyIsInvalid()
        {
            // Without the private key, no test can build a licence that this certificate accepts.
            Assert.False(new X509Certificate2(Certificate()).HasPrivateKey);

            XmlDocument doc = new XmlDocument { PreserveWhitespace = true };
            doc.LoadXml(LicenceXml);
            // A new 1024-bit key gives a well-formed signature that still fails against the
            // certificate's public key.
            using (RSACryptoServiceProvider key = new RSACryptoServiceProvider(1024))
            {
                SignedXml signed = new SignedXml(doc) { SigningKey = key };
                Reference reference = new Reference("");
                // The enveloped transform leaves the Signature element out of the digest, so the
                // element can be appended to the signed document afterwards.
                reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
                signed.AddReference(reference);
                signed.ComputeSignature();
                doc.DocumentElement.AppendChild(doc.ImportNode(signed.GetXml(), true));
            }

            Assert.Equal(LicenseStatus.INVALID, Parse(Base64(doc.OuterXml), out LicenseEntity entity));
            Assert.Null(entity);
        }

        /// <summary>
        /// Every case must give INVALID with a null entity rather than throw: text that is not
        /// base64, truncated XML, a licence without a signature, and one with an empty signature.
        /// </summary>
        [Theory]
        [InlineData("not base64 at all!", false)]
        [InlineData("<LicenseEntity><UID>", true)]
        [InlineData(LicenceXml, true)]
        [InlineData(LicenceXmlWithEmptySignature, true)]
        public void BrokenOrUnsignedLicenceIsInvalid(string licence, bool encode)
        {
            Assert.Equal(LicenseStatus.INVALID, Parse(encode ? Base64(licence) : licence, out LicenseEntity entity));
            Assert.Null(entity);
        }

        [Fact]
        public void MachineUIDIsStableAndDependsOnTheApplicationName()
        {
            // The same name must give the same UID on every call, since a Single licence is
            // checked against it.
            string uid = LicenseHandler.GenerateUID("NORLANIA_MSW2_Zennebex");
            Assert.Equal(uid, LicenseHandler.GenerateUID("NORLANIA_MSW2_Zennebex"));
            Assert.NotEqual(uid, LicenseHandler.GenerateUID("other application"));
        }

        [Fact]
        public void ExpiredLicenceIsInvalidEvenOnThisMachine()
        {
            LicenseEntity licence = new LicenseEntity { Type = LicenseType.Volume, ExpirationDate = DateTime.Now.AddDays(-1) };
            Assert.Equal(LicenseStatus.INVALID, licence.DoExtraValidation(out string message));
            Assert.Contains("expired", message);
        }

        [Fact]
        public void OnlyASingleLicenceIsTiedToItsMachine()
        {
            DateTime future = DateTime.Now.AddDays(30);
            LicenseEntity single = new LicenseEntity { Type = LicenseType.Single, ExpirationDate = future, UID = "another machine" };
            Assert.Equal(LicenseStatus.INVALID, single.DoExtraValidation(out string message));
            Assert.Contains("not for this computer", message);

            // A Single licence becomes valid once its UID equals this machine's UID for its own
            // AppName.
            single.UID = LicenseHandler.GenerateUID(single.AppName);
            Assert.Equal(LicenseStatus.VALID, single.DoExtraValidation(out _));

            LicenseEntity volume = new LicenseEntity { Type = LicenseType.Volume, ExpirationDate = future, UID = "another machine" };
            Assert.Equal(LicenseStatus.VALID, volume.DoExtraValidation(out _));
        }

        // Each level enables what the level below enables, and more.
        [Theory]
        [InlineData(LicenceLevel.None, 0, LicenceLevel.None)]
        [InlineData(LicenceLevel.Organization, 6, LicenceLevel.None)]
        [InlineData(LicenceLevel.Service, 8, LicenceLevel.Organization)]
        [InlineData(LicenceLevel.Developer, 20, LicenceLevel.Service)]
        public void FeatureTableAtEachLevel(LicenceLevel level, int enabled, LicenceLevel below)
        {
            // The features enabled one level down are collected first, and each must still be
            // enabled at this level.
            SettingsManager.SetLicenseLevel(below);
            var belowEnabled = SettingsManager.IsSettingEnabled.Where(s => s.Value).Select(s => s.Key).ToList();

            SettingsManager.SetLicenseLevel(level);
            // The table always holds all 20 features. A level only switches them on or off.
            Assert.Equal(20, SettingsManager.IsSettingEnabled.Count);
            Assert.Equal(enabled, SettingsManager.IsSettingEnabled.Count(s => s.Value));
            Assert.All(belowEnabled, feature => Assert.True(SettingsManager.IsSettingEnabled[feature]));
        }

        [Fact]
        public void UnknownLevelThrowsAndKeepsTheFeatures()
        {
            SettingsManager.SetLicenseLevel(LicenceLevel.Organization);
            // An undefined level throws and leaves the previous level's features in place, so
            // DARK_MODE stays enabled.
            Assert.Throws<ArgumentException>(() => SettingsManager.SetLicenseLevel((LicenceLevel)150));
            Assert.True(SettingsManager.IsSettingEnabled[LicensedSettings.DARK_MODE]);
        }
    }
}
