/*
 * Trims a source string to the leading part it shares with a destination string, counted in whole
 * segments between split characters. Empty inputs, equal strings and a source that is an exact
 * prefix of the destination are answered before any split. Otherwise segments are compared without
 * regard to case, and the source is cut just before its first differing segment.
 */
using System;
using System.Diagnostics;

///****************************************************************************
/// <summary>文字列比較クラス</summary>
/// <remarks>
/// </remarks>
///****************************************************************************
namespace common
{
    public class clsStringDiff
    {
        ///*******************************************************************************
        /// <summary>文字列の並び順に応じた文字列の部分文字列を取得する</summary>
        /// <remarks>
        /// </remarks>
        ///*******************************************************************************
        public static string DiffErase(string sSrcValue, string sDestValue, char[] sSplitChar)
        {
            try
            {
               if(string.IsNullOrEmpty(sDestValue))
                {
                    if (string.IsNullOrEmpty(sSrcValue))
                    {
                        return "";
                    }
                    else
                    {
                        return sSrcValue;
                    }
                }
               else
                {
                    if (string.IsNullOrEmpty(sSrcValue))
                    {
                        return sDestValue;
                    }
                    else if (sSrcValue.Equals(sDestValue)){
                        return sSrcValue;
                    }
                    else if (sSrcValue.Length < sDestValue.Length && sSrcValue.Equals(sDestValue.Substring(0, sSrcValue.Length)))
                    {
                        return sSrcValue;
                    }
                }

                // Split keeps empty segments, so each segment accounts for exactly one split
                // character, and nCutPos, the running sum of length plus one, stays a valid offset
                // into the source.
                string[] sSrcValues = sSrcValue.ToUpper().Split(sSplitChar);
                string[] sDestValues = sDestValue.ToUpper().Split(sSplitChar);

                int nIdx = 0;
                int nCutPos = 0;
                for (int i = 0; i < sSrcValues.Length; i++)
                {
                    if (i >= sDestValues.Length || !sSrcValues[i].Equals(sDestValues[i]))
                    {
                        break;
                    }
                    else
                    {
                        nIdx++;
                        nCutPos += sSrcValues[i].Length + 1;
                    }
                }

                if (nIdx > 0)
                {
                    // The first differing segment is searched for from nCutPos and the source is
                    // cut at its start, so the kept text ends with a split character. Example:
                    // A\B\C against a\b\D with a backslash matches two segments, gives nCutPos 4,
                    // and returns A\B\.
                    int nLast = sSrcValue.ToUpper().IndexOf(sSrcValues[nIdx], nCutPos);
                    if (nLast < sSrcValue.Length)
                    {
                        return sSrcValue.Substring(0, nLast);
                    }
                    else
                    {
                        return "";
                    }
                }
                else
                {
                    return "";
                }
            }
            catch (Exception )
            {
                StackTrace err = new StackTrace();
                return "";
            }
        }
    }
}
