/*
 * Posts environment information as JSON to the configured ManagementServerUrl. It returns true
 * only for a 2xx reply. It logs a warning and returns false for any other status or any exception,
 * so sending never throws to the caller.
 */
using System;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace TimestampSupport.WebApi
{
    /// <summary>
    /// 管理サーバーへの送信を行うクラスです。
    /// </summary>
    /// <remarks>
    /// 送信先は設定 ManagementServerUrl。
    /// </remarks>
    internal class WebApiClient
    {
        private readonly bool _showNetworkCredential;
        private readonly int _timeoutMilliseconds;

        /// <param name="showNetworkCredential">真ならばユーザーの既定のネットワーク資格情報を提示する</param>
        /// <param name="timeoutMilliseconds">タイムアウト（ミリ秒）</param>
        public WebApiClient(bool showNetworkCredential, int timeoutMilliseconds)
        {
            _showNetworkCredential = showNetworkCredential;
            _timeoutMilliseconds = timeoutMilliseconds;
        }

        /// <summary>
        /// 環境情報をJSONで送信する
        /// </summary>
        /// <returns>2xxの応答ならば真、それ以外の応答やエラーは偽</returns>
        public bool SendEnvironment(EnvironmentInfo environmentInfo)
        {
            try
            {
                // StringEnumConverter writes enum values as their names instead of numbers.
                var json = JsonConvert.SerializeObject(environmentInfo, new StringEnumConverter());
                // When true, the current Windows user's credentials are sent if the server asks
                // for authentication.
                var handler = new HttpClientHandler { UseDefaultCredentials = _showNetworkCredential };
                // A zero or negative timeout makes the Timeout setter throw
                // ArgumentOutOfRangeException, which the catch below turns into false.
                using (var client = new HttpClient(handler) { Timeout = TimeSpan.FromMilliseconds(_timeoutMilliseconds) })
                using (var content = new StringContent(json, Encoding.UTF8, "application/json"))
                using (var response = client.PostAsync(Properties.Settings.Default.ManagementServerUrl, content).Result)
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        Logger.Warn($"管理サーバーへの送信に失敗しました。status: {(int)response.StatusCode}");
                    }
                    return response.IsSuccessStatusCode;
                }
            }
            catch (Exception ex)
            {
                Logger.Warn("管理サーバーへの送信に失敗しました。", ex);
                return false;
            }
        }
    }
}
