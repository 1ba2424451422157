/*
 * Defines the ids used to report each item and the states those items can be in. The states are
 * serialized through DataContract.
 */
using System.Runtime.Serialization;

namespace TimestampSupport.WebApi
{
    /// <summary>
    /// Ids used when reporting each item's state; Policy.VelbebexCertificates names each
    /// certificate by its id.
    /// </summary>
    static class PatchIds
    {
        public const string TimeStampServer = "TimeStampServer";
        public const string VelbebexBasicAuth = "VelbebexBasicAuth";
        public const string VelbebexRootCA2023 = "VelbebexRootCA2023";
        public const string VelbebexRootCA3 = "VelbebexRootCA3";
        public const string VelbebexCA2024 = "VelbebexCA2024";
        public const string VelbebexCA3 = "VelbebexCA3";
    }

    /// <summary>
    /// EnumMember Value sets the serialized text. Renaming a member keeps that text the same, but
    /// editing a Value string changes what readers receive.
    /// </summary>
    [DataContract]
    enum PatchState
    {
        [EnumMember(Value = "Info")] Info = 0,
        [EnumMember(Value = "Unpatched")] Unpatched = 1,
        [EnumMember(Value = "Patched")] Patched = 2,
        [EnumMember(Value = "Failed")] Failed = 3,
        [EnumMember(Value = "Skipped")] Skipped = 4
    }
}
