/*
 * Uses GetKeyDotNet's LicenseConfig through reflection, so this assembly builds without a
 * reference to it. The constructor resolves the type by its assembly-qualified name and creates an
 * instance with the product ID. The properties read their values by name. Load fills the instance
 * from its stored licence.
 */
using System;

namespace TimestampSupport.Utility.LateBinding
{
    /// <summary>
    /// GetKeyDotNet.LicenseConfig を実行時に遅延バインディングで利用する
    /// </summary>
    /// <remarks>
    /// GetKeyDotNet.dll が見つからない場合や Load に失敗した場合は例外を投げる。
    /// </remarks>
    internal class LicenseConfigLateBinding
    {
        private const string LicenseConfigTypeName = "GetKeyDotNet.LicenseConfig, GetKeyDotNet";

        private readonly Type _type;
        private readonly object _licenseConfig;

        public LicenseConfigLateBinding(string productId)
        {
            // With throwOnError true, a missing assembly or type throws here instead of leaving
            // _type null.
            _type = Type.GetType(LicenseConfigTypeName, true);
            _licenseConfig = Activator.CreateInstance(_type, productId);
        }

        public string Codeword => GetProperty("Codeword");

        public string Serial => GetProperty("Serial");

        public string CpuID => GetProperty("CpuID");

        public void Load()
        {
            // An exception thrown inside Load arrives wrapped in TargetInvocationException.
            _type.GetMethod("Load").Invoke(_licenseConfig, null);
        }

        private string GetProperty(string name)
        {
            // The cast assumes each property is a string; a missing property makes GetProperty
            // return null and this line throw NullReferenceException.
            return (string)_type.GetProperty(name).GetValue(_licenseConfig);
        }
    }
}
