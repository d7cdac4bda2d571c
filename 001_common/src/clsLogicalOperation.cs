/*
 * Tests whether one unsigned bit mask contains every bit set in another.
 */
using System;
using System.Diagnostics;

namespace common
{
    public class clsLogicalOperation
    {
        #region LogicalAnd --uint32--
        public static bool And(uint nSrc, uint nDest)
        {
            try
            {
                // True when all nDest bits are in nSrc: And(0b1011, 0b0011) is true, And(0b1011,
                // 0b0110) false; nDest zero always passes.
                return ((nSrc & nDest) == nDest);
            }
            catch (Exception)
            {
                StackTrace stracktrrace = new StackTrace();

                return false;
            }
        }
        #endregion
    }
}
