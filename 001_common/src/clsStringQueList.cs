/*
 * Keeps a most-recent-first list of strings in an array. Registering a value moves it, or inserts
 * it, at index 0 and shifts the earlier entries down by one.
 */
using System;

namespace common
{
    public class clsStringQueList
    {
        /// <summary>
        /// Marks no size limit: the array grows by one for every new value.
        /// </summary>
        private const int IGNORE_MAX_LIST_COUNT = -1;
        /// <summary>
        /// Moves sValue to index 0. A grown list is handed back to the caller through sStringList.
        /// </summary>
        public static bool RegistValue(string sValue, ref string[] sStringList)
        {
            return RegistValue(sValue, ref sStringList, IGNORE_MAX_LIST_COUNT);
        }
        public static bool RegistValue(string sValue, ref string[] sStringList, int nMaxListCount)
        {
            try
            {
                int index = -1;
                for (int i = 0; i < sStringList.Length; i++)
                {
                    // The comparison is exact and case-sensitive. A null element makes it throw,
                    // and the call then returns false.
                    if (sStringList[i].Equals(sValue))
                    {
                        if (i == 0)
                        {
                            return  true;
                        }
                        index = i;
                        break;
                    }
                }
                if (index == -1)
                {
                    // Below the limit the array grows. At the limit it keeps its size, and the
                    // shift below drops the last entry; for example, with limit 3, registering d
                    // into a, b, c gives d, a, b.
                    if (sStringList.Length < nMaxListCount
                        || nMaxListCount == IGNORE_MAX_LIST_COUNT)
                    {
                        int nLength = sStringList.Length + 1;
                        Array.Resize(ref sStringList, nLength);
                    }
                    for (int i = sStringList.Length - 1; i > 0; i--)
                    {
                        sStringList[i] = sStringList[i - 1];
                    }
                }
                else
                {
                    // Only the entries before the found index move; for example, registering c
                    // into a, b, c gives c, a, b.
                    for (int i = index; i > 0; i--)
                    {
                        sStringList[i] = sStringList[i - 1];
                    }
                }
                sStringList[0] = sValue;
                return true;
            }
            catch (Exception ex)
            {
                System.Diagnostics.StackTrace t = new System.Diagnostics.StackTrace();
                return false;
            }
        }
    }
}
