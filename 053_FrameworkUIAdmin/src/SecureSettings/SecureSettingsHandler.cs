using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Microsoft.Win32;

namespace Framework.UI.Admin.SecureSettings
{
    /// <summary>
    /// Provides functionality to read and write secure settings.
    /// </summary>
    public static class SecureSettingsHandler
    {
        private static readonly string SELROTO_KEY = "Selroto";
        private static readonly string COMMON_PATH = "selroto";
        private static readonly string VERSION_KEY = "Version";
        private static readonly string LAUNCH_KEY = "launch_key";
        private static readonly string LAUNCH_GUID = "launch_guid";
        /// <summary>
        /// Resolves to "selroto\\launcher_settings.xml"; with the doubled backslash escape this is
        /// a literal double separator, which Windows path handling treats as one.
        /// </summary>
        private static readonly string LAUNCHER_SETTINGS = $"{COMMON_PATH}\\\\launcher_settings.xml";

        /// <summary>
        /// Attempts to load secure settings from a specified file path and validate the signature registry entry.
        /// </summary>
        /// <param name="xml">
        /// When this method returns, contains the xml contents of a file at the path or null if it doesn't exist.
        /// </param>
        /// <returns>
        /// True if the file exists and the file can be read and the signature appears to be valid, false otherwise.
        /// </returns>
        public static bool TryLoadAndValidateSecureSettings(out string xml)
        {
            xml = null;
            try
            {
                var filePath = GetSecureSettingsFilePath();
                if (!File.Exists(filePath))
                {
                    return false;
                }

                // Read the xml from the file and check if the data contained within still matches with
                // a signature generated at the time of writing that data. This is used to check for
                // tampering of the file after the data is initially saved.
                xml = File.ReadAllText(filePath);
                // Validation runs before the deserialization check, so a signature mismatch still
                // returns false even when the XML itself is well formed.
                var isValid = TryValidateSettings(xml);

                // Efficiently check if an object can be deserialized from the xml data
                XmlUtil<SecureSettings>.Deserialize(xml, new[] { typeof(SecureSettings) });

                return isValid;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Attempts to write secure settings with an attached signature and update the signature registry entries.
        /// </summary>
        /// <param name="settings">The SecureSettings object to write to a file.</param>
        /// <returns>True if the file could be created, the data serialized into the file, the signature generated
        /// and the signature registry key updated. False if any of those operation are unsuccessful and the original
        /// secure settings file remains untouched.</returns>
        public static bool TrySaveSecureSettings(SecureSettings settings)
        {
            try
            {
                var xml = XmlUtil<SecureSettings>.Serialize(settings, new[] { typeof(SecureSettings) });
                // The file is written before the signature is stored, and the previous contents
                // are put back when signing or the registry write fails, so the stored signature
                // keeps matching the data on disk.
                var filePath = GetSecureSettingsFilePath();
                var previous = File.Exists(filePath) ? File.ReadAllBytes(filePath) : null;
                File.WriteAllText(filePath, xml);
                if (!TryWriteSettingsAndInstallCertificate(xml))
                {
                    if (previous != null)
                    {
                        File.WriteAllBytes(filePath, previous);
                    }
                    else
                    {
                        File.Delete(filePath);
                    }

                    return false;
                }

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Get the file path of the secure settings file.
        /// </summary>
        /// <returns>The file path of the secure settings file.</returns>
        private static string GetSecureSettingsFilePath()
        {
            var commonAppDataFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            var commonAppDataSubfolder = Path.Combine(commonAppDataFolderPath, COMMON_PATH);
            if (!Directory.Exists(commonAppDataSubfolder))
            {
                // Creating the folder here means even a read attempt creates the selroto folder
                // under common application data.
                Directory.CreateDirectory(commonAppDataSubfolder);
            }

            return Path.Combine(commonAppDataFolderPath, LAUNCHER_SETTINGS);
        }

        /// <summary>
        /// Attempts to open or create a Registry key.
        /// </summary>
        /// <param name="writable">True if the key should be writable, false otherwise.</param>
        /// <param name="key">
        /// When this method returns, contains the RegistryKey object if the operation is successful or null.
        /// </param>
        /// <returns>True if the operation is successful, false otherwise.</returns>
        private static bool TryGetRegistryKey(bool writable, out RegistryKey? key)
        {
            key = null;
            try
            {
                // HKLM is opened for writing when writable is true, so saving needs administrative
                // rights; without them this throws and the method returns false.
                key = Registry.LocalMachine.OpenSubKey("Software", writable);
                if (writable)
                {
                    // CreateSubKey makes the key if absent; its returned handle is not kept, and
                    // the key is reopened below with the requested access.
                    key.CreateSubKey(SELROTO_KEY);
                }

                key = key.OpenSubKey(SELROTO_KEY, writable);
                if (writable)
                {
                    key.CreateSubKey(VERSION_KEY);
                }

                // On a read, a missing Selroto or Version key makes OpenSubKey return null, which
                // can end here with key null yet true returned; callers therefore also check key
                // for null.
                key = key.OpenSubKey(VERSION_KEY, writable);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Searches the local machine certificate store for the first certificate with a subject name
        /// matching the specified certificate ID.
        /// </summary>
        /// <param name="certificateId">The unique identifier of the certificate to search for.</param>
        /// <returns>
        /// An <see cref="X509Certificate2"/> object representing the certificate if found; otherwise, <c>null</c>.
        /// </returns>
        private static X509Certificate2? ReadCertificate(Guid certificateId)
        {
            using var store = new X509Store(StoreName.My, StoreLocation.LocalMachine);
            store.Open(OpenFlags.ReadOnly);
            // FindBySubjectName matches substrings, so a certificate whose subject merely contains
            // this GUID text can also be returned; the first match wins.
            return store.Certificates
                .Find(X509FindType.FindBySubjectName, $"{certificateId}", false)
                .FirstOrDefault();
        }

        /// <summary>
        /// Validates the settings by verifying the stored signature against the provided settings using RSA encryption.
        /// </summary>
        /// <param name="settings">The settings to validate.</param>
        /// <returns>True if the settings are valid, false otherwise.</returns>
        private static bool TryValidateSettings(string settings)
        {
            try
            {
                // Retrieve the launch key and certificate from the registry
                RegistryKey key;
                if (!TryGetRegistryKey(false, out key) || key == null)
                {
                    return false;
                }

                var launchKey = key.GetValue(LAUNCH_KEY) as string;
                // A missing or non-GUID launch_guid value throws inside Guid.Parse and is reported
                // as invalid through the catch.
                var certificate = ReadCertificate(Guid.Parse(key.GetValue(LAUNCH_GUID) as string));
                if (certificate == null)
                {
                    return false;
                }

                // Convert the settings and launch key to byte arrays
                var bytes = Encoding.UTF8.GetBytes(settings);
                var base64 = Convert.FromBase64String(launchKey);

                // Get the public key from the certificate and verify the data using RSA
                var rsaPublicKey = certificate.GetRSAPublicKey();
                // Verification covers the exact UTF-8 bytes of the file text, so any change,
                // including whitespace or line endings, invalidates it.
                return rsaPublicKey.VerifyData(bytes, base64, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Attempts to write the specified settings to a registry and add a certificate to the certificate store.
        /// </summary>
        /// <param name="settings">The settings to write.</param>
        /// <returns>True if the settings were written and the certificate was added successfully, false otherwise.</returns>
        private static bool TryWriteSettingsAndInstallCertificate(string settings)
        {
            try
            {
                // Generate a unique identifier and convert the settings to a byte array
                var uid = Guid.NewGuid();
                var bytes = Encoding.UTF8.GetBytes(settings);

                // Sign the data and generate a public certificate
                var (signed, certificate) = SignDataAndGeneratePublicCertificate($"{uid}", bytes);
                // The signature is stored as Base64 because the registry value is a string;
                // TryValidateSettings decodes it with Convert.FromBase64String.
                var base64 = Convert.ToBase64String(signed);

                // Open the registry key for writing and open the certificate store
                RegistryKey registry;
                if (!TryGetRegistryKey(true, out registry) || registry == null)
                {
                    return false;
                }

                using var store = new X509Store(StoreName.My, StoreLocation.LocalMachine);
                store.Open(OpenFlags.ReadWrite);

                // Remove any existing certificate with the same subject name
                if (Guid.TryParse(registry.GetValue(LAUNCH_GUID)?.ToString(), out var gid))
                {
                    var found = store.Certificates
                    .Find(X509FindType.FindBySubjectName, $"{gid}", false)
                    .FirstOrDefault();
                    if (found != null)
                    {
                        store.Remove(found);
                    }
                }

                // Write the launch settings to the registry and add the certificate to the store
                registry.SetValue(LAUNCH_KEY, base64);
                // The Guid is boxed and stored via ToString, in the form Guid.Parse reads back.
                registry.SetValue(LAUNCH_GUID, uid);
                store.Add(certificate);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Signs the provided data using a generated RSA key and creates a self-signed X.509 certificate for signature verification.
        /// </summary>
        /// <param name="certificateId">The unique identifier to be included in the certificate's subject name.</param>
        /// <param name="payload">The data to be signed, represented as a read-only span of bytes.</param>
        /// <returns>
        /// A tuple containing the signed data as a byte array and the corresponding X.509 certificate (without the private key) for verification.
        /// </returns>
        private static (byte[], X509Certificate2) SignDataAndGeneratePublicCertificate(string certificateId, ReadOnlySpan<byte> payload)
        {
            // Generate a random RSA key pair
            using var rsa = RSA.Create();

            // Create a certificate request with the specified parameters
            var request = new CertificateRequest(
                    "cn=" + certificateId,
                    rsa,
                    HashAlgorithmName.SHA256,
                    RSASignaturePadding.Pkcs1
                );
            // Marks the certificate as a CA with no path-length constraint; the final true makes
            // the extension critical.
            request.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
            request.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.DigitalSignature, true));

            // Create a self-signed certificate with a start date of yesterday and an end date 999 years from now
            var startTime = DateTime.UtcNow.AddDays(-1);
            // Starting one day back keeps the certificate valid despite clock skew; for example,
            // creation at noon UTC makes it valid from noon the previous day until 999 years after
            // that.
            var endTime = startTime.AddYears(999);
            var newCertificate = request.CreateSelfSigned(startTime, endTime);

            // Get our newly created internal private key and sign the load
            using var key = newCertificate.GetRSAPrivateKey();
            // Signs with PKCS#1 v1.5 and SHA-256, the same parameters TryValidateSettings verifies
            // with; changing one side breaks every stored signature.
            var signed = key.SignData(payload, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);

            // Return the signed data and a new instance of the certificate, omitting the private key
            return (signed, new X509Certificate2(newCertificate.Export(X509ContentType.Cert)));
        }
    }
}
