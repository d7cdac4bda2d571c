/*
 * Maps a character code and the text at a position to a one-byte conversion-table index, choosing
 * the longest registered string that matches there. AddExtendChar groups strings by code and
 * keeps, for each code, the longest string length and the set of distinct lengths. GetConvertIndex
 * uses these to try only lengths that exist, from the longest down to 1. It returns 0 when nothing
 * matches, so lookups find entries only after AddExtendChar has registered them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace common
{
    /// <summary>
    /// 複数文字変換インデックス
    /// </summary>
    public class clsMultiCharIndex
    {

        /// <summary>
        /// Outer table keyed by character code; each value holds every string registered for that
        /// code.
        /// </summary>
        private Dictionary<UInt16, clsMultiCharIndexData> dictionaryExtendChar = new Dictionary<UInt16, clsMultiCharIndexData>();
        /// <summary>
        /// データリストクラス
        /// </summary>
        private class clsMultiCharIndexData
        {
            /// <summary>
            /// Longest registered length for this code, which caps how far GetConvertIndex looks
            /// ahead.
            /// </summary>
            public int nMaxLen;
            /// <summary>
            /// Distinct string lengths, letting the lookup skip lengths that have no entry.
            /// </summary>
            public List<int> listStringLen = new List<int>();
            public Dictionary<string, byte> dictionaryExtendChar = new Dictionary<string, byte>();
        }

        /// <summary>
        /// デストラクタ.
        /// </summary>
        ~clsMultiCharIndex()
        {
            try
            {
                // Empties and drops the table when the instance is finalized.
                if (dictionaryExtendChar != null)
                {
                    dictionaryExtendChar.Clear();
                    dictionaryExtendChar = null;
                }
            }
            catch (Exception)
            {
                StackTrace objStackTrace = new StackTrace();
                return;
            }
        }

        /// <summary>
        /// 拡張文字の追加
        /// </summary>
        /// <param name="nCode">コード</param>
        /// <param name="sValue">値</param>
        /// <param name="byteConvertTableIndex">変換テーブルインデックス</param>
        /// <returns>成否</returns>
        public bool AddExtendChar(UInt16 nCode, string sValue, byte byteConvertTableIndex)
        {
            try
            {
                // The first string for a code creates its group with that string's length as both
                // the maximum and the only known length.
                if (!dictionaryExtendChar.ContainsKey(nCode))
                {
                    clsMultiCharIndexData objData = new clsMultiCharIndexData();
                    // A null sValue throws here, and the catch turns that into false.
                    objData.nMaxLen = sValue.Length;
                    objData.listStringLen.Add(sValue.Length);
                    objData.dictionaryExtendChar.Add(sValue, byteConvertTableIndex);
                    dictionaryExtendChar.Add(nCode, objData);
                }
                else if (!dictionaryExtendChar[nCode].dictionaryExtendChar.ContainsKey(sValue))
                {
                    // A string already registered for the code is ignored, so its first index is
                    // kept, and the method still returns true.
                    dictionaryExtendChar[nCode].dictionaryExtendChar.Add(sValue, byteConvertTableIndex);
                    if (dictionaryExtendChar[nCode].nMaxLen < sValue.Length) dictionaryExtendChar[nCode].nMaxLen = sValue.Length;
                    if (!dictionaryExtendChar[nCode].listStringLen.Contains(sValue.Length)) dictionaryExtendChar[nCode].listStringLen.Add(sValue.Length);
                }
                return true;
            }
            catch (Exception)
            {
                StackTrace objStackTrace = new StackTrace();
                return false;
            }
        }
        /// <summary>
        /// 指定された文字コード、開始位置から変換対象となる文字と変換テーブルインデックスを返す
        /// </summary>
        /// <param name="nCode">文字コード</param>
        /// <param name="sValue">全体文字列</param>
        /// <param name="nStartPos">検索開始位置</param>
        /// <param name="nSrcCount">変換対象となる文字数(出力)</param>
        /// <returns>変換先インデックス</returns>
        public byte GetConvertIndex(UInt16 nCode, string sValue, int nStartPos, ref int nSrcCount)
        {
            try
            {
                // Stays 0 when the code or no string matches, and nSrcCount is then left
                // unchanged.
                byte nConvertIndex = 0;
                if (dictionaryExtendChar.ContainsKey(nCode))
                {
                    int nLen = dictionaryExtendChar[nCode].nMaxLen;
                    // Caps the search to the characters that remain: with nMaxLen 3, a 5-character
                    // string and nStartPos 4, only length 1 is tried.
                    if (nLen > (sValue.Length - nStartPos)) nLen = sValue.Length - nStartPos;
                    // Longest first: with "ab" and "abc" registered, "abcd" at position 0 matches
                    // "abc" and sets nSrcCount to 3.
                    for (int i = nLen; i > 0; i--)
                    {
                        if (dictionaryExtendChar[nCode].listStringLen.Contains(i) && dictionaryExtendChar[nCode].dictionaryExtendChar.ContainsKey(sValue.Substring(nStartPos, i)))
                        {
                            nConvertIndex = dictionaryExtendChar[nCode].dictionaryExtendChar[sValue.Substring(nStartPos, i)];
                            nSrcCount = i;
                            break;
                        }
                    }
                }
                return nConvertIndex;
            }
            catch (Exception)
            {
                StackTrace objStackTrace = new StackTrace();
                // A null sValue or a negative nStartPos throws and returns 0, the same value as no
                // match.
                return 0;
            }
        }
    }
}
