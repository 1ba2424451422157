/*
 * Builds a diagnostic snapshot of a pscan server installation. It checks three things: whether the
 * install directory holds the required module files at their minimum versions; whether the four
 * certificate rules from Policy are met in their expected current-user stores without copies in
 * other stores; and what the pscan config XML says about the timestamp server and basic
 * authentication. Inspect calls each check in turn. Each check writes flags into one
 * DiagnosticResult and records per-item detail through SetPatchState into the shared _patches
 * dictionary. The dictionary is only snapshotted into result.Patches at the end, and it is never
 * cleared, so a second Inspect on the same instance keeps entries that were not overwritten.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using System.Xml.XPath;
using TimestampSupport.Operations.Cert;
using TimestampSupport.PscanServ;
using TimestampSupport.Utility;
using TimestampSupport.WebApi;

namespace TimestampSupport.Diagnostic
{
    /// <summary>
    /// 診断情報取得クラス。
    /// </summary>
    internal class DiagnosticInspector
    {
        //
        //--------------------------------------
        // 定数 static
        //--------------------------------------
        #region 定数 static

        private readonly string XPATH_TSADIALOGSETTINGS = "//Product/panel[@id='TimeStampServer']/control[@id='tsaDialogSettings']/panel";
        /// <summary>
        /// Each row element of the dg_tsa table is one timestamp setting, so more than one matching
        /// row means multiple settings are configured.
        /// </summary>
        private readonly string XPATH_DG_TSA_ROW = "//Product/panel[@id='TimeStampServer']/control[@id='dg_tsa']/row";
        /// <summary>
        /// InspectConnectionConfigured requires a compatible-format password to start with this
        /// prefix before it counts basic authentication as configured.
        /// </summary>
        private readonly string SECURE_PREFIX = "scm1／";

        #endregion


        //
        //--------------------------------------
        // フィールド メンバ変数
        //--------------------------------------
        #region フィールド メンバ変数

        private readonly string _pscanServInstallPath;
        /// <summary>
        /// Keyed by item name, either a patch id or a bare file name, so a repeated SetPatchState
        /// for the same name replaces the earlier entry instead of adding a duplicate.
        /// </summary>
        private readonly Dictionary<string, PatchInfo> _patches = new Dictionary<string, PatchInfo>();

        #endregion


        //
        //--------------------------------------
        // コンストラクタ s
        //--------------------------------------
        #region コンストラクタ s

        public DiagnosticInspector(string pscanInstallPath = "")
        {
            // Null and the default empty string are treated alike and both fall back to
            // Installation.InstallDir.
            if (String.IsNullOrEmpty(pscanInstallPath))
            {
                _pscanServInstallPath = Installation.InstallDir;
            }
            else
            {
                _pscanServInstallPath = pscanInstallPath;
            }
        }

        #endregion


        //
        //--------------------------------------
        // パブリックメソッド
        //--------------------------------------
        #region パブリックメソッド

        public DiagnosticResult Inspect()
        {
            // The result is new on each call, but _patches carries over between calls on the same
            // instance.
            DiagnosticResult result = new DiagnosticResult();

            // ・ツール実行前の各種情報。

            // ツール・証明書のインストール済みに関する情報を取得する。
            InspectModuleInstalled(result);
            // The certificate checks do not depend on the install path or the config file, so they
            // run even when the tool is not installed.
            InspectVelbebexCertInstalled(result);

            // pscan設定情報を取得する。
            XPathNavigator navigator;
            // Only failures to locate or parse the config are caught here; the two config readers
            // below have their own try blocks.
            try
            {
                // pscan設定ファイルを開く。
                string configFilePath = Path.Combine(_pscanServInstallPath, Installation.ConfigXmlRelativePath);
                // The flag is set before parsing; if the file exists but cannot be parsed, the
                // catch below turns it back to false.
                result.PscanServExecuted = File.Exists(configFilePath);   // pscanの設定ファイルは生成されるため、その存在をpscanの実行判定とする。


                // A missing file throws here as well, which routes a non-executed pscan into the
                // catch.
                XPathDocument doc = new XPathDocument(configFilePath);
                navigator = doc.CreateNavigator();

            }
            catch
            {
                // The bare catch treats a missing file and malformed XML the same way. The two
                // config readers are skipped, so UseVelbebexTS, UseNonVelbebexTS,
                // UseMultipleTimestampSetting and ConnectionConfigured keep their defaults.
                result.PscanServExecuted = false;
                SetPatchState(PatchIds.TimeStampServer, "判定失敗", PatchState.Info);
                SetPatchState(PatchIds.VelbebexBasicAuth, "判定失敗", PatchState.Info);
                // Entries already recorded by the module and certificate checks are included
                // alongside the two failure entries.
                result.Patches = CreatePatchInformation();

                return result;
            }

            // Both readers take the same navigator and each one sets its own patch entry, so their
            // order does not matter.
            InspectTimestampUsage(result, navigator);
            InspectConnectionConfigured(result, navigator);

            result.Patches = CreatePatchInformation();


            return result;
        }

        #endregion


        //
        //--------------------------------------
        // プライベートメソッド
        //--------------------------------------
        #region プライベートメソッド

        private PatchInfo[] CreatePatchInformation()
        {
            // The returned array holds the copies produced by PatchInfo.ShallowCopy rather than
            // the dictionary's own instances.
            return _patches.Values.Select(p => p.ShallowCopy()).ToArray();
        }

        /// <summary>
        /// ツールのインストール済み状態を取得する。
        /// </summary>
        /// <param name="status"></param>
        private void InspectModuleInstalled(DiagnosticResult status)
        {
            // PDFTimestampTypeA.exe をもって「インストール先フォルダ」にツールがインストールされているかを判別する。

            // ツールのインストール先ディレクトリを確認する。
            // ディレクトリが存在しなければ、ツールは未インストールということ。
            if (String.IsNullOrEmpty(_pscanServInstallPath) || !Directory.Exists(_pscanServInstallPath))
            {
                // No file entries are added and ModuleInstalled is left at its default when the
                // directory is missing.
                status.PscanServInstalled = false;
                return;
            }

            // ツールのインストール済み状態を確認する。
            status.PscanServInstalled = true;


            // The non-short-circuit &= is used so that every ExistFile call still runs after a
            // failure, giving each file its own patch entry. ModuleInstalled is true only if all
            // seven checks pass.
            bool isInstalled = true;

            // ・pscanのバージョンアップに伴い参照する部品の再追加が必要になるファイルの情報を表示する。

            isInstalled &= ExistFile(Path.Combine(_pscanServInstallPath, "PDFTimestampTypeA.exe"), "2.0.1", false);
            // With no version argument, only the file's existence is checked.
            isInstalled &= ExistFile(Path.Combine(_pscanServInstallPath, "PDFTimestampTypeA.exe.config"));
            isInstalled &= ExistFile(Path.Combine(_pscanServInstallPath, "HGTimeStamp.exe"), "2.0.1", false);
            isInstalled &= ExistFile(Path.Combine(_pscanServInstallPath, "HGTimeStamp.exe.config"));
            // includeOldFormat keeps its default of true, so a comma-separated version string is
            // accepted for this file.
            isInstalled &= ExistFile(Path.Combine(_pscanServInstallPath, "SyncTS64.dll"), "1.0.2");
            isInstalled &= ExistFile(Path.Combine(_pscanServInstallPath, "BuildCMS.jar"));
            // The patch entry for this file is keyed by its bare file name, because ExistFile uses
            // Path.GetFileName.
            isInstalled &= ExistFile(Path.Combine(_pscanServInstallPath, @"asdts-x64\asdtstpdflibw.dll"));

            status.ModuleInstalled = isInstalled;
        }

        /// <summary>
        /// アマノ証明書のインストール済み状態を取得する。
        /// </summary>
        /// <param name="status"></param>
        /// <remarks>
        /// アマノ証明書の有効期限が切れている場合や、インストール場所が誤っている場合も取得できるよう実装すること。
        /// </remarks>
        private void InspectVelbebexCertInstalled(DiagnosticResult status)
        {
            // The installed flags start true and are ANDed with each rule's presence. The
            // misplacement flag starts false, and any duplicate match or cross-store match sets
            // it.
            bool isRootCAInstalled = true;
            bool isIntermediateCAInstalled = true;
            bool isWrongPosition = false;

            // ・各パッチの情報を取得する。

            CertificateRequirement rootCA2023Rule = Policy.VelbebexCertificates.RootCA2023;
            CertificateRequirement rootCA3Rule = Policy.VelbebexCertificates.RootCA3;
            CertificateRequirement intermediateCA2024Rule = Policy.VelbebexCertificates.IntermediateCA2024;
            CertificateRequirement intermediateCA3Rule = Policy.VelbebexCertificates.IntermediateCA3;

            // ルートCA
            try
            {
                // 証明書ストアを開く。
                using (X509StoreManager cmStore = new X509StoreManager(rootCA2023Rule.CorrectStoreName, StoreLocation.CurrentUser))
                {
                    // The store comes from the RootCA2023 rule, and both root rules are searched
                    // in it.
                    X509Store store = cmStore.GetStore();
                    // OpenExistingOnly throws when the store does not exist. The catch then marks
                    // roots as not installed and sets both root entries to a failed state.
                    store.Open(OpenFlags.OpenExistingOnly);

                    // The certificates are copied into an array once so the several rule queries
                    // below run over the same set.
                    X509Certificate2[] certs = store.Certificates.OfType<X509Certificate2>().ToArray();


                    // DG_SHA256_RootCA_2023に該当する証明書があるかを確認する。

                    X509Certificate2[] findCerts = certs.Where(item => rootCA2023Rule.IsMatch(item)).ToArray();
                    // Both root rules must match for roots to count as installed; one missing rule
                    // makes CertInstalled false.
                    isRootCAInstalled &= (0 != findCerts.Length);

                    if (0 != findCerts.Length)
                    {
                        // When there are several matches, only the first one's name is displayed.
                        SetPatchState(rootCA2023Rule.PatchId, GetCertificateDisplayName(findCerts[0]), PatchState.Patched);

                        // Two or more certificates matching the same rule in the correct store are
                        // also reported as wrong placement.
                        if (1 < findCerts.Length)
                        {
                            isWrongPosition = true;
                        }
                    }
                    else
                    {
                        SetPatchState(rootCA2023Rule.PatchId, string.Empty, PatchState.Unpatched);
                    }


                    // DG_RootCA_3に該当する証明書があるかを確認する。

                    findCerts = certs.Where(item => rootCA3Rule.IsMatch(item)).ToArray();
                    isRootCAInstalled &= (0 != findCerts.Length);

                    if (0 != findCerts.Length)
                    {
                        SetPatchState(rootCA3Rule.PatchId, GetCertificateDisplayName(findCerts[0]), PatchState.Patched);

                        if (1 < findCerts.Length)
                        {
                            isWrongPosition = true;
                        }
                    }
                    else
                    {
                        SetPatchState(rootCA3Rule.PatchId, string.Empty, PatchState.Unpatched);
                    }

                    // 中間CAのインストール誤りを確認する。

                    if (certs.Any(item => intermediateCA2024Rule.IsMatch(item) || intermediateCA3Rule.IsMatch(item)))
                    {
                        // An intermediate certificate found in the root store counts as misplaced,
                        // even if it is also correctly installed elsewhere.
                        isWrongPosition = true;
                    }

                    // The store is closed inside the using block, before the X509StoreManager is
                    // disposed.
                    store.Close();
                }
            }
            catch (Exception ex)
            {
                // A failure here affects only the root result; the intermediate and personal-store
                // checks still run.
                isRootCAInstalled = false;
                Logger.Warn("ルートCA証明書のインストール済み判定に失敗しました。", ex);

                SetPatchState(rootCA2023Rule.PatchId, "判定失敗", PatchState.Info);
                SetPatchState(rootCA3Rule.PatchId, "判定失敗", PatchState.Info);
            }


            // 中間CA
            try
            {
                // 証明書ストアを開く。
                using (X509StoreManager cmStore = new X509StoreManager(intermediateCA2024Rule.CorrectStoreName, StoreLocation.CurrentUser))
                {
                    // Both intermediate rules are searched in the store named by the
                    // IntermediateCA2024 rule.
                    X509Store store = cmStore.GetStore();
                    store.Open(OpenFlags.OpenExistingOnly);

                    X509Certificate2[] certs = store.Certificates.OfType<X509Certificate2>().ToArray();


                    // DG_SHA256_IntermediateCA_2024に該当する証明書があるかを確認する。

                    X509Certificate2[] findCerts = certs.Where(item => intermediateCA2024Rule.IsMatch(item)).ToArray();
                    // Both intermediate rules must match, just as both roots must.
                    isIntermediateCAInstalled &= (0 != findCerts.Length);

                    if (0 != findCerts.Length)
                    {
                        SetPatchState(intermediateCA2024Rule.PatchId, GetCertificateDisplayName(findCerts[0]), PatchState.Patched);

                        if (1 < findCerts.Length)
                        {
                            isWrongPosition = true;
                        }
                    }
                    else
                    {
                        SetPatchState(intermediateCA2024Rule.PatchId, string.Empty, PatchState.Unpatched);
                    }


                    // DG_IntermediateCA_3に該当する証明書があるかを確認する。

                    findCerts = certs.Where(item => intermediateCA3Rule.IsMatch(item)).ToArray();
                    isIntermediateCAInstalled &= (0 != findCerts.Length);

                    if (0 != findCerts.Length)
                    {
                        SetPatchState(intermediateCA3Rule.PatchId, GetCertificateDisplayName(findCerts[0]), PatchState.Patched);

                        if (1 < findCerts.Length)
                        {
                            isWrongPosition = true;
                        }
                    }
                    else
                    {
                        SetPatchState(intermediateCA3Rule.PatchId, string.Empty, PatchState.Unpatched);
                    }


                    // ルートCAのインストール誤りを確認する。

                    if (certs.Any(item => rootCA2023Rule.IsMatch(item) || rootCA3Rule.IsMatch(item)))
                    {
                        // This mirrors the root-store check: a root certificate sitting in the
                        // intermediate store counts as misplaced.
                        isWrongPosition = true;
                    }

                    store.Close();
                }
            }
            catch (Exception ex)
            {
                // isWrongPosition keeps whatever the root section already set.
                isIntermediateCAInstalled = false;
                Logger.Warn("中間CA証明書のインストール済み判定に失敗しました。", ex);

                SetPatchState(intermediateCA2024Rule.PatchId, "判定失敗", PatchState.Info);
                SetPatchState(intermediateCA3Rule.PatchId, "判定失敗", PatchState.Info);
            }


            // ローカルコンピューターにインストールされた証明書。個人
            try
            {
                // 証明書ストアを開く。
                using (X509StoreManager cmStore = new X509StoreManager(StoreName.My, StoreLocation.LocalMachine))
                {
                    // A match for any of the four rules in the machine-wide personal store means a
                    // certificate is misplaced.
                    X509Store store = cmStore.GetStore();
                    store.Open(OpenFlags.OpenExistingOnly);

                    X509Certificate2[] certs = store.Certificates.OfType<X509Certificate2>().ToArray();

                    // DG_SHA256_RootCA_2023に該当する証明書があるかを確認する。
                    // DG_RootCA_3に該当する証明書があるかを確認する。
                    // DG_SHA256_IntermediateCA_2024に該当する証明書があるかを確認する。
                    // DG_IntermediateCA_3に該当する証明書があるかを確認する。

                    isWrongPosition |= certs.Any(item => rootCA2023Rule.IsMatch(item) || rootCA3Rule.IsMatch(item) || intermediateCA2024Rule.IsMatch(item) || intermediateCA3Rule.IsMatch(item));

                    store.Close();
                }

                // ログインユーザにインストールされた証明書。個人
                using (X509StoreManager cmStore = new X509StoreManager(StoreName.My, StoreLocation.CurrentUser))
                {
                    X509Store store = cmStore.GetStore();
                    store.Open(OpenFlags.OpenExistingOnly);

                    X509Certificate2[] certs = store.Certificates.OfType<X509Certificate2>().ToArray();

                    // DG_SHA256_RootCA_2023に該当する証明書があるかを確認する。
                    // DG_RootCA_3に該当する証明書があるかを確認する。
                    // DG_SHA256_IntermediateCA_2024に該当する証明書があるかを確認する。
                    // DG_IntermediateCA_3に該当する証明書があるかを確認する。

                    isWrongPosition |= certs.Any(item => rootCA2023Rule.IsMatch(item) || rootCA3Rule.IsMatch(item) || intermediateCA2024Rule.IsMatch(item) || intermediateCA3Rule.IsMatch(item));

                    store.Close();
                }
            }
            catch (Exception ex)
            {
                // No patch entry is written for this failure, and CertInstalled is unaffected
                // because the personal stores only feed the misplacement flag.
                Logger.Warn("個人証明書への誤配置判定に失敗しました。", ex);
            }


            // ・各項目の評価を取得する。

            status.CertInstalled = isRootCAInstalled && isIntermediateCAInstalled;
            // True if any section found a duplicate or a certificate in a store other than its
            // correct one.
            status.CertInstalledWrongPosition = isWrongPosition;
        }

        /// <summary>
        /// タイムスタンプの利用状況を取得する。
        /// </summary>
        /// <param name="status"></param>
        /// <param name="navigator"></param>
        private void InspectTimestampUsage(DiagnosticResult status, XPathNavigator navigator)
        {
            // ・各種初期化を行う。

            status.UseVelbebexTS = false;
            // All three flags are reset first, so every early return or exception path leaves them
            // false unless they were set before the failure.
            status.UseNonVelbebexTS = false;
            status.UseMultipleTimestampSetting = false;

            try
            {
                // ・タイムスタンプの利用状況を設定ファイルから調査する。

                // 重複接続設定なし時の情報。

                XPathNavigator tsaSettings = navigator.SelectSingleNode(XPATH_TSADIALOGSETTINGS);

                // A missing panel returns before the dg_tsa rows are counted, so
                // UseMultipleTimestampSetting stays false.
                if (tsaSettings == null)
                {
                    SetPatchState(PatchIds.TimeStampServer, "(未設定)", PatchState.Info);
                    return;
                }

                // A missing tsa control is read as an empty string, which is shown as unset.
                string tsa = tsaSettings.SelectSingleNode("./control[@id='tsa']")?.Value ?? string.Empty;
                SetPatchState(PatchIds.TimeStampServer, string.IsNullOrEmpty(tsa) ? "(未設定)" : tsa, PatchState.Info);


                // The check is a plain prefix match on the fixed literal, so any TSA name starting
                // with it counts as the Velbebex service.
                status.UseVelbebexTS = tsa.StartsWith("アマノ");        // アマノである。
                // An empty TSA value leaves both flags false, so a blank setting is never reported
                // as non-Velbebex.
                status.UseNonVelbebexTS = !string.IsNullOrEmpty(tsa) && !tsa.StartsWith("アマノ");        // 設定されているが、アマノではない。


                // 重複接続設定あり時の情報。

                XPathNodeIterator rows = navigator.Select(XPATH_DG_TSA_ROW);

                // Zero or one row gives false and two or more give true; Count walks the whole
                // selection.
                status.UseMultipleTimestampSetting = rows.Count > 1;
            }
            catch (Exception ex)
            {
                Logger.Warn("タイムスタンプサービスの利用判定に失敗しました。", ex);
                // Flags assigned before the exception keep their values; only the patch entry is
                // replaced by the failure text.
                SetPatchState(PatchIds.TimeStampServer, "判定失敗", PatchState.Info);
            }
        }

        /// <summary>
        /// ベーシック認証の設定状況を取得する。
        /// </summary>
        /// <param name="status"></param>
        /// <param name="navigator"></param>
        private void InspectConnectionConfigured(DiagnosticResult status, XPathNavigator navigator)
        {
            try
            {
                // ・タイムスタンプサーバへの接続設定の設定状況を設定ファイルから確認する。

                // user/password は ベーシック認証（旧式）に対し「あり / なし」で評価する。
                // 設定されていれば認証情報がマスキングされている状態もふくむため。

                XPathNavigator tsaSettings = navigator.SelectSingleNode(XPATH_TSADIALOGSETTINGS);

                // Without the dialog panel, basic authentication is reported as unconfigured and
                // the entry shows that the timestamp is unset.
                if (tsaSettings == null)
                {
                    SetPatchState(PatchIds.VelbebexBasicAuth, "(タイムスタンプ未設定)", PatchState.Info);
                    status.ConnectionConfigured = false;
                    return;
                }


                // The license control holds either the path of the basic-auth side file
                // (file-backed form) or a plain ID (compatible form). The code below tells the two
                // apart.
                string license = tsaSettings.SelectSingleNode("./control[@id='velbebexLicense']")?.Value ?? string.Empty;
                string password = tsaSettings.SelectSingleNode("./control[@id='velbebexPassword']")?.Value ?? string.Empty;
                bool isBasicAuthOld = false;

                // This is the same fixed path TimestampServerSettings writes to and stores in the
                // license control.
                string basicAuthFilePath = Path.Combine(Installation.ProgramDataDir, "TimestampBasicAuth.txt");

                // The license must equal the path exactly, case and slashes included, here; the
                // loader compares case-insensitively with / and \ alike, so the two can disagree.
                if (license == basicAuthFilePath && File.Exists(basicAuthFilePath))
                {
                    // In the file-backed form, only the presence of a password is checked; the
                    // side file's content is not read.
                    isBasicAuthOld = !String.IsNullOrEmpty(password);
                }
                else
                {
                    // Amanoベーシック認証から取得したValueは(basicAuthIdだけで、ケース1,2では各 他ツールのパスが格納される）
                    // ケース: license/password が設定されていれば、ベーシック認証が 有効であるといえる。

                    if (!String.IsNullOrEmpty(license)
                        && !license.Contains(@"/")
                        && !license.Contains(@"\")
                        && !File.Exists(license)
                        && password.StartsWith(SECURE_PREFIX))
                    {
                        isBasicAuthOld = true;
                    }
                }

                // The value is always empty here; only the state says whether basic authentication
                // is configured.
                SetPatchState(PatchIds.VelbebexBasicAuth, "", isBasicAuthOld ? PatchState.Patched : PatchState.Unpatched);
                status.ConnectionConfigured = isBasicAuthOld;
            }
            catch (Exception ex)
            {
                Logger.Warn("ベーシック認証の設定判定に失敗しました。", ex);
                SetPatchState(PatchIds.VelbebexBasicAuth, "判定失敗", PatchState.Info);
                // On failure, ConnectionConfigured is forced to false in case an earlier line had
                // set it.
                status.ConnectionConfigured = false;
            }
        }

        /// <summary>
        /// Returns true only when the file exists and, if a minimum version is given, its
        /// FileVersion compares at or above it. Every path records a patch entry under the bare
        /// file name.
        /// </summary>
        private bool ExistFile(string path, string requiredMinVersion = "", bool includeOldFormat = true)
        {
            bool exist = File.Exists(path);

            // ファイルが存在しない or 必要バージョンが不明の場合は、ファイルの存否のみを評価結果とする。
            if (!exist || String.IsNullOrEmpty(requiredMinVersion))
            {
                // When no minimum version is given, the entry is Patched or Unpatched by existence
                // alone, with an empty value.
                SetPatchState(Path.GetFileName(path), string.Empty, exist ? PatchState.Patched : PatchState.Unpatched);

                return exist;
            }

            // ・以下、ファイルが存在し、かつ、必要バージョンが不明ではない場合の処理を実施する。

            // ファイルのバージョンを取得する。
            FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(path);
            // With no file version the file counts as not installed, even though it exists.
            if (versionInfo == null || versionInfo.FileVersion == null)
            {
                // The Info state with an empty value distinguishes an unversioned file from a
                // missing one, whose entry would be Unpatched.
                SetPatchState(Path.GetFileName(path), string.Empty, PatchState.Info);
                return false;
            }

            var curVerStr = versionInfo.FileVersion;
            // The entry shows the raw version string even when the checks below reject it.
            SetPatchState(Path.GetFileName(path), curVerStr, PatchState.Info);

            var normalizedVerStr = curVerStr.Replace(',', '.');
            // With includeOldFormat false, any comma in the version string rejects the file
            // outright, before any comparison.
            if (!includeOldFormat && normalizedVerStr != curVerStr)
            {
                return false;
            }

            normalizedVerStr = Regex.Replace(normalizedVerStr, @"\s+", "");

            // バージョン比較を行う。
            int result = CommonUtil.DiffVersions(normalizedVerStr, requiredMinVersion);

            // A non-negative DiffVersions result is taken to mean the current version meets the
            // minimum.
            return 0 <= result;
        }

        private string GetCertificateDisplayName(X509Certificate2 certificate)
        {
            if (certificate == null)
            {
                return string.Empty;
            }

            // SimpleName comes from the subject, not the issuer; the thumbprint is used when the
            // subject yields no name.
            string subjectName = certificate.GetNameInfo(X509NameType.SimpleName, forIssuer: false);
            return !string.IsNullOrEmpty(subjectName) ? subjectName : (certificate.Thumbprint ?? string.Empty);
        }

        private void SetPatchState(string name, string value, PatchState state)
        {
            // A new PatchInfo replaces any earlier entry of the same name.
            _patches[name] = new PatchInfo(name, value, state);
        }

        #endregion
    }
}
