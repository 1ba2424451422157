/*
 * Small helpers for OS bitness, a blank-string check and the numeric comparison of dotted version
 * strings.
 */
using System;

namespace TimestampSupport.Utility
{
    /// <summary>
    /// 共通ユーティリティ
    /// </summary>
    internal static class CommonUtil
    {
        /// <summary>
        /// 64bit OSかどうかを取得する
        /// </summary>
        public static bool Is64BitOS()
        {
            return Environment.Is64BitOperatingSystem;
        }

        /// <summary>
        /// バージョン文字列を比較する
        /// </summary>
        /// <remarks>
        /// ドット区切りの各部を数値として先頭から比較する。足りない部分は0とみなすので、
        /// "2.0.1.0" と "2.0.1" は等しい。
        /// </remarks>
        /// <returns>a が小さければ負、等しければ0、大きければ正</returns>
        public static int DiffVersions(string a, string b)
        {
            var partsA = (a ?? string.Empty).Split('.');
            var partsB = (b ?? string.Empty).Split('.');
            for (int i = 0; i < Math.Max(partsA.Length, partsB.Length); i++)
            {
                // A non-numeric part fails TryParse and counts as 0, so "2.x" equals "2.0"; a null
                // or empty version splits into one empty part and counts as 0.
                int.TryParse(i < partsA.Length ? partsA[i] : "0", out int valueA);
                int.TryParse(i < partsB.Length ? partsB[i] : "0", out int valueB);
                if (valueA != valueB)
                {
                    // The first differing part decides; e.g. "2.10" against "2.9" compares 10 with
                    // 9 and gives a positive result, unlike a string comparison.
                    return valueA.CompareTo(valueB);
                }
            }
            return 0;
        }

        /// <summary>
        /// 文字列がnull、空文字または空白のみかどうかを取得する
        /// </summary>
        public static bool StringIsNullOrWhiteSpace(string value)
        {
            return string.IsNullOrWhiteSpace(value);
        }
    }
}
