/*
 * Unpacks four certificate files that are embedded as resources and brings each one into its
 * expected Windows certificate store. Run calls Extract, which writes the files to a working
 * folder and fills _installTargets with a label, file path, loaded certificate and target store
 * for each one. InstallOrOptimizeCertificate then searches six stores (two locations times three
 * store names) for each target's thumbprint, removes copies it treats as misplaced or duplicated,
 * and installs the file with certutil where needed. CleanUp then removes the working folder.
 * Extract must run before the install step, because that step reads only _installTargets.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using TimestampSupport.PscanServ;
using TimestampSupport.Utility;

namespace TimestampSupport.Operations.Cert
{
    /// <summary>
    /// ルート証明書および中間証明書をインストールをするクラスです。
    /// </summary>
    internal class CertificateInstaller
    {
        /// <summary>
        /// 展開先の親ディレクトリ
        /// </summary>
        private static readonly string ExtractDir = Path.Combine(Installation.ResourceExtractDir, "cert");

        /// <summary>
        /// 対象ストア名のリスト
        /// </summary>
        private static readonly List<StoreName> TargetStoreNames = new List<StoreName>
        {
            StoreName.My,
            StoreName.Root,
            StoreName.CertificateAuthority,
        };

        /// <summary>
        /// 対象ストアの場所のリスト
        /// </summary>
        private static readonly List<StoreLocation> TargetLocations = new List<StoreLocation>
        {
            StoreLocation.LocalMachine,
            StoreLocation.CurrentUser,
        };

        /// <summary>
        /// 証明書の格納情報
        /// </summary>
        private class CertificateInstallTarget
        {
            /// <summary>
            /// Path of the extracted file that certutil installs. It is left empty for entries
            /// found during the store search, which are only removed and never installed.
            /// </summary>
            public string FilePath;
            /// <summary>
            /// Its thumbprint, after normalizing, is the only identity used for searching and
            /// removing.
            /// </summary>
            public X509Certificate2 Certificate;
            /// <summary>
            /// For a target, this is where certutil installs it; for a search result, it is the
            /// location where the copy was found.
            /// </summary>
            public StoreLocation StoreLocation;
            /// <summary>
            /// For a target, this picks "root" or "CA" for certutil; for a search result, it is the
            /// store where the copy was found.
            /// </summary>
            public StoreName StoreName;
        }

        /// <summary>
        /// 証明書インストール情報リスト
        /// </summary>
        private readonly Dictionary<string, CertificateInstallTarget> _installTargets = new Dictionary<string, CertificateInstallTarget>();

        /// <summary>
        /// 埋め込み実行か
        /// </summary>
        private bool _isEmbedded;

        /// <summary>
        /// 処理を開始します。
        /// </summary>
        /// <param name="options">パラメーターオブジェクト</param>
        /// <returns>終了コード</returns>
        public int Run(object options)
        {
            // Any exception that escapes, including the one Extract rethrows, ends as
            // E_InstallCertificate.
            try
            {
                // Only a boxed true turns embedded mode on; null, false or options of any other
                // type leave it off. Embedded mode keeps CurrentUser copies in place and limits
                // each certutil run to 10 seconds.
                _isEmbedded = (options is bool b && b);
                // Extract fills _installTargets, which the next step reads. A second Run on the
                // same instance would add the same labels again, and Dictionary.Add would throw,
                // so each instance serves one Run.
                Extract();
                int exitCode = InstallOrOptimizeCertificate();
                // This is reached after every normal return of InstallOrOptimizeCertificate,
                // because that method catches its own exceptions and turns them into an exit code.
                CleanUp();
                return exitCode;
            }
            catch (Exception ex)
            {
                Logger.Error("予期せぬエラーが発生しました。", ex);
                return App.ExitCode.E_InstallCertificate;
            }
        }

        /// <summary>
        /// 証明書のインストールを行う際に、誤った場所に格納されていないかをチェックし、誤った場所にあれば適切な場所に移し直す
        /// </summary>
        private int InstallOrOptimizeCertificate()
        {
            // Stays true only if no target needed any removal or installation, and decides between
            // I_ActionSkipped and OK at the end.
            bool isUpToDate = true;

            try
            {
                foreach (var kv in _installTargets)
                {
                    string certificateLabel = kv.Key;
                    var installTarget = kv.Value;

                    //---------------------------------
                    // インストール済み証明書を検証
                    //---------------------------------
                    List<CertificateInstallTarget> installedTargets = new List<CertificateInstallTarget>();

                    // Every combination of the two locations and three store names is searched,
                    // and each copy whose normalized thumbprint equals the target's is collected.
                    foreach (var storeLocation in TargetLocations)
                    {
                        foreach (var storeName in TargetStoreNames)
                        {
                            try
                            {
                                using (var manager = new X509StoreManager(storeName, storeLocation))
                                {
                                    var store = manager.GetStore();
                                    // Read-only access is enough for searching; the removal step
                                    // reopens the store for writing.
                                    store.Open(OpenFlags.ReadOnly);
                                    var results = store.Certificates.Cast<X509Certificate2>()
                                        .Where(c => NormalizeThumbprint(c.Thumbprint) == NormalizeThumbprint(installTarget.Certificate.Thumbprint))
                                        .ToList();

                                    foreach (var cert in results)
                                    {
                                        // FilePath stays empty because this entry only records
                                        // where a copy was found.
                                        installedTargets.Add(new CertificateInstallTarget { FilePath = string.Empty, Certificate = cert, StoreLocation = storeLocation, StoreName = storeName });
                                    }
                                }
                            }
                            catch (CryptographicException ex)
                            {
                                // A store that cannot be opened or read is skipped, so copies in
                                // it are neither counted nor removed.
                                Logger.Warn($"証明書の検索に失敗しました。該当箇所をスキップします。Location:{storeLocation}, Name:{storeName}", ex);
                            }
                        }
                    }

                    bool isInstallRequired = true;

                    // Only copies under the target's own store name are counted, split by
                    // location.
                    int installedCountInLocalMachine = installedTargets.Count(target => target.StoreName == installTarget.StoreName && target.StoreLocation == StoreLocation.LocalMachine);
                    int installedCountInCurrentUser = installedTargets.Count(target => target.StoreName == installTarget.StoreName && target.StoreLocation == StoreLocation.CurrentUser);

                    // The target counts as installed only when its store name holds exactly one
                    // copy in each location. For a Root target found in LocalMachine Root,
                    // CurrentUser Root and LocalMachine CA, the counts are 1 and 1, so no install
                    // runs and only the CA copy is removed. If it is found only in LocalMachine
                    // Root, the counts are 1 and 0, so that copy is removed below and then
                    // installed again.
                    if (installedCountInLocalMachine == 1 && installedCountInCurrentUser == 1)
                    {
                        Logger.Info($"{certificateLabel}証明書 " + GetDisplayName(installTarget.Certificate) + "はインストール済です。");
                        Logger.Info($"  --> {installTarget.StoreLocation}:{installTarget.StoreName}");
                        // From here on, the list holds only copies under other store names.
                        installedTargets = installedTargets.Where(target => target.StoreName != installTarget.StoreName).ToList();
                        isInstallRequired = false;
                    }

                    // Everything still in the list is removed. When the check above failed, this
                    // includes copies in the correct store, which the install step below puts
                    // back.
                    if (0 < installedTargets.Count)
                    {
                        isUpToDate = false;
                        Logger.Info("誤った場所もしくは重複登録している" + certificateLabel + "証明書 " + GetDisplayName(installTarget.Certificate) + "をアンインストールします。");

                        foreach (var misplacedTarget in installedTargets)
                        {
                            try
                            {
                                Logger.Info($"  --> {misplacedTarget.StoreLocation}:{misplacedTarget.StoreName}");

                                using (var manager = new X509StoreManager(misplacedTarget.StoreName, misplacedTarget.StoreLocation))
                                {
                                    var store = manager.GetStore();
                                    // Write access is needed for Remove.
                                    store.Open(OpenFlags.ReadWrite);

                                    // The removal uses the certificate object read from this
                                    // writable store, matched by normalized thumbprint. If no
                                    // match is found there, nothing is removed.
                                    var cert = store.Certificates.Cast<X509Certificate2>()
                                        .FirstOrDefault(c => NormalizeThumbprint(c.Thumbprint) == NormalizeThumbprint(misplacedTarget.Certificate.Thumbprint));

                                    if (cert != null)
                                    {
                                        // In embedded mode, CurrentUser copies are only logged and
                                        // stay in place, so a later run will again find them and
                                        // list them for removal.
                                        if (_isEmbedded && misplacedTarget.StoreLocation == StoreLocation.CurrentUser)
                                        {
                                            // 埋め込み実行時は法人監視ユーザーの証明書を削除できない
                                            Logger.Warn($"  --> 証明書を自動削除できないためスキップします。CN:{GetDisplayName(misplacedTarget.Certificate)}, Location:{misplacedTarget.StoreLocation}, Name:{misplacedTarget.StoreName}\"");
                                        }
                                        else
                                        {
                                            store.Remove(cert);
                                        }
                                    }
                                }
                            }
                            catch (CryptographicException ex)
                            {
                                // A store that fails to open or remove is logged, and processing
                                // continues with the next copy.
                                Logger.Warn($"  --> 証明書を削除できないためスキップします。CN:{GetDisplayName(misplacedTarget.Certificate)}, Location:{misplacedTarget.StoreLocation}, Name:{misplacedTarget.StoreName}\"", ex);
                            }
                        }
                    }

                    //-------------------------------------
                    // 証明書をインストールする
                    //-------------------------------------
                    if (isInstallRequired)
                    {
                        isUpToDate = false;
                        // Builds the certutil arguments. A LocalMachine Root target at C:\w\a.cer
                        // gives `-addstore -f root "C:\w\a.cer"`, and a CurrentUser
                        // CertificateAuthority target gives `-addstore -f -user CA "<path>"`.
                        StringBuilder sb = new StringBuilder();
                        sb.Append("-addstore ");
                        sb.Append("-f ");
                        if (installTarget.StoreLocation == StoreLocation.CurrentUser)
                        {
                            sb.Append("-user ");
                        }
                        // Every store name other than Root, including My, maps to "CA".
                        if (installTarget.StoreName == StoreName.Root)
                        {
                            sb.Append("root ");
                        }
                        else
                        {
                            sb.Append("CA ");
                        }
                        // The path is quoted so that paths containing spaces stay a single
                        // argument.
                        sb.Append("\"" + installTarget.FilePath + "\"");
                        using (Process p = Process.Start(new ProcessStartInfo
                        {
                            FileName = "certutil",
                            Arguments = sb.ToString(),
                            Verb = "runas",
                            CreateNoWindow = true,
                            UseShellExecute = false
                        }))
                        {
                            // In embedded mode, a run longer than 10000 ms is killed. The
                            // TimeoutException then reaches the outer catch, which stops all
                            // remaining targets.
                            if (_isEmbedded)
                            {
                                // 埋め込み実行時は 10 秒でタイムアウトする
                                if (!p.WaitForExit(10000))
                                {
                                    p.Kill();
                                    throw new TimeoutException($"{certificateLabel}証明書 {GetDisplayName(installTarget.Certificate)}のインストールがタイムアウトしました。Location:{installTarget.StoreLocation}, Name:{installTarget.StoreName}");
                                }
                            }
                            else
                            {
                                // Outside embedded mode, the wait has no limit.
                                p.WaitForExit();
                            }

                            // The exit code is formatted as lowercase hex with a 0x prefix, so 0
                            // gives "0x0" and 5 gives "0x5". A negative code prints as its
                            // eight-digit two's-complement form.
                            string hexaCode = "0x" + p.ExitCode.ToString("X").ToLower();
                            // This one code is reported as a cancellation and every other nonzero
                            // code as a failure. Both throw, which skips the remaining targets.
                            if (hexaCode == "0x800704c7")
                            {
                                throw new Exception($"{certificateLabel}証明書 {GetDisplayName(installTarget.Certificate)}のインストールをキャンセルしました。({hexaCode})。Location:{installTarget.StoreLocation}, Name:{installTarget.StoreName}");
                            }
                            if (hexaCode != "0x0")
                            {
                                throw new Exception($"{certificateLabel}証明書 {GetDisplayName(installTarget.Certificate)}のインストール処理に失敗しました({hexaCode})。Location:{installTarget.StoreLocation}, Name:{installTarget.StoreName}");
                            }
                        }

                        Logger.Info($"{certificateLabel}証明書 " + GetDisplayName(installTarget.Certificate) + "をインストールしました。");
                        Logger.Info($"  --> {installTarget.StoreLocation}:{installTarget.StoreName}");
                    }
                }

                // Returns OK when anything was removed (or skipped in embedded mode) or installed,
                // and I_ActionSkipped when every target was already in place.
                return isUpToDate ? App.ExitCode.I_ActionSkipped : App.ExitCode.OK;
            }
            catch (Exception ex)
            {
                Logger.Error($"証明書のインストールに失敗しました。", ex);
                // After a failure, lists the related certificates that are present, to show the
                // state the stores were left in.
                DumpInstalledCertificates();
                return App.ExitCode.E_InstallCertificate;
            }
        }

        /// <summary>
        /// 指定した証明書フィンガープリントに含まれる特定の文字を削除する
        /// </summary>
        private string NormalizeThumbprint(string thumbprint)
        {
            // Removes whitespace and upper-cases the rest, so "ab cd 12" and "ABCD12" compare
            // equal. The input must not be null, since Where on null throws ArgumentNullException.
            return new string(thumbprint.Where(c => !Char.IsWhiteSpace(c)).ToArray()).ToUpperInvariant();
        }

        /// <summary>
        /// 証明書の識別名を取得する
        /// 識別名が取得できなければ証明書フィンガープリントの値を返す
        /// </summary>
        private string GetDisplayName(X509Certificate2 certificate)
        {
            // A null certificate yields an empty string, so the log lines still format.
            if (certificate == null)
            {
                return string.Empty;
            }
            // The false argument asks for the subject's simple name rather than the issuer's.
            string simpleName = certificate.GetNameInfo(X509NameType.SimpleName, false);
            if (!string.IsNullOrEmpty(simpleName))
            {
                return simpleName;
            }
            // Falls back to the normalized thumbprint when the certificate has no simple name.
            return NormalizeThumbprint(certificate.Thumbprint);
        }

        /// <summary>
        /// インストール済みの監視用証明書に関するログを出力する
        /// </summary>
        private void DumpInstalledCertificates()
        {
            // Unlike the search in InstallOrOptimizeCertificate, a store that fails to open here
            // ends the whole dump, which is then only logged as a warning.
            try
            {
                List<CertificateInstallTarget> foundTargets = new List<CertificateInstallTarget>();

                foreach (var storeLocation in TargetLocations)
                {
                    foreach (var storeName in TargetStoreNames)
                    {
                        // From each of the six stores, certificates whose issuer contains a fixed
                        // keyword, ignoring case, are collected.
                        using (var manager = new X509StoreManager(storeName, storeLocation))
                        {
                            var store = manager.GetStore();
                            store.Open(OpenFlags.ReadOnly);

                            // 発行 CN に SECOM が入っているもの
                            var results = store.Certificates.Cast<X509Certificate2>()
                                .Where(c => c.Issuer.ToUpper().Contains("SECOM"))
                                .Select(c => new CertificateInstallTarget { StoreLocation = storeLocation, StoreName = storeName, Certificate = c });

                            // 現在使用している証明書対象のもの
                            foundTargets.AddRange(results.Where(target => target.Certificate.Issuer.IndexOf("SECOM", StringComparison.OrdinalIgnoreCase) >= 0));
                        }
                    }
                }

                // The output is a header, a column legend, one indented line per certificate as
                // "location, store, name", and a closing rule, all in one log entry.
                StringBuilder log = new StringBuilder();
                log.AppendLine("-- Related Installed Certificates --");
                log.AppendLine(" [StoreLocation], [StoreName], [SubjectName or Thumbprint]");
                foreach (var foundTarget in foundTargets)
                {
                    var subjectDisplayName = GetDisplayName(foundTarget.Certificate);
                    log.AppendLine($"  {foundTarget.StoreLocation}, {foundTarget.StoreName}, {subjectDisplayName}");
                }
                log.AppendLine("-------------------------------------");
                Logger.Info(log.ToString());
            }
            catch (Exception ex)
            {
                Logger.Warn($"関連証明書のログダンプに失敗しました。", ex);
            }
        }

        /// <summary>
        /// 証明書ファイルを抽出する
        /// </summary>
        private void Extract()
        {
            // The parent folder is created first so that FileUtil.ExtractFile has somewhere to
            // write.
            if (!Directory.Exists(ExtractDir))
            {
                Directory.CreateDirectory(ExtractDir);
            }

            try
            {
                //--------------------------------
                // docrsarootca2023.cer を抽出
                //--------------------------------
                string rootCA2023File = Path.Combine(ExtractDir, "docrsarootca2023.cer");
                // Passes the embedded resource and target path to FileUtil.ExtractFile. The
                // certificate is then loaded back from the written file.
                FileUtil.ExtractFile(Properties.Resources.docrsarootca2023, rootCA2023File);

                // Loading from the file gives the thumbprint used for matching. A file that cannot
                // be read as a certificate throws and lands in the catch below.
                X509Certificate2 cert = new X509Certificate2(rootCA2023File);
                // The dictionary key is the label shown in log messages. Every target here goes to
                // LocalMachine, with root certificates in Root.
                _installTargets.Add("ルートCA", new CertificateInstallTarget
                {
                    FilePath = rootCA2023File,
                    Certificate = cert,
                    StoreLocation = StoreLocation.LocalMachine,
                    StoreName = StoreName.Root
                });

                //--------------------------------
                // SCRoot3ca.cer を抽出
                //--------------------------------
                string rootCA3File = Path.Combine(ExtractDir, "SCRoot3ca.cer");
                FileUtil.ExtractFile(Properties.Resources.SCRoot3ca, rootCA3File);

                cert = new X509Certificate2(rootCA3File);
                // This second root certificate also goes to LocalMachine Root and is checked
                // independently of the first.
                _installTargets.Add("ルートCA(CA3)", new CertificateInstallTarget
                {
                    FilePath = rootCA3File,
                    Certificate = cert,
                    StoreLocation = StoreLocation.LocalMachine,
                    StoreName = StoreName.Root
                });

                //--------------------------------
                // aatltsrsaca2024.cer を抽出
                //--------------------------------
                string intermediateCA2024File = Path.Combine(ExtractDir, "aatltsrsaca2024.cer");
                FileUtil.ExtractFile(Properties.Resources.aatltsrsaca2024, intermediateCA2024File);

                cert = new X509Certificate2(intermediateCA2024File);
                // Intermediate certificates go to CertificateAuthority, which certutil receives as
                // "CA".
                _installTargets.Add("中間CA", new CertificateInstallTarget
                {
                    FilePath = intermediateCA2024File,
                    Certificate = cert,
                    StoreLocation = StoreLocation.LocalMachine,
                    StoreName = StoreName.CertificateAuthority
                });

                //--------------------------------
                // ca3-der.cer を抽出
                //--------------------------------
                string intermediateCA3File = Path.Combine(ExtractDir, "ca3-der.cer");
                FileUtil.ExtractFile(Properties.Resources.ca3der, intermediateCA3File);

                cert = new X509Certificate2(intermediateCA3File);
                _installTargets.Add("中間CA(CA3)", new CertificateInstallTarget
                {
                    FilePath = intermediateCA3File,
                    Certificate = cert,
                    StoreLocation = StoreLocation.LocalMachine,
                    StoreName = StoreName.CertificateAuthority
                });
            }
            catch
            {
                // Logs and rethrows, so Run returns E_InstallCertificate. Entries added before the
                // failure stay in _installTargets.
                Logger.Error("証明書の読み込みに失敗しました。");
                throw;
            }
        }

        /// <summary>
        /// 展開した証明書ファイルを削除する
        /// </summary>
        private void CleanUp()
        {
            // Removes the working folder through FileUtil.DeleteDirectory after certutil has
            // finished with the files.
            FileUtil.DeleteDirectory(ExtractDir);
        }
    }
}
