/*
 * File helpers that create the destination folder before writing, so callers may pass paths into
 * folders that do not exist yet.
 */
using System.IO;

namespace TimestampSupport.Utility
{
    /// <summary>
    /// ファイル操作ユーティリティ
    /// </summary>
    internal static class FileUtil
    {
        /// <summary>
        /// バイト列をファイルに書き出す（フォルダがなければ作成する）
        /// </summary>
        public static void ExtractFile(byte[] bytes, string path)
        {
            // CreateDirectory does nothing when the folder already exists; WriteAllBytes then
            // overwrites any existing file.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, bytes);
        }

        /// <summary>
        /// フォルダを中身ごと削除する（存在しなければ何もしない）
        /// </summary>
        public static void DeleteDirectory(string path)
        {
            if (Directory.Exists(path))
            {
                // Recursive delete is needed because Directory.Delete on a non-empty folder
                // otherwise throws.
                Directory.Delete(path, true);
            }
        }

        /// <summary>
        /// コピー元が存在する場合のみコピーする（コピー先のフォルダがなければ作成する）
        /// </summary>
        public static void CopyFileIfExist(string src, string dst, bool overwrite)
        {
            if (!File.Exists(src))
            {
                // A missing source is a silent no-op, which lets backup and restore loops run over
                // files that may not exist.
                return;
            }
            Directory.CreateDirectory(Path.GetDirectoryName(dst));
            File.Copy(src, dst, overwrite);
        }
    }
}
