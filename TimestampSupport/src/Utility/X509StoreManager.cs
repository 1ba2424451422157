/*
 * Wraps an X509Store so that a using block closes it. The store is created unopened, so the caller
 * opens it through GetStore().Open. Dispose closes it whether or not it was opened.
 */
using System;
using System.Security.Cryptography.X509Certificates;

namespace TimestampSupport.Utility
{
    /// <summary>
    /// 証明書ストアの管理
    /// </summary>
    /// <remarks>
    /// ストアは開かずに渡す（呼び出し側で開く）。破棄時に閉じる。
    /// </remarks>
    internal sealed class X509StoreManager : IDisposable
    {
        private readonly X509Store _store;

        public X509StoreManager(StoreName storeName, StoreLocation location)
        {
            _store = new X509Store(storeName, location);
        }

        public X509Store GetStore()
        {
            return _store;
        }

        public void Dispose()
        {
            _store.Close();
        }
    }
}
