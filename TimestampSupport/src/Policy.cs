/*
 * Describes the certificates the program requires and where each belongs. Each requirement pairs a
 * PatchIds id, the certificate store it targets and a certificate built from embedded resource
 * bytes. Root certificates go to the Root store and intermediates to the CertificateAuthority
 * store.
 */
using System.Net.Http;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using TimestampSupport.Operations.Cert;
using TimestampSupport.WebApi;

namespace TimestampSupport
{
    static class Policy
    {
        internal static class VelbebexCertificates
        {
            /// <summary>
            /// A malformed resource throws during static initialization, so the first access to
            /// VelbebexCertificates fails with a TypeInitializationException.
            /// </summary>
            private static X509Certificate2 LoadCertificate(byte[] certificateBytes) =>
                new X509Certificate2(certificateBytes);

            public static readonly CertificateRequirement RootCA2023 =
                new CertificateRequirement(
                    PatchIds.VelbebexRootCA2023,
                    StoreName.Root,
                    LoadCertificate(Properties.Resources.docrsarootca2023));

            public static readonly CertificateRequirement RootCA3 =
                new CertificateRequirement(
                    PatchIds.VelbebexRootCA3,
                    StoreName.Root,
                    LoadCertificate(Properties.Resources.SCRoot3ca));

            public static readonly CertificateRequirement IntermediateCA2024 =
                new CertificateRequirement(
                    PatchIds.VelbebexCA2024,
                    StoreName.CertificateAuthority,
                    LoadCertificate(Properties.Resources.aatltsrsaca2024));

            public static readonly CertificateRequirement IntermediateCA3 =
                new CertificateRequirement(
                    PatchIds.VelbebexCA3,
                    StoreName.CertificateAuthority,
                    LoadCertificate(Properties.Resources.ca3der));

            /// <summary>
            /// Static fields initialize in text order, so these arrays must stay below the four
            /// requirements; placed above, they would hold nulls.
            /// </summary>
            public static readonly CertificateRequirement[] RootCAs =
                new[] { RootCA2023, RootCA3 };
            public static readonly CertificateRequirement[] IntermediateCAs =
                new[] { IntermediateCA2024, IntermediateCA3 };
            /// <summary>
            /// Holds the same instances as RootCAs and IntermediateCAs, with roots listed first.
            /// </summary>
            public static readonly CertificateRequirement[] All =
                new[] { RootCA2023, RootCA3, IntermediateCA2024, IntermediateCA3 };
        }
    }
}
