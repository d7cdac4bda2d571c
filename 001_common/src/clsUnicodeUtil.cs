/*
 * Tests whether a UTF-16 surrogate pair starts at a position. The string overloads encode to
 * little-endian UTF-16 bytes and double the character index into a byte offset. The byte overload
 * needs four bytes from there and checks that the high byte of the first unit lies in D8 to DB and
 * the high byte of the second lies in DC to DF.
 */
using System;
using System.Diagnostics;
using System.Text;

namespace common
{
    public class clsUnicodeUtil
    {
        public static bool IsSurrogateChar(string sValue)
        {
            return IsSurrogateChar(sValue, 0);
        }

        public static bool IsSurrogateChar(string sValue, int nStartPos)
        {
            try
            {
                if (string.IsNullOrEmpty(sValue))
                {
                    return false;
                }
                return IsSurrogateChar(Encoding.Unicode.GetBytes(sValue), nStartPos * 2);
            }

            catch (Exception)
            { 
                StackTrace err = new StackTrace();
                return false;
            }
        }

        public static bool IsSurrogateChar(byte[] byteValue, int nStartPos)
        {
            try
            {
                if (byteValue.Length - nStartPos < 4)
                {
                    return false;
                }
                if (byteValue[nStartPos + 1] >= 0xd8 && byteValue[nStartPos + 1] <= 0xdb &&
                     byteValue[nStartPos + 3] >= 0xdc && byteValue[nStartPos + 3] <= 0xdF)
                {
                    return true;
                }
                else
                { 
                    return false;
                }
            }

            catch (Exception)
            {
                // A caught exception, such as one from a negative offset, yields true.
                StackTrace err = new StackTrace();
                return true;
            }
        }
    }
}
