/*
 * Reads and writes the timestamp server connection settings kept in the pscan config XML. The
 * basic-auth ID can sit inline (compatible format, password masked with SecretMask) or in a side
 * text file under ProgramData, whose path is then stored in the license control.
 * LoadConfigForBasic turns the tsaDialogSettings panel and the dg_tsa table into an instance,
 * resolving the ID and decoding the password. SaveConfig writes an instance back into both the
 * panel and one table row in the requested format; in compatible format it deletes the side file
 * once the XML is saved. Both return early when the panel or the table is absent.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using TimestampSupport.Operations.Config;
using TimestampSupport.WebApi;

namespace TimestampSupport.PscanServ
{
    /// <summary>
    /// タイムスタンプサーバー接続設定クラス
    /// </summary>
    public class TimestampServerSettings
    {
        //
        //--------------------------------------
        // 定数 static
        //--------------------------------------
        #region 定数 static

        private static readonly string XPATH_tsaDialogSettings = "//Product/panel[@id='TimeStampServer']/control[@id='tsaDialogSettings']/panel";
        /// <summary>
        /// This is the table element itself, needed as the parent when SaveConfig must append the
        /// first row.
        /// </summary>
        private static readonly string XPATH_dg_tsaRoot = "//Product/panel[@id='TimeStampServer']/control[@id='dg_tsa']";
        private static readonly string XPATH_dg_tsa = "//Product/panel[@id='TimeStampServer']/control[@id='dg_tsa']/row";
        /// <summary>
        /// This one path is both where the side file lives and the marker value written into the
        /// license control in file-backed form.
        /// </summary>
        private static readonly string BasicAuthFilePath = Path.Combine(Installation.ProgramDataDir, "TimestampBasicAuth.txt");

        #endregion


        //
        //--------------------------------------
        // プロパティ
        //--------------------------------------
        #region プロパティ

        public string Name { get; set; } = "アマノ";

        /// <summary>
        /// Loaded from the config, but SaveConfig writes the fixed literal instead of this value.
        /// </summary>
        public string TSA { get; set; } = string.Empty;

        /// <summary>
        /// SaveConfig writes "1" only in compatible format; otherwise the existing control value is
        /// left as it is.
        /// </summary>
        public string AuthenticateMethod { get; set; } = "0";

        public string Url { get; set; } = string.Empty;

        public string License { get; set; } = string.Empty;

        public string Password { get; set; } = string.Empty;

        /// <summary>
        /// The setter stores a clone, or a new ProxyServer for null, so this instance never shares
        /// the caller's proxy object.
        /// </summary>
        public ProxyServer Proxy
        {
            get
            {
                return _proxy;
            }
            set
            {
                if (value == null)
                {
                    _proxy = new ProxyServer();
                }
                else
                {
                    _proxy = value.Clone();
                }
            }
        }

        /// <summary>
        /// Set only when the config is loaded or the instance is cloned.
        /// </summary>
        public bool IsMultiSetting { get; private set; }

        /// <summary>
        /// The loader sets this when the license control pointed at the side file; the password is
        /// then taken as stored, without decoding.
        /// </summary>
        public bool IsBasicAuthFile { get; set; }

        /// <summary>
        /// These are the same three fields SaveConfig requires; when this is false, a save is
        /// skipped.
        /// </summary>
        public bool HasValue
        {
            get
            {
                return !String.IsNullOrEmpty(Url) && !String.IsNullOrEmpty(License) && !String.IsNullOrEmpty(Password);
            }
        }

        #endregion


        //
        //--------------------------------------
        // フィールド メンバ変数
        //--------------------------------------
        #region フィールド メンバ変数

        private ProxyServer _proxy = new ProxyServer();

        #endregion


        //
        //--------------------------------------
        // コンストラクタ s
        //--------------------------------------
        #region コンストラクタ s

        public TimestampServerSettings()
        {
        }

        #endregion


        //
        //--------------------------------------
        // パブリックメソッド
        //--------------------------------------
        #region パブリックメソッド

        /// <summary>
        /// 複製
        /// </summary>
        /// <returns></returns>
        public TimestampServerSettings Clone()
        {
            // Proxy is cloned here and again by its setter, so the copy shares no proxy state with
            // the source.
            return new TimestampServerSettings()
            {
                Name = Name,
                TSA = TSA,
                AuthenticateMethod = AuthenticateMethod,
                Url = Url,
                License = License,
                Password = Password,
                Proxy = Proxy.Clone(),
                IsMultiSetting = IsMultiSetting,
            };
        }

        /// <summary>
        /// 同じ設定かどうかを取得する。
        /// </summary>
        /// <param name="cmp"></param>
        /// <returns></returns>
        public bool IsSame(TimestampServerSettings cmp)
        {
            // URL
            if (Url.ToLower() != cmp.Url.ToLower())
            {
                // Only the URL is compared case-insensitively. Name, TSA and AuthenticateMethod
                // are not compared at all.
                return false;
            }

            // License
            if (License != cmp.License)
            {
                return false;
            }

            // Password
            if (Password != cmp.Password)
            {
                return false;
            }

            // Proxy
            if (!Proxy.IsSame(cmp.Proxy))
            {
                return false;
            }

            // True means the connection-relevant fields are equal in both instances.
            return true;
        }

        /// <summary>
        /// 設定情報を読み込む。
        /// </summary>
        /// <param name="configFilePath"></param>
        /// <returns></returns>
        public static TimestampServerSettings LoadConfigForBasic(string configFilePath)
        {
            // Any failure to open or parse the file is logged and returns null, not a default
            // instance.
            XPathNavigator navigator;
            try
            {
                XPathDocument doc = new XPathDocument(configFilePath);
                navigator = doc.CreateNavigator();
            }
            catch (Exception ex)
            {
                Logger.Error("PscanServ設定ファイルを開けません。", ex);
                return null;
            }

            XPathNavigator tsaSettings = navigator.SelectSingleNode(XPATH_tsaDialogSettings);

            if (tsaSettings == null)
            {
                Logger.Warn("タイムスタンプが未設定のため、処理をスキップします。");

                // タイムスタンプの使用設定が未設定の場合。
                return null;
            }

            // Both the dialog panel and the dg_tsa table must exist, or no settings object is
            // produced.
            if (navigator.SelectSingleNode(XPATH_dg_tsaRoot) == null)
            {
                Logger.Warn("タイムスタンプが未設定のため、処理をスキップします。");

                // タイムスタンプ情報取得テーブルが未定義の場合。
                return null;
            }

            var config = new TimestampServerSettings();

            // Name, tsa, authenticate_method, VelbebexLicense, VelbebexPassword,
            // url,  proxy, proxyAddress, proxyPort, logonProxy, proxyAccount, proxyPassword
            config.Name = PscanServXml.GetControlValue(tsaSettings, "tsname", "アマノ");
            // A missing control yields the given default, so an absent tsa becomes an empty
            // string.
            config.TSA = PscanServXml.GetControlValue(tsaSettings, "tsa", string.Empty);
            config.AuthenticateMethod = PscanServXml.GetControlValue(tsaSettings, "authenticate_method", "0");

            // license は、Amanoベーシック認証から取得したValueは（basicAuthIdだけで、ケース1,2では各 他ツールのパスが格納される）

            var license = PscanServXml.GetControlValue(tsaSettings, "velbebexLicense", string.Empty);
            // Both sides are lower-cased and forward slashes become backslashes before comparing.
            // For example, "c:/programdata/.../timestampbasicauth.txt" matches the stored path
            // written with backslashes and different case.
            if (license.ToLower().Replace('/', '\\') == BasicAuthFilePath.ToLower().Replace('/', '\\'))
            {
                // The license becomes the ID read from the side file, which is empty if the file
                // is missing or has no id= line.
                config.License = LoadBasicAuthFile(license);
                config.IsBasicAuthFile = true;
            }
            else if (!license.Contains(@"/") && !license.Contains(@"\") && !File.Exists(license))
            {
                // A value with no slash, no backslash and no existing file of that name is taken
                // as a plain ID.
                config.License = license;
            }
            else
            {
                // Any other path-like value, such as another tool's file path, is discarded, which
                // also skips loading the password and URL.
                config.License = String.Empty;
            }

            // license があるとき、ベーシック認証を 有効な設定と評価する。
            if (!String.IsNullOrEmpty(config.License))
            {
                // The password and URL are read only when a license was resolved, so HasValue
                // stays false otherwise.
                var password = PscanServXml.GetControlValue(tsaSettings, "velbebexPassword", string.Empty);
                // In compatible format the XML holds the masked form; it is decoded here so the
                // password in memory is plain, and SaveConfig encodes it again. The file-backed form
                // stores it plain.
                config.Password = config.IsBasicAuthFile ? password : SecretMask.Decode(password);

                config.Url = PscanServXml.GetControlValue(tsaSettings, "URL", string.Empty);
            }


            // Proxy Settings
            config.Proxy.IsEnabled = PscanServXml.GetControlValue(tsaSettings, "proxy", false);
            // The proxy settings are read regardless of whether basic authentication resolved.
            config.Proxy.Address = PscanServXml.GetControlValue(tsaSettings, "proxyAddress", string.Empty);
            config.Proxy.Port = PscanServXml.GetControlValue(tsaSettings, "proxyPort", string.Empty);
            config.Proxy.IsAuthRequired = PscanServXml.GetControlValue(tsaSettings, "logonProxy", false);
            config.Proxy.Account = PscanServXml.GetControlValue(tsaSettings, "proxyAccount", string.Empty);
            config.Proxy.Password = PscanServXml.GetControlValue(tsaSettings, "proxyPassword", string.Empty);


            // 重複接続設定の有無を確認。
            XPathNodeIterator rows = navigator.Select(XPATH_dg_tsa);

            // Two or more rows mean multiple settings. In that case Name keeps the panel's value.
            config.IsMultiSetting = (rows.Count > 1);

            if (!config.IsMultiSetting)
            {
                //
                // 重複接続設定がなくとも、サーバー名が入っていることがあるので、取得する。
                //

                if (rows.MoveNext())
                {
                    // With exactly one row, its tsname overrides the panel's name; a missing
                    // column keeps the current Name.
                    var row = rows.Current;
                    config.Name = PscanServXml.GetColValue(row, "tsname", config.Name);
                }
            }


            return config;
        }

        /// <summary>
        /// 設定情報を書き込む。
        /// </summary>
        /// <remarks>移行済みの場合は 既存情報を破棄する。</remarks>
        /// <param name="config"></param>
        /// <param name="configFilePath"></param>
        /// <returns></returns>
        public static int SaveConfig(TimestampServerSettings config, string configFilePath, bool isBasicAuthCompatibleFormat)
        {
            // An editable XmlDocument is used instead of XPathDocument because the nodes must be
            // modified and saved.
            var doc = new XmlDocument();
            try
            {
                doc.Load(configFilePath);
            }
            catch (Exception ex)
            {
                Logger.Error("PscanServ設定ファイルを開けません。", ex);
                // A load failure is an error code, while a missing panel or table is a skip code.
                return App.ExitCode.E_ConfigureTimestampServerConnection;
            }

            XmlNode tsaSettings = doc.SelectSingleNode(XPATH_tsaDialogSettings);

            if (tsaSettings == null)
            {
                Logger.Warn("タイムスタンプが未設定のため、処理をスキップします。");

                // タイムスタンプの使用設定が未設定の場合。
                return App.ExitCode.I_ActionSkipped;
            }

            XmlNode tsaRoot = doc.SelectSingleNode(XPATH_dg_tsaRoot);

            if (tsaRoot == null)
            {
                Logger.Warn("タイムスタンプが未設定のため、処理をスキップします。");

                // タイムスタンプ情報取得テーブルが未定義の場合。
                return App.ExitCode.I_ActionSkipped;
            }

            // The same condition as HasValue: without the URL, ID and password, nothing is
            // written.
            if (String.IsNullOrEmpty(config.Url) || String.IsNullOrEmpty(config.License) || String.IsNullOrEmpty(config.Password))
            {
                Logger.Warn("ベーシック認証が未設定のため、処理をスキップします。");

                // ベーシック認証が未設定ならばスキップする。
                return App.ExitCode.I_ActionSkipped;
            }

            try
            {
                PscanServXml.SetControlValue(tsaSettings, "tsname", config.Name);
                // The TSA control is always set to the fixed literal, regardless of config.TSA.
                PscanServXml.SetControlValue(tsaSettings, "tsa", @"アマノ");
                if (isBasicAuthCompatibleFormat)
                {
                    PscanServXml.SetControlValue(tsaSettings, "authenticate_method", @"1");
                }
                PscanServXml.SetControlValue(tsaSettings, "URL", config.Url);
                if (isBasicAuthCompatibleFormat)
                {
                    PscanServXml.SetControlValue(tsaSettings, "velbebexLicense", config.License);
                    PscanServXml.SetControlValue(tsaSettings, "velbebexPassword", SecretMask.Encode(config.Password));
                }
                else
                {
                    // If writing the file fails, nothing is saved, so the XML never points at a
                    // missing file.
                    if (!SaveBasicAuthFile(config.License))
                    {
                        // At this point only panel controls set above exist in memory; returning
                        // before doc.Save leaves the config file unchanged.
                        return App.ExitCode.E_SetBasicAuth;
                    }
                    // In file-backed form, the license control holds the side-file path and the
                    // password is written as given, without masking.
                    PscanServXml.SetControlValue(tsaSettings, "velbebexLicense", BasicAuthFilePath);
                    PscanServXml.SetControlValue(tsaSettings, "velbebexPassword", config.Password);
                }
                PscanServXml.SetControlValue(tsaSettings, "proxy", config.Proxy.IsEnabled);
                PscanServXml.SetControlValue(tsaSettings, "proxyAddress", config.Proxy.Address);
                PscanServXml.SetControlValue(tsaSettings, "proxyPort", config.Proxy.Port);
                PscanServXml.SetControlValue(tsaSettings, "logonProxy", config.Proxy.IsAuthRequired);
                PscanServXml.SetControlValue(tsaSettings, "proxyAccount", config.Proxy.Account);
                PscanServXml.SetControlValue(tsaSettings, "proxyPassword", config.Proxy.Password);


                // タイムスタンプテーブルの設定対象からアマノを探す。
                XmlNode targetRow = null;
                XmlNodeList rows = doc.SelectNodes(XPATH_dg_tsa);
                // The first row is the fallback target. Only a row whose tsname equals Name
                // replaces it.
                if (rows.Count > 0)
                {
                    targetRow = rows.Item(0);

                    // 同名の項目があれば、上書きする。
                    for (int i = 0; i < rows.Count; i++)
                    {
                        XmlNode row = rows.Item(i);
                        string ts = PscanServXml.GetColValue(row.CreateNavigator(), "tsname", String.Empty);
                        // With rows named "A" and "B" and Name "B", the second row is updated.
                        // With Name "C", the first row is overwritten.
                        if (ts == config.Name)
                        {
                            targetRow = row;
                            break;
                        }
                    }
                }
                else
                {
                    XmlElement child = doc.CreateElement("row");
                    // With no rows at all, a new empty row is appended under the table element and
                    // then filled.
                    targetRow = tsaRoot.AppendChild(child);
                }

                PscanServXml.SetColValue(targetRow, "tsname", config.Name);
                PscanServXml.SetColValue(targetRow, "tsa", @"アマノ");
                PscanServXml.SetColValue(targetRow, "url", config.Url);
                if (isBasicAuthCompatibleFormat)
                {
                    PscanServXml.SetColValue(targetRow, "license", config.License);
                    PscanServXml.SetColValue(targetRow, "password", SecretMask.Encode(config.Password));
                }
                else
                {
                    PscanServXml.SetColValue(targetRow, "license", BasicAuthFilePath);
                    PscanServXml.SetColValue(targetRow, "password", config.Password);
                }
                PscanServXml.SetColValue(targetRow, "proxy", config.Proxy.IsEnabled);
                // The row's column names differ from the panel's control names, for example
                // loginProxy here versus logonProxy in the panel.
                PscanServXml.SetColValue(targetRow, "loginProxy", config.Proxy.IsAuthRequired);
                PscanServXml.SetColValue(targetRow, "proxyAddress", config.Proxy.Address);
                PscanServXml.SetColValue(targetRow, "proxyPort", config.Proxy.Port);
                PscanServXml.SetColValue(targetRow, "loginAccount", config.Proxy.Account);
                PscanServXml.SetColValue(targetRow, "loginPassword", config.Proxy.Password);
                

                // All edits are made in memory and written in this single save. An exception
                // before it leaves the file as it was, although a side file may already have been
                // written.
                doc.Save(configFilePath);

                if (isBasicAuthCompatibleFormat)
                {
                    // The side file is removed only after the XML holding the inline ID has been
                    // saved successfully.
                    RemoveBasicAuthFile();
                }
            }
            catch (Exception ex)
            {
                Logger.Error("タイムスタンプ設定の保存に失敗しました。", ex);
                return App.ExitCode.E_ConfigureTimestampServerConnection;
            }

            return App.ExitCode.OK;
        }

        #endregion

        /// <summary>
        /// Errors are swallowed, so a file that cannot be deleted simply stays in place.
        /// </summary>
        public static void RemoveBasicAuthFile()
        {
            try
            {
                if (File.Exists(BasicAuthFilePath))
                {
                    File.Delete(BasicAuthFilePath);
                }
            }
            catch
            {
                // ignore
            }
        }

        /// <summary>
        /// Returns the text after the first line that starts with "id=" in any case, so "ID=abc"
        /// yields "abc". A missing file, no such line, or a read error all yield an empty string.
        /// </summary>
        private static string LoadBasicAuthFile(string basicAuthFilePath)
        {
            if (!File.Exists(basicAuthFilePath))
            {
                Logger.Error($"ベーシック認証設定ファイルが見つかりませんでした。file: {basicAuthFilePath}");
                return String.Empty;
            }

            try
            {
                using (var reader = new StreamReader(basicAuthFilePath, Encoding.UTF8))
                {
                    while (!reader.EndOfStream)
                    {
                        string line = reader.ReadLine();
                        if (line.StartsWith("id=", StringComparison.OrdinalIgnoreCase))
                        {
                            return line.Substring("id=".Length);
                        }
                    }
                }

                return String.Empty;
            }
            catch (Exception ex)
            {
                Logger.Error("ベーシック認証設定ファイルの読み込みに失敗しました。", ex);
                return String.Empty;
            }
        }

        /// <summary>
        /// Overwrites the side file with a single "id=" line and no newline; LoadBasicAuthFile
        /// reads that line back. Returns false on any write error.
        /// </summary>
        private static bool SaveBasicAuthFile(string basicId)
        {
            try
            {
                // 上書き作成。
                using (var writer = new StreamWriter(BasicAuthFilePath, false, Encoding.UTF8))
                {
                    writer.Write("id=" + basicId);
                }

                return true;
            }
            catch (Exception ex)
            {
                Logger.Error("ベーシック認証設定ファイルの作成に失敗しました。", ex);
                return false;
            }
        }
    }
}
