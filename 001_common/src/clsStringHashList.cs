/*
 * Assigns each distinct non-empty string a 64-bit key and stores each key with its string in the
 * dictionary this class extends. Add first looks in gdictionaryDuplication, a cache from string to
 * key. On a miss, GetKeyCode builds a key from the string's hash code and length and probes the
 * dictionary. It raises a counter in the low 16 bits until it finds the same string or a free key.
 * A background thread clears the cache after a quiet minute, but the key-to-string entries are
 * never removed by it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace common
{
    /// <summary>
    /// unsigned64キーの文字列クラス
    /// キーはGetHashCode・文字列長・重複カウンタから作成し、
    /// 万が一異なる文字列でキーが一致した場合は下位16bitのカウンタを加算して
    /// キーの重複を回避する。
    /// </summary>
    class clsStringHashList : Dictionary<UInt64, string>
    {
        private Dictionary<string, UInt64> gdictionaryDuplication;
        private Thread threadFlush;
        /// <summary>
        /// Length in seconds of the quiet period after which the string-to-key cache is cleared.
        /// </summary>
        private int gnFlushSecond = 60;//キャッシュフラッシュ監視間隔秒
        //処理時間
        private DateTime gdtLastUpdateTime = DateTime.Now;
        /// <summary>
        /// Snapshot of gdtLastUpdateTime taken before each sleep. If it differs after the sleep,
        /// Add ran in the meantime.
        /// </summary>
        private DateTime gdtFlushCheckTime = DateTime.Now;
        /// <summary>clsStringHashListコンストラクタ</summary>
        public clsStringHashList()
        {
            try
            {
                gdictionaryDuplication = new Dictionary<string, UInt64>();
                // The thread is a background thread, so it does not keep the process alive.
                threadFlush = new Thread(FlushTimerThread);
                threadFlush.IsBackground = true;
                threadFlush.Start();
            }
            catch (Exception ex)
            {
                System.Diagnostics.StackTrace t = new System.Diagnostics.StackTrace();
            }
        }
        /// <summary>clsStringHashList.destructor</summary>
        ~clsStringHashList()
        {
            try
            {
                if (gdictionaryDuplication != null)
                {
                    gdictionaryDuplication.Clear();
                    gdictionaryDuplication = null;
                }
                if (threadFlush != null)
                {
                    if (threadFlush.IsAlive)
                    {
                        threadFlush.Abort();
                    }
                    threadFlush = null;
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.StackTrace t = new System.Diagnostics.StackTrace();
            }
        }

        /// <summary>文字列を登録しキーを取得する</summary>
        /// <param name="value">文字列</param>
        /// <returns>キー(失敗時は0)</returns>
        public UInt64 Add(string value)
        {
            try
            {
                gdtLastUpdateTime = DateTime.Now;
                // Empty strings get 0, which no stored key uses: every non-empty string shorter
                // than 65,536 characters has a nonzero length field.
                if (value.Length <= 0)
                {
                    return 0;
                }
                if (gdictionaryDuplication.ContainsKey(value))
                {
                    return gdictionaryDuplication[value];
                }

                UInt64 nKeyValue = GetKeyCode(value);
                if (nKeyValue > 0)
                {
                    // After the cache has been cleared, GetKeyCode finds the string's earlier
                    // entry and returns that key. This check avoids adding the entry twice, so a
                    // string keeps its key.
                    if (!ContainsKey(nKeyValue))
                    {
                        base.Add(nKeyValue, value);
                    }
                    // The cache lookup above missed, so this Add cannot hit a duplicate string.
                    gdictionaryDuplication.Add(value, nKeyValue);
                }

                return nKeyValue;
            }
            catch (Exception ex)
            {
                System.Diagnostics.StackTrace t = new System.Diagnostics.StackTrace();
                return 0;
            }
        }

        public void flush()
        {
            try
            {
                if (gdictionaryDuplication != null)
                {
                    gdictionaryDuplication.Clear();
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.StackTrace t = new System.Diagnostics.StackTrace();
            }
        }

        /// <summary>キャッシュフラッシュタイマー処理スレッド</summary>
        private void FlushTimerThread()
        {
            try
            {
                while (true)
                {
                    gdtFlushCheckTime = gdtLastUpdateTime;
                    // The cache is cleared only after a full interval with no Add. Any Add during
                    // the sleep restarts the wait.
                    Thread.Sleep(gnFlushSecond * 1000);
                    if (gdtFlushCheckTime != gdtLastUpdateTime)
                    {
                        continue;
                    }
                    if (gdictionaryDuplication.Count <= 0)
                    {
                        continue;
                    }
                    flush();
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.StackTrace t = new System.Diagnostics.StackTrace();
            }
        }
        private UInt64 GetKeyCode(string value)
        {
            try
            {
                UInt64 nKeyValue = 0x0000_0000_0000_0000;
                // string.GetHashCode is not guaranteed to give the same result in another process,
                // so keys are only meaningful within the running process.
                int nHashCode = value.GetHashCode();
                uint bit_mask = 0x0000_0000;
                while (true)
                {
                    //0x_ff_ff_ff_ff  hash integer hi-4bit
                    //0x_00_00_ff_ff  string length limit is FFFF:65_535 length
                    //0x_00_00_ff_ff  string duplication counter
                    nKeyValue = (UInt64)((uint)(nHashCode | (nHashCode & 0x8000_0000))) << 32
                                | ((UInt64)value.Length << 16)
                                | bit_mask;

                    // Example: a 3-character string with hash H first tries (H << 32) | (3 << 16)
                    // | 0. If that key already holds a different string, the next try ends in 1,
                    // and so on.
                    if (ContainsKey(nKeyValue))
                    {
                        if (this[nKeyValue].Equals(value))
                        {
                            break;
                        }
                        else
                        {
                            bit_mask += 0x0000_0001;
                            continue;
                        }
                    }
                    break;
                }
                return nKeyValue;
            }
            catch (Exception ex)
            {
                System.Diagnostics.StackTrace t = new System.Diagnostics.StackTrace();
            }
            return 0;
        }
    }
}
