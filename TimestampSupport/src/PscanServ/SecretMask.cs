/*
 * Converts a password to and from the settings file's masked form: the prefix followed by the
 * Base64 of the password's UTF-8 bytes, e.g. Encode("ab") gives "scm1／YWI=".
 */
using System;
using System.Text;

namespace TimestampSupport.PscanServ
{
    /// <summary>
    /// PscanServ設定ファイルのパスワードのマスク形式
    /// </summary>
    /// <remarks>
    /// マスクした値は "scm1／" に続けてUTF-8のBase64で表す。
    /// </remarks>
    internal static class SecretMask
    {
        private const string Prefix = "scm1／";

        public static string Encode(string value)
        {
            return Prefix + Convert.ToBase64String(Encoding.UTF8.GetBytes(value));
        }

        /// <summary>
        /// マスクを外す（マスクされていない値はそのまま返す）
        /// </summary>
        public static string Decode(string value)
        {
            // The prefix contains a full-width slash, compared ordinally; a value without it is
            // returned unchanged, so both plain and masked values can be passed in.
            if (!value.StartsWith(Prefix, StringComparison.Ordinal))
            {
                return value;
            }
            // Text after the prefix that is not valid Base64 throws FormatException.
            return Encoding.UTF8.GetString(Convert.FromBase64String(value.Substring(Prefix.Length)));
        }
    }
}
