/*
 * A license record plus the canonical text that its Signature is computed over.
 */
using System;
using System.Text.Json.Serialization;

namespace PME.Services
{
    public class UpmxLicense
    {
        public string Product { get; set; } = "UPMX Personal";
        public string LicenseId { get; set; } = string.Empty;
        public string LicensedTo { get; set; } = string.Empty;
        public string Email { get; set; } = string.Empty;

        public DateTime IssuedAt { get; set; }

        public string LicenseType { get; set; } = "Personal";
        public string Signature { get; set; } = string.Empty;

        /// <summary>
        /// Joins six fields with "|" after trimming them. Email is lowercased, and IssuedAt is
        /// converted to UTC in round-trip "O" format. Signature is excluded, so changing it never
        /// changes the payload.
        /// </summary>
        public string GetSigningPayload() =>
            string.Join("|", [
                Product.Trim(),
                LicenseId.Trim(),
                LicensedTo.Trim(),
                Email.Trim().ToLowerInvariant(),
                IssuedAt.ToUniversalTime().ToString("O"),
                LicenseType.Trim()
            ]);
    }
}
