/*
 * Reads the installed product's version and its patch states, finds a license serial, and sends
 * them to a web API as one environment record. Report runs DiagnosticInspector, then GetSerialInfo
 * tries related product IDs until one has a codeword. Missing install data, a missing serial, a
 * failed send and any exception all log and return I_ActionSkipped; only a successful send returns
 * OK.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TimestampSupport.PscanServ;
using TimestampSupport.Utility.LateBinding;
using TimestampSupport.WebApi;

namespace TimestampSupport.Diagnostic
{
    class DiagnosticResultReporter
    {
        // 2026年5月保守リリース 更新固有の整数リビジョン番号
        const long KbRevision26M5 = 202605;

        // ライセンス取得時に順に照会する製品IDのグループ
        readonly List<int[]> SameProductIds = new List<int[]> {
            new[]{ 2430, 2429, 2425, 2420 },
            new[]{ 2431, 2502, 2500 }
        };

        public int Report(bool showNetworkCredential)
        {
            var productVersion = Installation.ProductVersion;
            var installDir = Installation.InstallDir;
            // Both values are needed: the install directory feeds the inspector and the version
            // goes into the record, so it returns before any inspection or network call.
            if (string.IsNullOrEmpty(productVersion) || string.IsNullOrEmpty(installDir))
            {
                Logger.Warn("PscanServの情報を取得できなかったため処理をスキップします。", null);
                return App.ExitCode.I_ActionSkipped;
            }

            try
            {
                var inspector = new DiagnosticInspector(installDir);
                var diagnosticResult = inspector.Inspect();

                var productId = Installation.ProductID;
                var serialInfo = GetSerialInfo(productId);
                // Null means the last candidate ID threw an exception. The throw is caught below,
                // so it also ends as I_ActionSkipped.
                if (serialInfo == null || string.IsNullOrEmpty(serialInfo.Serial))
                {
                    throw new ApplicationException(
                        $"シリアル番号未登録 productID:{productId}");
                }

                var envInfo = new EnvironmentInfo
                {
                    CpuId = serialInfo.CpuID,
                    LicenseList = new List<ModuleInfo>
                    {
                        new ModuleInfo
                        {
                            // One license entry is sent, built from the candidate that ended the
                            // search.
                            Serial = serialInfo.Serial,
                            Codeword = serialInfo.Codeword,
                            ProductVersion = productVersion,
                            KbRevision = KbRevision26M5,
                            Patches = diagnosticResult.Patches.ToList()
                        }
                    }
                };

                var webApiClient = new WebApiClient(showNetworkCredential, 10000);
                var isSendSuccess = webApiClient.SendEnvironment(envInfo);
                if (!isSendSuccess)
                {
                    Logger.Warn("保守結果の送信に失敗しました。処理をスキップします。", null);
                    // The patch list is logged, one line per patch as name, value and state, so
                    // the results are still in the log when the send fails.
                    var sb = new StringBuilder();
                    sb.AppendLine("------ 保守結果 ------");
                    foreach (var patch in diagnosticResult.Patches)
                    {
                        sb.AppendLine($"  {patch.Name}, {patch.Value}, {patch.State}");
                    }
                    sb.Append("----------------------");
                    Logger.Info(sb.ToString());
                    return App.ExitCode.I_ActionSkipped;
                }
                return App.ExitCode.OK;
            }
            catch (Exception ex)
            {
                Logger.Warn($"予期せぬエラーが発生しました。処理をスキップします。 ex: {ex}", null);
                return App.ExitCode.I_ActionSkipped;
            }
        }

        /// <summary>
        /// Tries the IDs of the first SameProductIds group that contains productId, in listed
        /// order, or productId alone if no group has it. For example, 2429 tries 2430, then 2429,
        /// 2425 and 2420, stopping at the first one with a codeword. If none has a codeword, it
        /// returns the last object loaded, which has no codeword.
        /// </summary>
        LicenseConfigLateBinding GetSerialInfo(int productId)
        {
            var productIds = SameProductIds.FirstOrDefault(list => list.Contains(productId));
            if (productIds == null || productIds.Length == 0)
            {
                productIds = new[] { productId };
            }

            LicenseConfigLateBinding serialInfo = null;
            foreach (var id in productIds)
            {
                try
                {
                    serialInfo = new LicenseConfigLateBinding(id.ToString());
                    serialInfo.Load();
                    if (!string.IsNullOrEmpty(serialInfo.Codeword))
                    {
                        Logger.Info($"Get License {id}.");
                        break;
                    }
                    Logger.Info($"Get License skipped {id}. reason: codeword not found");
                }
                catch (Exception ex)
                {
                    Logger.Info($"Get License skipped {id}. reason: {ex}");
                    // An earlier load is dropped here, so a throw on the final ID makes the method
                    // return null.
                    serialInfo = null;
                    continue;
                }
            }

            return serialInfo;
        }
    }
}
