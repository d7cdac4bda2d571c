/*
 * Splits a string at any of several separator strings and keeps each separator as its own element,
 * in source order. It reports which result indexes hold separators through a bit array filled by
 * clsBitFlag.SetIndexFlag, and the short overload discards that array. Split drops empty pieces,
 * so a run of adjacent separators comes back as one element. On an exception the result is an
 * empty array.
 */
using System;
using System.Diagnostics;
using System.Linq;

namespace common
{
    public class clsSplitWithSeparater
    {
        public static string[] SplitWithSeparater(string sSrcString, string[] sSeparater)
        {
            try
            {
                byte[] byteBit;
                return SplitWithSeparater(sSrcString, sSeparater, out byteBit);
            }
            catch (Exception )
            {
                StackTrace err = new StackTrace();
                return new string[] { };
            }
        }

        public static string[] SplitWithSeparater(string sSrcString, string[] sSeparater, out byte[] byteSeparaterBit)
        {
            byteSeparaterBit = new byte[] { };
            try
            {
                string[] sEqStrings = sSrcString.Split(sSeparater, StringSplitOptions.RemoveEmptyEntries);
                // With no separator found, the single piece equals the whole string and is
                // returned. When the input is empty or made only of separators, the input itself
                // is the one element. A single piece with separator text around it falls through
                // to the general path.
                if (sEqStrings.Length <= 1)
                {
                    if (sEqStrings.Length == 1 && sSrcString.Length == sEqStrings[0].Length)
                    {
                        byteSeparaterBit = new byte[] { };
                        return sEqStrings;
                    }
                    else if(sEqStrings.Length == 0)
                    {
                        byteSeparaterBit = new byte[] { };
                        return new string[] { sSrcString };
                    }
                }
                // The element count is the number of pieces plus one gap between each neighbouring
                // pair, plus one for any text before the first piece and one for any text after
                // the last.
                int nSetLength = sEqStrings.Length * 2 - 1;
                int nFirstEndPos = sSrcString.IndexOf(sEqStrings[0], 0);
                if (nFirstEndPos > 0)
                {
                    nSetLength++;
                }
                int nLastStartPos = -1;
                int nLastLength = 0;
                if (sSrcString.LastIndexOf(sEqStrings[sEqStrings.Length - 1]) + sEqStrings[sEqStrings.Length - 1].Length < sSrcString.Length)
                {
                    nLastStartPos = sSrcString.LastIndexOf(sEqStrings[sEqStrings.Length - 1]) + sEqStrings[sEqStrings.Length - 1].Length;
                    nLastLength = sSrcString.Length - nLastStartPos;
                    nSetLength++;
                }
                byteSeparaterBit = (Enumerable.Repeat<byte>(0, nSetLength / 8).ToArray());

                string[] sSetString = new string[nSetLength];
                int nSrcPos = 0;
                int nLength = 0;
                int nSetPos = 0;
                if(nFirstEndPos > 0)
                {
                    sSetString[nSetPos] = sSrcString.Substring(0, nFirstEndPos);
                    clsBitFlag.SetIndexFlag(nSetPos, true, ref byteSeparaterBit);
                    nSetPos++;
                    nSrcPos += nFirstEndPos;
                }
                for (int i = 0; i < sEqStrings.Length; i++)
                {
                    sSetString[nSetPos] = sEqStrings[i];
                    nSetPos++;
                    nSrcPos += sEqStrings[i].Length;
                    if (i < sEqStrings.Length - 1)
                    {
                        // The gap runs from the end of this piece to where the next piece is
                        // found, with the search starting one character on. Example: "a,b" with
                        // "," gives pieces a and b, nSetLength 3, and the result a, ",", b with
                        // index 1 flagged.
                        nLength = sSrcString.IndexOf(sEqStrings[i + 1], nSrcPos + 1) - nSrcPos;
                        sSetString[nSetPos] = sSrcString.Substring(nSrcPos, nLength);
                        clsBitFlag.SetIndexFlag(nSetPos, true, ref byteSeparaterBit);
                        nSetPos++;
                        nSrcPos += nLength;
                    }
                }
                if(nLastStartPos > 0)
                {
                    sSetString[nSetPos] = sSrcString.Substring(nLastStartPos, nLastLength);
                    clsBitFlag.SetIndexFlag(nSetPos, true, ref byteSeparaterBit);
                }

                return sSetString;
            }
            catch (Exception )
            {
                StackTrace err = new StackTrace();
                return new string[] { };
            }
        }
    }
}
