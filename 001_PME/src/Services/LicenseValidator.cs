/*
 * Accepts a license only when it has a signature, its product and license type match fixed values
 * exactly, and its RSA signature over the signing payload verifies against the embedded public
 * key. Every failure returns false instead of throwing, including exceptions from key import,
 * Base64 decoding or verification.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using PME.Models;

namespace PME.Services;

public class LicenseValidator
{
    /// <summary>
    /// Only a public key is embedded, so this class can verify signatures but cannot create them.
    /// </summary>
    private const string PublicKeyPem =
        "-----BEGIN PUBLIC KEY-----\r\n" +
        "MIIBojANBgkqhkiG9w0BAQEFAAOCAY8AMIIBigKCAYEAxHyvCltefptcUYy/ITm7\r\n" +
        "wuIsP9fkVlW4RrIbTZeZ+f7VpkSd8jKluCeI2bUm+9w2oJtUvKZ9TwOm9ZycBzxh\r\n" +
        "6bzsAey//kCflw58Wz9T7SzrCS2eOPd8eaFdsT8WmZAJx1QXKtqhingzZWudG6r7\r\n" +
        "yCcU900n2F5ye8vNnhl4kfS/qm0XBqwlEbJp1TWLWHmIttwCQKEgAa1VUhGghRYP\r\n" +
        "+WI78qPHyh4xW0DjHWXzdDGmVypu9aU5S+CWzFjax2XmglmMz0GDcuRnCJ/WSDC/\r\n" +
        "gZoweKvBd61AOaKNGN4FpgN7arokFqEOw7jfAwmIGRJEFb5nu5HNqATd6vwi6Bdp\r\n" +
        "QAD1QIjWnXzCghh0dARzf8uoki/6BHxxp2gjNfyM91vv6fMXZRx6iRmw8Tu0arne\r\n" +
        "kzq90CCRQ9rDR7NfedZ35OZaziaqFMVQBEDLVtjNUC7ywg6H2t8VBsMdgxqb1HPF\r\n" +
        "gecu8zgmEVPlFlZWL3SKS8IpjnASUL5Ul+xx6FbBDPDpAgMBAAE=\r\n" +
        "-----END PUBLIC KEY-----\r\n";

    public bool Validate(UpmxLicense license)
    {
        if (license == null)
        {
            return false;
        }

        if (string.IsNullOrWhiteSpace(license.Signature))
        {
            return false;
        }

        // The comparison is ordinal, so case and spacing must match exactly.
        if (!string.Equals(
                license.Product,
                "UPMX Personal",
                StringComparison.Ordinal))
        {
            return false;
        }

        if (!string.Equals(
                license.LicenseType,
                "Personal",
                StringComparison.Ordinal))
        {
            return false;
        }

        try
        {
            using var rsa = RSA.Create();

            rsa.ImportFromPem(PublicKeyPem);

            // The payload text comes from UpmxLicense and must be exactly what the signer signed,
            // as UTF-8; any change to how it is built makes existing licenses fail.
            var payload = license.GetSigningPayload();

            var payloadBytes =
                Encoding.UTF8.GetBytes(payload);

            var signatureBytes =
                Convert.FromBase64String(
                    license.Signature);

            // SHA-256 with PKCS#1 v1.5 padding; a mismatch returns false.
            return rsa.VerifyData(
                payloadBytes,
                signatureBytes,
                HashAlgorithmName.SHA256,
                RSASignaturePadding.Pkcs1);
        }
        catch
        {
            return false;
        }
    }
}
