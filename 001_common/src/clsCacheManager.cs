/*
 * Keeps up to a fixed number of byte arrays keyed by long, and evicts the entry touched least
 * recently once that limit is reached. dictionaryCache holds the data. listFifoKey holds the same
 * keys, ordered from the oldest touch at index 0 to the newest at the end. GetValue, AddValue and
 * SetValue each move the key they touch to the end, and only AddValue evicts. Each public method
 * catches its own exceptions and reports failure through its return value: false, null or 0.
 */
using System;
using System.Collections.Generic;

namespace common
{
    public class clsCacheManager
    {
        /// <summary>
        /// Limit used by the parameterless constructor; the other constructor stores its argument
        /// without any range check.
        /// </summary>
        private const int DEFALUT_CACHE_COUNT = 100;
        /// <summary>Dictionary(キー、バッファ内容)</summary>
        private Dictionary<long, byte[]> dictionaryCache = new Dictionary<long, byte[]>();
        /// <summary>バッファの最大保持数</summary>
        private int nMaxCacheCount = DEFALUT_CACHE_COUNT;

        /// <summary>FIFOリストのキー</summary>
        private List<long> listFifoKey = new List<long>();

        /// <summary>キャッシュマネージャのコンストラクタ</summary>
        public clsCacheManager()
        {
        }
        /// <summary>キャッシュマネージャのコンストラクタ</summary>
        /// <param name="nArgMaxCacheCount">バッファの最大保持数</param>
        public clsCacheManager(int nArgMaxCacheCount)
        {
            try
            {
                nMaxCacheCount = nArgMaxCacheCount;
            }
            catch (Exception ex)
            {
                System.Diagnostics.StackTrace t = new System.Diagnostics.StackTrace();
            }
        }
        ~clsCacheManager()
        {
            try
            {
                clear();
            }
            catch (Exception ex)
            {
                System.Diagnostics.StackTrace t = new System.Diagnostics.StackTrace();
            }
        }

        /// <summary>バッファキャッシュを全クリアするメソッド</summary>
        public void clear()
        {
            try
            {
                if (this.dictionaryCache != null)
                {
                    this.dictionaryCache.Clear();
                }
                if (this.listFifoKey != null)
                {
                    this.listFifoKey.Clear();
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.StackTrace t = new System.Diagnostics.StackTrace();
            }
        }
        /// <summary>キーがキャッシュ内に存在するかを確認するメソッド</summary>
        /// <param name="nKey">キー</param>
        /// <returns>成功・失敗が返る</returns>
        public bool ContainsKey(long nKey)
        {
            try
            {
                // Only checks presence. Unlike GetValue, it does not move the key, so it does not
                // delay that key's eviction.
                return dictionaryCache.ContainsKey(nKey);
            }
            catch (Exception ex)
            {
                System.Diagnostics.StackTrace t = new System.Diagnostics.StackTrace();
                return false;
            }
        }

        /// <summary>値を取得するメソッド</summary>
        /// <param name="nKey">キー</param>
        /// <returns>byteValue　成功の場合は値・失敗の場合はnull</returns>
        public byte[] GetValue(long nKey)
        {
            try
            {
                // A missing key and a stored null array both come back as null, so callers cannot
                // tell them apart from the result alone.
                if (!this.dictionaryCache.ContainsKey(nKey))
                {
                    return null;
                }
                // Remove followed by Add moves the key to the newest end, so reading an entry
                // protects it from the next eviction.
                this.listFifoKey.Remove(nKey);
                this.listFifoKey.Add(nKey);
                return this.dictionaryCache[nKey];
            }
            catch (Exception ex)
            {
                System.Diagnostics.StackTrace t = new System.Diagnostics.StackTrace();
                return null;
            }
        }

        /// <summary>キー追加メソッド</summary>
        /// <param name="nKey">キー</param>
        /// <param name="byteValue">値</param>
        /// <returns>成功・失敗が返る</returns>
        public bool AddValue(long nKey, byte[] byteValue)
        {
            try
            {
                // An existing key keeps its current bytes: byteValue is not stored, and only the
                // key's position is refreshed. SetValue is the method that replaces the bytes of
                // an existing key.
                if (this.dictionaryCache.ContainsKey(nKey))
                {
                    this.listFifoKey.Remove(nKey);
                    this.listFifoKey.Add(nKey);
                    return true;
                }
                else if (this.dictionaryCache.Count >= nMaxCacheCount)
                {
                    // The cache is full, so the key at the front of listFifoKey is evicted before
                    // the new one is inserted. Example with limit 2: add 1, add 2, GetValue(1),
                    // add 3. The list is [2, 1] at this point, so 2 is dropped and the list ends
                    // as [1, 3]. With a limit of zero or less and nothing cached, index 0 does not
                    // exist, so the access throws and the method returns false.
                    long keyOld = this.listFifoKey[0];
                    this.dictionaryCache.Remove(keyOld);
                    this.listFifoKey.Remove(keyOld);
                }
                this.dictionaryCache.Add(nKey, byteValue);
                this.listFifoKey.Add(nKey);
                return true;
            }
            catch (Exception ex)
            {
                System.Diagnostics.StackTrace t = new System.Diagnostics.StackTrace();
                return false;
            }
        }

        /// <summary>キー修正メソッド</summary>
        /// <param name="nKey">キー</param>
        /// <param name="byteValue">値</param>
        /// <returns>成功・失敗が返る</returns>
        public bool SetValue(long nKey, byte[] byteValue)
        {
            try
            {
                // A new key goes through AddValue so that the size limit and eviction apply to it
                // as well.
                if (!this.dictionaryCache.ContainsKey(nKey))
                {
                    return AddValue(nKey, byteValue);
                }
                // Overwrites the bytes in place and then refreshes the key's position, the same
                // way a read does.
                this.dictionaryCache[nKey] = byteValue;
                this.listFifoKey.Remove(nKey);
                this.listFifoKey.Add(nKey);
                return true;
            }
            catch (Exception ex)
            {
                System.Diagnostics.StackTrace t = new System.Diagnostics.StackTrace();
                return false;
            }
        }
        /// <summary>キャッシュされた値のサイズを取得するメソッド</summary>
        /// <param name="nKey">キー</param>
        /// <returns>値のバイト数</returns>
        public int GetCacheSize(long nKey)
        {
            try
            {
                // Does not refresh the key's position. A stored null array makes .Length throw,
                // which is caught and reported as 0, the same as a missing key.
                if (!this.dictionaryCache.ContainsKey(nKey))
                {
                    return 0;
                }
                return dictionaryCache[nKey].Length;
            }
            catch (Exception ex)
            {
                System.Diagnostics.StackTrace t = new System.Diagnostics.StackTrace();
                return 0;
            }
        }
    }
}
