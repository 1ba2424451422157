/*
 * Holds the diagnostic flags for install state, process state and timestamp settings, plus the
 * patch states. Every flag starts false, and Patches starts as an empty array rather than null, so
 * it can be enumerated without a null check.
 */
using TimestampSupport.WebApi;

namespace TimestampSupport.Diagnostic
{
    class DiagnosticResult
    {
        // VelbebexTimeStamp導入状態 
        public bool PscanServInstalled = false;
        public bool ModuleInstalled = false;
        public bool CertInstalled = false;
        public bool CertInstalledWrongPosition = false;
        // PscanServプロセス 実行状態
        public bool PscanServExecuted = false;
        // TimeStamp設定
        public bool UseVelbebexTS = false;
        public bool UseNonVelbebexTS = false;
        public bool UseMultipleTimestampSetting = false;
        public bool ConnectionConfigured = false;
        // タイムスタンプ選択有無
        public bool TSSelected => UseVelbebexTS || UseNonVelbebexTS;
        // 更新状態
        public PatchInfo[] Patches = new PatchInfo[0];
    }
}
