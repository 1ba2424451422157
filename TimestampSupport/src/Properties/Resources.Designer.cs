namespace TimestampSupport.Properties {
    using System;
    
    
    /// <summary>
    ///   ローカライズされた文字列などを検索するための、厳密に型指定されたリソース クラスです。
    /// </summary>
    // このクラスは StronglyTypedResourceBuilder クラスが ResGen
    // または Visual Studio のようなツールを使用して自動生成されました。
    // メンバーを追加または削除するには、.ResX ファイルを編集して、/str オプションと共に
    // ResGen を実行し直すか、または VS プロジェクトをビルドし直します。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   このクラスで使用されているキャッシュされた ResourceManager のインスタンスを返します。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("TimestampSupport.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   厳密に型指定されたこのリソース クラスを使用して、すべての検索リソースに対した
        ///   現在のスレッドの CurrentUICulture プロパティをオーバーライドします。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   aatltsrsaca2024.der に類似した型 System.Byte[] のローカライズされたリソースを検索します。
        /// </summary>
        internal static byte[] aatltsrsaca2024 {
            get {
                object obj = ResourceManager.GetObject("aatltsrsaca2024", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   asdtst.dll に類似した型 System.Byte[] のローカライズされたリソースを検索します。
        /// </summary>
        internal static byte[] asdtsx64_asdtst {
            get {
                object obj = ResourceManager.GetObject("asdtsx64_asdtst", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   asdtstComm.dll に類似した型 System.Byte[] のローカライズされたリソースを検索します。
        /// </summary>
        internal static byte[] asdtsx64_asdtstcomm {
            get {
                object obj = ResourceManager.GetObject("asdtsx64_asdtstcomm", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   asdtstimprt.dll に類似した型 System.Byte[] のローカライズされたリソースを検索します。
        /// </summary>
        internal static byte[] asdtsx64_asdtstimprt {
            get {
                object obj = ResourceManager.GetObject("asdtsx64_asdtstimprt", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   asdtstPDFLIBW.dll に類似した型 System.Byte[] のローカライズされたリソースを検索します。
        /// </summary>
        internal static byte[] asdtsx64_asdtstpdflibw {
            get {
                object obj = ResourceManager.GetObject("asdtsx64_asdtstpdflibw", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   asdtstUtil.dll に類似した型 System.Byte[] のローカライズされたリソースを検索します。
        /// </summary>
        internal static byte[] asdtsx64_asdtstutil {
            get {
                object obj = ResourceManager.GetObject("asdtsx64_asdtstutil", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   asdtstUtilENU.dll に類似した型 System.Byte[] のローカライズされたリソースを検索します。
        /// </summary>
        internal static byte[] asdtsx64_asdtstutilENU {
            get {
                object obj = ResourceManager.GetObject("asdtsx64_asdtstutilENU", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   asdtstUtilJPN.dll に類似した型 System.Byte[] のローカライズされたリソースを検索します。
        /// </summary>
        internal static byte[] asdtsx64_asdtstutilJPN {
            get {
                object obj = ResourceManager.GetObject("asdtsx64_asdtstutilJPN", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   asdtstzlib1.dll に類似した型 System.Byte[] のローカライズされたリソースを検索します。
        /// </summary>
        internal static byte[] asdtsx64_asdtstzlib1 {
            get {
                object obj = ResourceManager.GetObject("asdtsx64_asdtstzlib1", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   concrt140.dll に類似した型 System.Byte[] のローカライズされたリソースを検索します。
        /// </summary>
        internal static byte[] asdtsx64_concrt140 {
            get {
                object obj = ResourceManager.GetObject("asdtsx64_concrt140", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   legacy_stdio_definitions.lib に類似した型 System.Byte[] のローカライズされたリソースを検索します。
        /// </summary>
        internal static byte[] asdtsx64_legacy {
            get {
                object obj = ResourceManager.GetObject("asdtsx64_legacy", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   libcrypto-3-x64.dll に類似した型 System.Byte[] のローカライズされたリソースを検索します。
        /// </summary>
        internal static byte[] asdtsx64_libcrypto_3_x64 {
            get {
                object obj = ResourceManager.GetObject("asdtsx64_libcrypto_3_x64", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   mfc140.dll に類似した型 System.Byte[] のローカライズされたリソースを検索します。
        /// </summary>
        internal static byte[] asdtsx64_mfc140 {
            get {
                object obj = ResourceManager.GetObject("asdtsx64_mfc140", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   mfc140u.dll に類似した型 System.Byte[] のローカライズされたリソースを検索します。
        /// </summary>
        internal static byte[] asdtsx64_mfc140u {
            get {
                object obj = ResourceManager.GetObject("asdtsx64_mfc140u", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   mfcm140.dll に類似した型 System.Byte[] のローカライズされたリソースを検索します。
        /// </summary>
        internal static byte[] asdtsx64_mfcm140 {
            get {
                object obj = ResourceManager.GetObject("asdtsx64_mfcm140", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   mfcm140u.dll に類似した型 System.Byte[] のローカライズされたリソースを検索します。
        /// </summary>
        internal static byte[] asdtsx64_mfcm140u {
            get {
                object obj = ResourceManager.GetObject("asdtsx64_mfcm140u", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   msvcp140.dll に類似した型 System.Byte[] のローカライズされたリソースを検索します。
        /// </summary>
        internal static byte[] asdtsx64_msvcp140 {
            get {
                object obj = ResourceManager.GetObject("asdtsx64_msvcp140", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   msvcp140_1.dll に類似した型 System.Byte[] のローカライズされたリソースを検索します。
        /// </summary>
        internal static byte[] asdtsx64_msvcp140_1 {
            get {
                object obj = ResourceManager.GetObject("asdtsx64_msvcp140_1", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   msvcp140_2.dll に類似した型 System.Byte[] のローカライズされたリソースを検索します。
        /// </summary>
        internal static byte[] asdtsx64_msvcp140_2 {
            get {
                object obj = ResourceManager.GetObject("asdtsx64_msvcp140_2", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   msvcp140_atomic_wait.dll に類似した型 System.Byte[] のローカライズされたリソースを検索します。
        /// </summary>
        internal static byte[] asdtsx64_msvcp140_atomic_wait {
            get {
                object obj = ResourceManager.GetObject("asdtsx64_msvcp140_atomic_wait", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   msvcp140_codecvt_ids.dll に類似した型 System.Byte[] のローカライズされたリソースを検索します。
        /// </summary>
        internal static byte[] asdtsx64_msvcp140_codecvt_ids {
            get {
                object obj = ResourceManager.GetObject("asdtsx64_msvcp140_codecvt_ids", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   tti.dll に類似した型 System.Byte[] のローカライズされたリソースを検索します。
        /// </summary>
        internal static byte[] asdtsx64_tti {
            get {
                object obj = ResourceManager.GetObject("asdtsx64_tti", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   vccorlib140.dll に類似した型 System.Byte[] のローカライズされたリソースを検索します。
        /// </summary>
        internal static byte[] asdtsx64_vccorlib140 {
            get {
                object obj = ResourceManager.GetObject("asdtsx64_vccorlib140", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   vcruntime140.dll に類似した型 System.Byte[] のローカライズされたリソースを検索します。
        /// </summary>
        internal static byte[] asdtsx64_vcruntime140 {
            get {
                object obj = ResourceManager.GetObject("asdtsx64_vcruntime140", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   vcruntime140_1.dll に類似した型 System.Byte[] のローカライズされたリソースを検索します。
        /// </summary>
        internal static byte[] asdtsx64_vcruntime140_1 {
            get {
                object obj = ResourceManager.GetObject("asdtsx64_vcruntime140_1", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   AT_SPDFLib_W.dll に類似した型 System.Byte[] のローカライズされたリソースを検索します。
        /// </summary>
        internal static byte[] AT_SPDFLib_W {
            get {
                object obj = ResourceManager.GetObject("AT_SPDFLib_W", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   AT_TSTLib.dll に類似した型 System.Byte[] のローカライズされたリソースを検索します。
        /// </summary>
        internal static byte[] AT_TSTLib {
            get {
                object obj = ResourceManager.GetObject("AT_TSTLib", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   AT_UtilLib.dll に類似した型 System.Byte[] のローカライズされたリソースを検索します。
        /// </summary>
        internal static byte[] AT_UtilLib {
            get {
                object obj = ResourceManager.GetObject("AT_UtilLib", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   BuildCMS.exe に類似した型 System.Byte[] のローカライズされたリソースを検索します。
        /// </summary>
        internal static byte[] BuildCMS {
            get {
                object obj = ResourceManager.GetObject("BuildCMS", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   BuildCMS.exe に類似した型 System.Byte[] のローカライズされたリソースを検索します。
        /// </summary>
        internal static byte[] BuildCMS_jre17 {
            get {
                object obj = ResourceManager.GetObject("BuildCMS_jre17", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   ca3der.der に類似した型 System.Byte[] のローカライズされたリソースを検索します。
        /// </summary>
        internal static byte[] ca3der {
            get {
                object obj = ResourceManager.GetObject("ca3der", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   diagnostic_highlight.png に類似した System.Drawing.Bitmap 型のローカライズされたリソースを検索します。
        /// </summary>
        internal static System.Drawing.Bitmap DiagnosticHighlightImage {
            get {
                object obj = ResourceManager.GetObject("DiagnosticHighlightImage", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   diagnostic.png に類似した System.Drawing.Bitmap 型のローカライズされたリソースを検索します。
        /// </summary>
        internal static System.Drawing.Bitmap DiagnosticImage {
            get {
                object obj = ResourceManager.GetObject("DiagnosticImage", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   {&quot;result&quot;:{&quot;ts&quot;:%d,&quot;ta&quot;:%d,&quot;stamp&quot;:%d,&quot;stampa&quot;:%d}} に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        internal static string DiagnosticTimestampMessage {
            get {
                return ResourceManager.GetString("DiagnosticTimestampMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   稼働状態の診断 に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        internal static string DiagnosticTimestampTitle {
            get {
                return ResourceManager.GetString("DiagnosticTimestampTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   docrsarootca2023.der に類似した型 System.Byte[] のローカライズされたリソースを検索します。
        /// </summary>
        internal static byte[] docrsarootca2023 {
            get {
                object obj = ResourceManager.GetObject("docrsarootca2023", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   HGTimeStamp.jar に類似した型 System.Byte[] のローカライズされたリソースを検索します。
        /// </summary>
        internal static byte[] HGTimeStamp {
            get {
                object obj = ResourceManager.GetObject("HGTimeStamp", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   HGTimeStampConfig.jar に類似した型 System.Byte[] のローカライズされたリソースを検索します。
        /// </summary>
        internal static byte[] HGTimeStampConfig {
            get {
                object obj = ResourceManager.GetObject("HGTimeStampConfig", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   latest.png に類似した System.Drawing.Bitmap 型のローカライズされたリソースを検索します。
        /// </summary>
        internal static System.Drawing.Bitmap LatestImage {
            get {
                object obj = ResourceManager.GetObject("LatestImage", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   timestamp.ico に類似した System.Drawing.Icon 型のローカライズされたリソースを検索します。
        /// </summary>
        internal static System.Drawing.Icon Logo {
            get {
                object obj = ResourceManager.GetObject("Logo", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   OCRSample.png に類似した型 System.Byte[] のローカライズされたリソースを検索します。
        /// </summary>
        internal static byte[] OCRSample {
            get {
                object obj = ResourceManager.GetObject("OCRSample", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   PDFTimestampTypeA.jar に類似した型 System.Byte[] のローカライズされたリソースを検索します。
        /// </summary>
        internal static byte[] PDFTimestampTypeA {
            get {
                object obj = ResourceManager.GetObject("PDFTimestampTypeA", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   PDFTimestampTypeAConfig.jar に類似した型 System.Byte[] のローカライズされたリソースを検索します。
        /// </summary>
        internal static byte[] PDFTimestampTypeAConfig {
            get {
                object obj = ResourceManager.GetObject("PDFTimestampTypeAConfig", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   PscanServerが起動しました に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        internal static string PscanLaunchedMessage {
            get {
                return ResourceManager.GetString("PscanLaunchedMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   PscanServが起動していません に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        internal static string PscanRunningMessage {
            get {
                return ResourceManager.GetString("PscanRunningMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   SCRoot3ca.der に類似した型 System.Byte[] のローカライズされたリソースを検索します。
        /// </summary>
        internal static byte[] SCRoot3ca {
            get {
                object obj = ResourceManager.GetObject("SCRoot3ca", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   SyncTS64.exe に類似した型 System.Byte[] のローカライズされたリソースを検索します。
        /// </summary>
        internal static byte[] SyncTS64 {
            get {
                object obj = ResourceManager.GetObject("SyncTS64", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   タイムスタンプサーバへ接続中です に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        internal static string TSConnectionTestRunnningMessage {
            get {
                return ResourceManager.GetString("TSConnectionTestRunnningMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   接続診断 に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        internal static string TSConnectionTestRunnningTitle {
            get {
                return ResourceManager.GetString("TSConnectionTestRunnningTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   update_highlight.png に類似した System.Drawing.Bitmap 型のローカライズされたリソースを検索します。
        /// </summary>
        internal static System.Drawing.Bitmap UpdateHighlightImage {
            get {
                object obj = ResourceManager.GetObject("UpdateHighlightImage", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   update.png に類似した System.Drawing.Bitmap 型のローカライズされたリソースを検索します。
        /// </summary>
        internal static System.Drawing.Bitmap UpdateImage {
            get {
                object obj = ResourceManager.GetObject("UpdateImage", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   {&quot;result&quot;:{&quot;tdefcode&quot;:%d,&quot;tsdefcode&quot;:%d} } に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        internal static string UpdateTimestampMessage {
            get {
                return ResourceManager.GetString("UpdateTimestampMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   モジュールの更新開始 に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        internal static string UpdateTimestampTitle {
            get {
                return ResourceManager.GetString("UpdateTimestampTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   visibility.png に類似した System.Drawing.Bitmap 型のローカライズされたリソースを検索します。
        /// </summary>
        internal static System.Drawing.Bitmap VisibilityImage {
            get {
                object obj = ResourceManager.GetObject("VisibilityImage", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   visibility_off.gif.png に類似した System.Drawing.Bitmap 型のローカライズされたリソースを検索します。
        /// </summary>
        internal static System.Drawing.Bitmap VisibilityoffImage {
            get {
                object obj = ResourceManager.GetObject("VisibilityoffImage", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
    }
}
