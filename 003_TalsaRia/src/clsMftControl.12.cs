using System;
using System.Collections.Generic;

namespace TalsaRia
{
    // TEMPORARY SKELETON (lead)
    public partial class clsMftControl
    {
        private bool ConvertShortPathList(int nMaxProcThread, byte byteDriveID, Dictionary<int, clsShortPathFileValue> dicJoinShortPathFile, DateTime dtReadStart,
            ref clsAnalyzeThreadValue[] analyzeThreadValue, ref Dictionary<int, clsMftDatabase.clsFolderInfoValue> dicJoinFolderInfo,
            ref byte[] byteFolderMftRecordNoList, ref int nFolderMftRecordNoListCount, ref byte[] byteFileMftRecordNoList, ref int nFileMftRecordNoListCount,
            string sTemporaryFuzzyFileNamePath, ref int nTemporaryFuzzyFileNameBytes, ref byte[] byteFuzzyFileNamePosList, ref byte[] byteFuzzyFileNameBuf, ref int nTemporaryShortPathFileFuzzyFileNameBytes,
            ref Dictionary<ulong, int> dicFuzzyFolderNameHeadCount, ref Dictionary<ulong, int> dicFuzzyFileNameHeadCount, ref byte[] byteJoinMftRecordPosList) { throw new NotImplementedException(); }
    }
}
