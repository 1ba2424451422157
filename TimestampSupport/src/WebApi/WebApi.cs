/*
 * Defines data-contract types for environment and module information, serialized with the names
 * given in their DataMember attributes. EnvironmentInfo carries a list of ModuleInfo, and each
 * ModuleInfo carries a list of PatchInfo entries.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Runtime.Serialization;
using TimestampSupport.Operations.Module;
using TimestampSupport.PscanServ;

namespace TimestampSupport.WebApi
{
    [DataContract]
    class EnvironmentInfo
    {
        [DataMember(Name = "cpuId")] public string CpuId { get; set; } = "";

        [DataMember(Name = "computerName")]
        [System.ComponentModel.DefaultValue("")]
        public string ComputerName { get; set; } = "";

        [DataMember(Name = "computerSID")]
        [System.ComponentModel.DefaultValue("")]
        public string ComputerSID { get; set; } = "";

        [DataMember(Name = "ipAddress")]
        [System.ComponentModel.DefaultValue("")]
        public string IPAddress { get; set; } = "";

        /// <summary>
        /// This list is not initialised, so it stays null unless a caller assigns it, unlike
        /// Patches.
        /// </summary>
        [DataMember(Name = "licenseList")] public List<ModuleInfo> LicenseList { get; set; }
    }

    [DataContract]
    class ModuleInfo
    {
        /// <summary>
        /// A null revision is left out of the output entirely because EmitDefaultValue is false.
        /// </summary>
        [DataMember(Name = "kbRevision", EmitDefaultValue = false)]
        public long? KbRevision { get; set; }

        [DataMember(Name = "serial")] public string Serial { get; set; } = "";
        [DataMember(Name = "codeword")] public string Codeword { get; set; } = "";

        [DataMember(Name = "productVersion")]
        public string ProductVersion { get; set; } = "";

        [DataMember(Name = "patches")] public List<PatchInfo> Patches { get; set; } = new List<PatchInfo>();
    }

    [DataContract]
    class PatchInfo
    {
        [DataMember(Name = "name")] public string Name { get; set; } = string.Empty;

        [DataMember(Name = "value")] public string Value { get; set; } = string.Empty;
        [DataMember(Name = "state")] public PatchState State { get; set; }

        public PatchInfo()
        {
        }

        /// <summary>
        /// Chains to the parameterless constructor, then overwrites all three members.
        /// </summary>
        public PatchInfo(string name, string value, PatchState state) : this()
        {
            Name = name;
            Value = value;
            State = state;
        }

        public PatchInfo ShallowCopy()
        {
            // MemberwiseClone copies the field values. The fields are strings and an enum, so
            // changing the copy's members does not affect the source.
            return (PatchInfo)this.MemberwiseClone();
        }
    }
}
