/*
 * Pairs an identifier and an expected store name with one certificate's thumbprint, and tests
 * other certificates against it by thumbprint alone. Thumbprints are compared after removing
 * whitespace and upper-casing, so "ab 12" matches "AB12". A requirement built from a null
 * certificate or thumbprint stores an empty value and never matches.
 */
using System.Security.Cryptography.X509Certificates;

namespace TimestampSupport.Operations.Cert
{
    internal sealed class CertificateRequirement
    {
        public readonly string PatchId;
        public readonly StoreName CorrectStoreName;
        private readonly string _thumbprint;

        public CertificateRequirement(string patchId, StoreName correctStoreName, X509Certificate2 certificate)
        {
            PatchId = patchId;
            CorrectStoreName = correctStoreName;
            _thumbprint = NormalizeThumbprint(certificate?.Thumbprint);
        }

        public bool IsMatch(X509Certificate2 certificate)
        {
            return !string.IsNullOrEmpty(_thumbprint) && NormalizeThumbprint(certificate?.Thumbprint) == _thumbprint;
        }

        private static string NormalizeThumbprint(string thumbprint)
        {
            var input = thumbprint ?? string.Empty;
            var chars = new char[input.Length];
            var length = 0;

            foreach (var c in input)
            {
                if (!char.IsWhiteSpace(c))
                {
                    chars[length++] = char.ToUpperInvariant(c);
                }
            }

            return new string(chars, 0, length);
        }
    }
}
