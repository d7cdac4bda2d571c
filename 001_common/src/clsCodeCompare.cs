/*
 * Provides static three-way comparisons of byte ranges that return -1, 0 or 1 like a comparer. One
 * compares single bytes in order; the other compares two-byte units in which the second byte
 * carries more weight. In both, when one range is a prefix of the other, length settles the
 * result, and a caught exception yields 0.
 */
using System;
using System.Diagnostics;

///****************************************************************************
/// <summary>文字コード・バイト配列比較クラス</summary>
/// <remarks>
/// </remarks>
///****************************************************************************
namespace common
{
	public class clsCodeCompare
	{
		//*******************************************************************************
		/// <summary>マルチバイトバイト配列を比較する</summary>
		/// <remarks>
		/// </remarks>
		//*******************************************************************************
		public static int CompareMultiCharBytes(byte[] byteSrc, int nSrcPos, int nSrcLen, byte[] byteDest, int nDestPos, int nDestLen)
		{
			try
			{
				// Steps two bytes at a time and stops before an unpaired last byte, which then
				// counts only through the length check. Example: source 41 00 against destination
				// 00 01 gives -1, because the second bytes 00 and 01 decide before the first bytes
				// are compared.
				for (int i = 0; (i < nSrcLen - 1 && i < nDestLen - 1); i+=2)
				{
					if (byteSrc[nSrcPos + i + 1] < byteDest[nDestPos + i + 1])
					{
						return -1;
					}
					else if (byteSrc[nSrcPos + i + 1] > byteDest[nDestPos + i + 1])
					{
						return 1;
					}
					else
					{
						if (byteSrc[nSrcPos + i] < byteDest[nDestPos + i])
						{
							return -1;
						}
						else if (byteSrc[nSrcPos + i] > byteDest[nDestPos + i])
						{
							return 1;
						}
					}
				}
				if (nSrcLen > nDestLen) return 1;
				else if (nSrcLen < nDestLen) return -1;
				else return 0;
			}
            catch (Exception)
            {
                // Any exception, such as an index beyond either array, is reported as 0, the same
                // result as for equal ranges.
                StackTrace err = new StackTrace();
                return 0;
            }
    }


		//*******************************************************************************
		/// <summary>バイト配列を比較する</summary>
		/// <remarks>
		/// </remarks>
		//*******************************************************************************
		public static int CompareBytes(byte[] byteSrc, int nSrcPos, int nSrcLen, byte[] byteDest, int nDestPos, int nDestLen)
		{
			try
			{
				for (int i = 0; (i < nSrcLen && i < nDestLen); i++)
				{
					if (byteSrc[nSrcPos + i] < byteDest[nDestPos + i])
					{
						
						return -1;
					}
					else if (byteSrc[nSrcPos + i] > byteDest[nDestPos + i])
					{
						return 1;
					}
				}
				if (nSrcLen > nDestLen) return 1;
				else if (nSrcLen < nDestLen) return -1;
				else return 0;
			}
			catch (Exception)
			{
				StackTrace err = new StackTrace();
				return 0;
			}
		}
	}
}
