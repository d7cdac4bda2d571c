/*
 * Holds the public surface of the MFT database class and three diagnostic routines that write to
 * clsLogger. Two routines walk the in-memory sorted folder and file name lists. They decode the
 * fixed-size little-endian block layout and log each entry as a drive ID, a record number and a
 * resolved path. The third lists every folder and file actually present on a drive, looks each
 * name up through Program.mftSearch, and logs how many real paths it found again in the database.
 * The remaining public methods pass their arguments and ref results straight to counterparts with
 * a Function suffix, or to databaseFile or fuzzyDictionary.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Threading;
using System.Diagnostics;
using TorriLia;
using common;
using System.Linq;
using System.Windows.Forms;

namespace TalsaRia
{
  public partial class clsMftDatabase
	{
    /// <summary>
    /// Logs every in-use entry of byteSortFolderNameList as drive ID, record number and folder
    /// path. It returns false on the first negative header count or on an exception, and true once
    /// the walk reaches nSortFolderNameListBytes.
    /// </summary>
    private bool WriteSortFolderNameListFunction()
		{
			try
			{
				clsLogger.WriteLog(LogLevel.INFORMATION, "ファイル名順ソートフォルダリスト出力開始");

				// nReadPos is the byte offset of the current block. The loop stops once it reaches
				// nSortFolderNameListBytes, so bytes past that count are never read, however long
				// the array is.
				int nReadPos = 0;
				while (nReadPos < nSortFolderNameListBytes)
				{
					// Block header bytes 8 to 11 hold the block's slot capacity, least significant
					// byte first. For example, bytes 05 01 00 00 give 5 + (1 << 8) = 261. Bytes 0
					// to 7 of the header are not read here.
					int nListInfoCount = byteSortFolderNameList[nReadPos + 8];
					nListInfoCount += (byteSortFolderNameList[nReadPos + 8 + 1] << 8);
					nListInfoCount += (byteSortFolderNameList[nReadPos + 8 + 2] << 16);
					nListInfoCount += (byteSortFolderNameList[nReadPos + 8 + 3] << 24);
					// A top byte of 0x80 or more, shifted left by 24, sets the int's sign bit, so
					// this test catches any capacity with its high bit set before it is used to
					// advance nReadPos.
					if (nListInfoCount < 0)
					{
						clsLogger.WriteLog(LogLevel.ERROR, "格納件数エラー : " + nListInfoCount.ToString() + "  読み込み位置=" + nReadPos.ToString());
						return false;
					}
					// Header bytes 12 to 15 hold how many slots are in use. Only these entries are
					// printed, and the same sign test guards them.
					int nInfoCount = byteSortFolderNameList[nReadPos + 12];
					nInfoCount += (byteSortFolderNameList[nReadPos + 12 + 1] << 8);
					nInfoCount += (byteSortFolderNameList[nReadPos + 12 + 2] << 16);
					nInfoCount += (byteSortFolderNameList[nReadPos + 12 + 3] << 24);
					if (nInfoCount < 0)
					{
						clsLogger.WriteLog(LogLevel.ERROR, "件数エラー : " + nInfoCount.ToString() + "  読み込み位置=" + nReadPos.ToString());
						return false;
					}
					for (int nInfoNo = 0; nInfoNo < nInfoCount; nInfoNo++)
					{
						// Entries are 10 bytes each and start right after the 16-byte header. Byte
						// 0 is the drive ID, bytes 1 to 4 the parent record number, bytes 5 to 8
						// the record number, and byte 9 a multi-name index. For example, entry 2
						// starts at nReadPos + 16 + 20 = nReadPos + 36.
						byte byteDriveID = byteSortFolderNameList[nReadPos + 16 + 10 * nInfoNo];

						int nParentFolderMftRecordNo = byteSortFolderNameList[nReadPos + 16 + 10 * nInfoNo + 1];
						nParentFolderMftRecordNo += (byteSortFolderNameList[nReadPos + 16 + 10 * nInfoNo + 1 + 1] << 8);
						nParentFolderMftRecordNo += (byteSortFolderNameList[nReadPos + 16 + 10 * nInfoNo + 1 + 2] << 16);
						nParentFolderMftRecordNo += (byteSortFolderNameList[nReadPos + 16 + 10 * nInfoNo + 1 + 3] << 24);

						int nMftRecordNo = byteSortFolderNameList[nReadPos + 16 + 10 * nInfoNo + 5];
						nMftRecordNo += (byteSortFolderNameList[nReadPos + 16 + 10 * nInfoNo + 5 + 1] << 8);
						nMftRecordNo += (byteSortFolderNameList[nReadPos + 16 + 10 * nInfoNo + 5 + 2] << 16);
						nMftRecordNo += (byteSortFolderNameList[nReadPos + 16 + 10 * nInfoNo + 5 + 3] << 24);

						// The path is resolved from the entry's own record number through the
						// global Program.mftDatabase instance, so each logged path is the listed
						// folder itself.
						string sFolderPath = Program.mftDatabase.GetFolderPath(byteDriveID, nMftRecordNo);

						clsLogger.WriteLog(LogLevel.INFORMATION,
																"  " + byteDriveID.ToString() + " : " + nMftRecordNo.ToString() + " : " + sFolderPath);
					}

					// The block is stepped over by its capacity, not by its used count, so empty
					// slots are skipped. For example, capacity 4 with 1 entry in use moves
					// nReadPos on by 16 + 40 = 56 bytes.
					nReadPos += 16 + 10 * nListInfoCount;
				}
				clsLogger.WriteLog(LogLevel.INFORMATION, "ファイル名順ソートフォルダリスト出力完了");
				return true;
			}
			catch (Exception exception)
			{
				// The StackTrace captures the call path at the catch point and is logged next to
				// the exception's own text. The method then returns false, the same result as a
				// bad header count.
				StackTrace stackTrace = new StackTrace();
				clsLogger.WriteLog(LogLevel.EXCEPTION,
														"例外エラー : " + exception.TargetSite.ToString() + " : " + exception.ToString() + Environment.NewLine + stackTrace.ToString());
				return false;
			}
		}

    /// <summary>
    /// Walks byteSortFileNameList with the same block and entry layout as the folder dump. For each
    /// entry it builds the full path from the parent folder path and the name that GetFileName
    /// returns. It stops and returns false at the first entry whose folder path is empty or whose
    /// name cannot be read.
    /// </summary>
    private bool WriteSortFileNameListFunction()
		{
			try
			{
				// These locals only receive GetFileName's ref outputs. They are declared once
				// outside the loop and overwritten for each entry, and only sRecordFileName is
				// logged.
				ushort nFileAttribute = 0;
				uint nCreateTime = 0;
				uint nUpdateTime = 0;
				long nFileSize = 0;
				int nExtensionBytes = 0;
				string sRecordFileName = "";
				byte[] byteFuzzyFileName = null;
				int nFuzzyFileNameBytes = 0;

				string sFolderPath = "";

				clsLogger.WriteLog(LogLevel.INFORMATION, "ファイル名順ソートファイルリスト出力開始");

				int nReadPos = 0;
				while (nReadPos < nSortFileNameListBytes)
				{
					int nListInfoCount = byteSortFileNameList[nReadPos + 8];
					nListInfoCount += (byteSortFileNameList[nReadPos + 8 + 1] << 8);
					nListInfoCount += (byteSortFileNameList[nReadPos + 8 + 2] << 16);
					nListInfoCount += (byteSortFileNameList[nReadPos + 8 + 3] << 24);
					if (nListInfoCount < 0)
					{
						clsLogger.WriteLog(LogLevel.ERROR, "格納件数エラー : " + nListInfoCount.ToString() + "  読み込み位置=" + nReadPos.ToString());
						return false;
					}

					int nInfoCount = byteSortFileNameList[nReadPos + 12];
					nInfoCount += (byteSortFileNameList[nReadPos + 12 + 1] << 8);
					nInfoCount += (byteSortFileNameList[nReadPos + 12 + 2] << 16);
					nInfoCount += (byteSortFileNameList[nReadPos + 12 + 3] << 24);
					if (nInfoCount < 0)
					{
						clsLogger.WriteLog(LogLevel.ERROR, "件数エラー : " + nInfoCount.ToString() + "  読み込み位置=" + nReadPos.ToString());
						return false;
					}
					for (int nInfoNo = 0; nInfoNo < nInfoCount; nInfoNo++)
					{
						byte byteDriveID = byteSortFileNameList[nReadPos + 16 + 10 * nInfoNo];

						int nParentFolderMftRecordNo = byteSortFileNameList[nReadPos + 16 + 10 * nInfoNo + 1];
						nParentFolderMftRecordNo += (byteSortFileNameList[nReadPos + 16 + 10 * nInfoNo + 1 + 1] << 8);
						nParentFolderMftRecordNo += (byteSortFileNameList[nReadPos + 16 + 10 * nInfoNo + 1 + 2] << 16);
						nParentFolderMftRecordNo += (byteSortFileNameList[nReadPos + 16 + 10 * nInfoNo + 1 + 3] << 24);

						int nMftRecordNo = byteSortFileNameList[nReadPos + 16 + 10 * nInfoNo + 5];
						nMftRecordNo += (byteSortFileNameList[nReadPos + 16 + 10 * nInfoNo + 5 + 1] << 8);
						nMftRecordNo += (byteSortFileNameList[nReadPos + 16 + 10 * nInfoNo + 5 + 2] << 16);
						nMftRecordNo += (byteSortFileNameList[nReadPos + 16 + 10 * nInfoNo + 5 + 3] << 24);

						// Byte 9 of the entry is passed to GetFileName to choose which of the
						// record's names this entry refers to.
						byte byteMultiFileNameIndex = byteSortFileNameList[nReadPos + 16 + 10 * nInfoNo + 9];

						// Unlike the folder dump, this step resolves the parent record number,
						// because the entry is a file and its folder is the parent.
						sFolderPath = Program.mftDatabase.GetFolderPath(byteDriveID, nParentFolderMftRecordNo);
						if (string.IsNullOrEmpty(sFolderPath))
						{
							clsLogger.WriteLog(LogLevel.ERROR,
																 "フォルダパス取得エラー : " + clsDriveID.GetDriveLetter(byteDriveID) + "  親MFTレコード番号=" + nParentFolderMftRecordNo.ToString());
							return false;
						}
						// A separator is added only for non-root parents, and the root folder's
						// path is joined to the name as returned. For example, parent "C:\Work"
						// plus "a.txt" becomes "C:\Work\a.txt".
						if (nParentFolderMftRecordNo != clsMft.ROOT_FOLDER_INDEX)
						{
							sFolderPath = sFolderPath + Path.DirectorySeparatorChar;
						}

						// GetFileName writes a parent record number back through the ref argument.
						// The folder path has already been built from the value stored in the list
						// before this call, so that write does not change the logged path.
						if (!GetFileName(byteDriveID, nMftRecordNo, byteMultiFileNameIndex,
																								ref nParentFolderMftRecordNo,
																								ref nFileAttribute, ref nCreateTime, ref nUpdateTime, ref nFileSize,
																								ref nExtensionBytes, ref sRecordFileName, ref byteFuzzyFileName, ref nFuzzyFileNameBytes))
						{
							clsLogger.WriteLog(LogLevel.ERROR,
																 "ファイル名取得エラー : MFTレコード番号=" + nMftRecordNo.ToString());
							return false;
						}

						clsLogger.WriteLog(LogLevel.INFORMATION,
																"  " + byteDriveID.ToString() + " : " + nMftRecordNo.ToString() + " : " + sFolderPath + sRecordFileName);
					}

					// This advances by slot capacity, exactly as in the folder dump, so empty
					// slots at the end of a block are never read as entries.
					nReadPos += (16 + 10 * nListInfoCount);
				}
				clsLogger.WriteLog(LogLevel.INFORMATION, "ファイル名順ソートファイルリスト出力完了");
				return true;
			}
			catch (Exception exception)
			{
				StackTrace stackTrace = new StackTrace();
				clsLogger.WriteLog(LogLevel.EXCEPTION,
														"例外エラー : " + exception.TargetSite.ToString() + " : " + exception.ToString() + Environment.NewLine + stackTrace.ToString());
				return false;
			}
		}

    /// <summary>
    /// Compares the real contents of one drive against the database by searching for each folder
    /// and file name and checking whether any hit rebuilds to that path. The method returns true
    /// whenever the scan completes, whatever the mismatch counts. It returns false only for an
    /// unmapped drive ID, a listing failure or an exception.
    /// </summary>
    private bool CheckAllFileRegistDatabaseFunction(byte byteDriveID)
		{
			try
			{
				// An empty or null drive letter means the ID is not mapped to a drive, and the
				// method stops before any scan.
				if (string.IsNullOrEmpty(clsDriveID.GetDriveLetter(byteDriveID)))
				{
					clsLogger.WriteLog(LogLevel.WARNING, "全ファイルDB登録チェック : 無効ドライブID=" + byteDriveID.ToString());
					return false;
				}

				//フォルダ一覧，ファイル一覧の取得
				clsLogger.WriteLog(LogLevel.INFORMATION, "ドライブ内全ファイル一覧取得開始 : " + clsDriveID.GetDriveLetter(byteDriveID));
				SortedSet<string> sortedSetAllFolderPath = new SortedSet<string>();
				SortedSet<string> sortedSetAllFilePath = new SortedSet<string>();
				// GetAllFileList fills the two sorted sets with full paths, so both passes below
				// visit the paths in sorted string order.
				if (!clsAllFileList.GetAllFileList(clsDriveID.GetDriveLetter(byteDriveID), ref sortedSetAllFolderPath, ref sortedSetAllFilePath))
				{
					clsLogger.WriteLog(LogLevel.WARNING, "全ファイルDB登録チェック : ドライブ内全ファイル一覧取得エラー");
					return false;
				}
				clsLogger.WriteLog(LogLevel.INFORMATION, "ドライブ内全ファイル一覧取得完了");

				// This token source is never cancelled here. It exists only because
				// SearchMftDatabase takes one by ref.
				CancellationTokenSource searchCancel = new CancellationTokenSource();

				// A single checksum from the current tick count is used for every search and every
				// analysis in this run. AnalyzeSearchResultBuf therefore receives the same value
				// that each search was given.
				long nSearchChecksum = DateTime.Now.Ticks;
				byte[] byteData = null;
				int nDataBytes = 0;
				// These search outputs are shared by both passes and overwritten by each search
				// call.
				bool bOutputListMaxOver = false;
				byte[] byteSearchResultEndFlag = null;
				int nEndFlagBytes = 0;
				bool bCompleteSearchDatabase = false;

				int nFolderRegistMatch = 0;
				int nFolderRegistNonMatch = 0;
				int nFileRegistMatch = 0;
				int nFileRegistNonMatch = 0;
				SortedSet<string> sortedSetCheckErrorPath = new SortedSet<string>();

				clsSearchQueryValue query = new clsSearchQueryValue();
				// The same query object, with bSearchQuery cleared, is passed to every search in
				// both passes.
				query.bSearchQuery = false;

				//フォルダ名リストのチェック
				foreach (string sFolderPath in sortedSetAllFolderPath)
				{
					clsLogger.WriteLog(LogLevel.INFORMATION, "フォルダ名 MFTデータベース検索 : " + sFolderPath);
					// The search runs on the last path component only, sorted by file name, with
					// Int32.MaxValue as the list limit so the number of hits is not capped.
					if (!Program.mftSearch.SearchMftDatabase(
																				Path.GetFileName(sFolderPath),
																				SEARCH_SORT_COLUMN_TYPE.FILENAME,
																				true,
																				query,
																				Int32.MaxValue,
																				nSearchChecksum,
																				ref byteData,
																				ref nDataBytes,
																				ref bOutputListMaxOver,
																				ref byteSearchResultEndFlag,
																				ref nEndFlagBytes,
																				ref bCompleteSearchDatabase,
																				ref searchCancel))
					{
						// A failed search is only logged, and the loop goes on to analyse whatever
						// byteData holds.
						clsLogger.WriteLog(LogLevel.WARNING, "MFTデータベース検索実行エラー : " + sFolderPath);
					}

					//検索結果バッファ解析
					Dictionary<byte, Dictionary<int, string>> dicalCheckResultFolderInfoListWork = new Dictionary<byte, Dictionary<int, string>>();

					//分析結果格納用
					clsDataFormat.clsSearchResultDataFolderInfoValue[] searchResultDataFolderInfo = null;
					int nSearchResultDataFolderInfoCount = 0;
					clsDataFormat.clsSearchResultDataFileInfoValue[] searchResultDataFileInfo = null;
					int nSearchResultDataFileInfoCount = 0;
					bool bCheckedComplete = false;

					// The analysis decodes byteData into separate folder and file result arrays.
					// This pass reads only the folder results.
					if (!clsDataFormat.AnalyzeSearchResultBuf(
																	byteData,
																	nDataBytes,
																	nSearchChecksum,
																	ref dicalCheckResultFolderInfoListWork,
																	ref searchResultDataFolderInfo,
																	ref nSearchResultDataFolderInfoCount,
																	ref searchResultDataFileInfo,
																	ref nSearchResultDataFileInfoCount,
																	ref bCheckedComplete))
					{
						// When analysis fails, the path is counted neither as a match nor as a
						// mismatch, so the two folder totals can add up to less than the number of
						// folders listed.
						clsLogger.WriteLog(LogLevel.WARNING,
																	"フォルダ検索結果バッファ解析エラー : " + sFolderPath);
					}
					else
					{
						bool bRegistered = false;
						for (int nListNo = 0; nListNo < nSearchResultDataFolderInfoCount; nListNo++)
						{
							// Each hit's path is rebuilt from its drive ID and record number.
							string sSearchResultFolderPath = Program.mftDatabase.GetFolderPath(searchResultDataFolderInfo[nListNo].byteDriveID, searchResultDataFolderInfo[nListNo].nMftRecordNo);

							// The test is a substring test. If the real path is "C:\Data\Logs" and
							// a hit rebuilds to "C:\Data\Logs", the folder counts as registered.
							// The first hit that passes ends the scan of hits.
							if (sFolderPath.Contains(sSearchResultFolderPath))
							{
								clsLogger.WriteLog(LogLevel.INFORMATION, "全ファイルDB登録チェック フォルダ一致 : " + sFolderPath);

								bRegistered = true;
								nFolderRegistMatch++;
								break;
							}
						}
						if (!bRegistered)
						{
							clsLogger.WriteLog(LogLevel.INFORMATION, "全ファイルDB登録チェック フォルダ不一致 : " + sFolderPath);

							nFolderRegistNonMatch++;
							// The sorted set keeps each mismatched path once. Folders and files
							// share this set.
							sortedSetCheckErrorPath.Add(sFolderPath);
						}
					}
				}

				//ファイル名リストのチェック
				foreach (string sFilePath in sortedSetAllFilePath)
				{
					// The file pass mirrors the folder pass but checks the file results of the
					// analysis instead of the folder results.
					clsLogger.WriteLog(LogLevel.INFORMATION, "ファイル名 MFTデータベース検索 : " + sFilePath);
					if (!Program.mftSearch.SearchMftDatabase(
																				Path.GetFileName(sFilePath),
																				SEARCH_SORT_COLUMN_TYPE.FILENAME,
																				true,
																				query,
																				Int32.MaxValue,
																				nSearchChecksum,
																				ref byteData,
																				ref nDataBytes,
																				ref bOutputListMaxOver,
																				ref byteSearchResultEndFlag,
																				ref nEndFlagBytes,
																				ref bCompleteSearchDatabase,
																				ref searchCancel))
					{
						clsLogger.WriteLog(LogLevel.WARNING, "MFTデータベース検索実行エラー : " + sFilePath);
					}

					//検索結果バッファ解析
					Dictionary<byte, Dictionary<int, string>> dicalCheckResultFolderInfoListWork = new Dictionary<byte, Dictionary<int, string>>();

					//分析結果格納用
					clsDataFormat.clsSearchResultDataFolderInfoValue[] searchResultDataFolderInfo = null;
					int nSearchResultDataFolderInfoCount = 0;
					clsDataFormat.clsSearchResultDataFileInfoValue[] searchResultDataFileInfo = null;
					int nSearchResultDataFileInfoCount = 0;
					bool bCheckedComplete = false;

					if (!clsDataFormat.AnalyzeSearchResultBuf(
																byteData,
																nDataBytes,
																nSearchChecksum,
																ref dicalCheckResultFolderInfoListWork,
																ref searchResultDataFolderInfo,
																ref nSearchResultDataFolderInfoCount,
																ref searchResultDataFileInfo,
																ref nSearchResultDataFileInfoCount,
																ref bCheckedComplete))
					{
						clsLogger.WriteLog(LogLevel.WARNING,
																	"ファイル検索結果バッファ解析エラー : " + sFilePath);
					}
					else
					{
						bool bRegistered = false;
						for (int nListNo = 0; nListNo < nSearchResultDataFileInfoCount; nListNo++)
						{
							// A hit's path is rebuilt from its parent folder path and its stored
							// name, joined by clsPrepareFolderPath.GetFolderAndFilePath, and then
							// given the same substring test as folders.
							string sSearchFolderPath = Program.mftDatabase.GetFolderPath(searchResultDataFileInfo[nListNo].byteDriveID, searchResultDataFileInfo[nListNo].nParentMftRecordNo);
							string sSearchResultFilePath = clsPrepareFolderPath.GetFolderAndFilePath(sSearchFolderPath, searchResultDataFileInfo[nListNo].sFileName);
							if (sFilePath.Contains(sSearchResultFilePath))
							{
								clsLogger.WriteLog(LogLevel.INFORMATION, "全ファイルDB登録チェック ファイル一致 : " + sFilePath);

								bRegistered = true;
								nFileRegistMatch++;
								break;
							}
						}
						if (!bRegistered)
						{
							clsLogger.WriteLog(LogLevel.INFORMATION, "全ファイルDB登録チェック ファイル不一致 : " + sFilePath);

							nFileRegistNonMatch++;
							sortedSetCheckErrorPath.Add(sFilePath);
						}
					}
				}

				// The summary gives four counts, followed by one line per mismatched path. Folder
				// and file mismatches come from the shared set, so they appear mixed together in
				// sorted order.
				clsLogger.WriteLog(LogLevel.INFORMATION, "全ファイルDB登録チェック結果 : " + clsDriveID.GetDriveLetter(byteDriveID) +
															"  フォルダ一致件数=" + nFolderRegistMatch.ToString() + "件" +
															"  フォルダ不一致件数=" + nFolderRegistNonMatch.ToString() + "件" +
															"  ファイル一致件数=" + nFileRegistMatch.ToString() + "件" +
															"  ファイル不一致件数=" + nFileRegistNonMatch.ToString() + "件");
				foreach (string sErrorPath in sortedSetCheckErrorPath)
				{
					clsLogger.WriteLog(LogLevel.INFORMATION, "全ファイルDB登録チェック結果 : 不一致パス=" + sErrorPath);
				}

				// Mismatches do not affect this result. They appear only in the log.
				return true;
			}
			catch (Exception exception)
			{
				StackTrace stackTrace = new StackTrace();
				clsLogger.WriteLog(LogLevel.EXCEPTION,
														"例外エラー : " + exception.TargetSite.ToString() + " : " + exception.ToString() + Environment.NewLine + stackTrace.ToString());
				return false;
			}
		}

    /// <summary>
    /// Yields the keys of mftDataValue one at a time. Enumeration is lazy, so nothing is read until
    /// the caller iterates.
    /// </summary>
    public IEnumerable<byte> IteratorDriveID()
    {
      foreach (byte byteDriveID in mftDataValue.Keys)
      {
        yield return byteDriveID;
      }
    }

    /// <summary>
    /// From here on, each public method passes its arguments and ref results unchanged to a
    /// counterpart with a Function suffix, or to databaseFile or fuzzyDictionary. Each returns
    /// whatever that callee returns.
    /// </summary>
    public bool IsRegistDriveID(byte byteDriveID)
		{
			return IsRegistDriveIDFunction(byteDriveID);
		}

    public bool AllClearDatabase()
		{
			return AllClearDatabaseFunction();
		}

    public bool InitMftDatabase(byte byteDriveID, int nMftRecordCount, long nLastUsn, ulong nUsnJournal)
		{
			return InitMftDatabaseFunction(byteDriveID, nMftRecordCount, nLastUsn, nUsnJournal);
		}
    public bool RegistFolderInfo(byte byteDriveID, int nMftRecordNo, clsFolderInfoValue folderInfoValue)
		{
			return RegistFolderInfoFunction(byteDriveID, nMftRecordNo, folderInfoValue);
		}
    public bool SetFolderAttributeDate(byte byteDriveID, int nMftRecordNo,
			ushort nFileAttribute, uint nCreateTime, uint nUpdateTime)
		{
			return SetFolderAttributeDateFunction(byteDriveID, nMftRecordNo, nFileAttribute, nCreateTime, nUpdateTime);
		}
    public bool RegistFolderNameNgramIndex(byte byteDriveID, ref Dictionary<ulong, SortedSet<int>> dicFolderNameNgramIndex)
		{
			return RegistFolderNameNgramIndexFunction(byteDriveID, ref dicFolderNameNgramIndex);
		}
    public bool UpdateFolderNameNgramIndex(byte byteDriveID, int nMftRecordNo,
			byte[] byteFuzzyFileName, int nFuzzyFileNameOffset, int nFuzzyFileNameBytes,
			byte[] byteBeforeFuzzyFolderName, int nBeforeFuzzyFileNameOffset, int nBeforeFuzzyFileNameBytes)
		{
			return UpdateFolderNameNgramIndexFunction(byteDriveID, nMftRecordNo, byteFuzzyFileName, nFuzzyFileNameOffset, nFuzzyFileNameBytes, byteBeforeFuzzyFolderName, nBeforeFuzzyFileNameOffset, nBeforeFuzzyFileNameBytes);
		}
    public bool RegistMultiFileInfoList(byte byteDriveID, ref Dictionary<int, Dictionary<byte, clsMultiFileInfoValue>> dicMultiFileInfoList)
		{
			return RegistMultiFileInfoListFunction(byteDriveID, ref dicMultiFileInfoList);
		}
    public bool RegistMultiFileInfoValue(byte byteDriveID, int nParentMftRecordNo, int nMftRecordNo,
			ushort nFileAttribute, uint nCreateTime, uint nUpdateTime, long nFileSize, int nExtensionBytes,
			string sFileName, byte[] byteFuzzyFileName, int nFuzzyFileNameBytes)
		{
			return RegistMultiFileInfoValueFunction(byteDriveID, nParentMftRecordNo, nMftRecordNo, nFileAttribute, nCreateTime, nUpdateTime, nFileSize, nExtensionBytes, sFileName, byteFuzzyFileName, nFuzzyFileNameBytes);
		}
    public bool GetMultiFileInfoRecordNoList(byte byteDriveID, ref byte[] byteMultiFileRecordNoBuf, ref int nMultiFileRecordNoBufBytes, ref int nMultiFileRecordNoCount)
		{
			return GetMultiFileInfoRecordNoListFunction(byteDriveID, ref byteMultiFileRecordNoBuf, ref nMultiFileRecordNoBufBytes, ref nMultiFileRecordNoCount);
		}

    public bool InitFolderInfoPathList(byte byteDriveID)
		{
			return InitFolderInfoPathListFunction(byteDriveID);
		}
    public bool SetParentFolderPath(byte byteDriveID, int nMftRecordNo)
		{
			return SetParentFolderPathFunction(byteDriveID, nMftRecordNo);
		}
    /// <summary>
    /// Optional arguments are forwarded as they are. A caller that omits them sends -1, an empty
    /// string, null and zero offsets and lengths to UpdateFolderInfoFunction.
    /// </summary>
    public bool UpdateFolderInfo(byte byteDriveID, int nFolderMftRecordNo, ushort nFileAttribute, uint nCreateTime, uint nUpdateTime,
			int nParentMftRecordNo = -1,
			string sFolderName = "",
			byte[] byteFuzzyFileName = null, int nFuzzyFileNameOffset = 0, int nFuzzyFileNameBytes = 0)
		{
			return UpdateFolderInfoFunction(
				byteDriveID, nFolderMftRecordNo, nFileAttribute, nCreateTime, nUpdateTime,
				nParentMftRecordNo, sFolderName, byteFuzzyFileName, nFuzzyFileNameOffset, nFuzzyFileNameBytes);
		}

    /// <summary>
    /// This method and UpdateMftRecordPos, AddMftRecordData and WriteMftRecordBuf call databaseFile
    /// directly, with no step of their own in between.
    /// </summary>
    public int GetMftRecordDataBytes(byte byteDriveID)
		{
			return databaseFile.GetMftRecordDataBytes(byteDriveID);
		}

    public bool UpdateMftRecordPos(byte byteDriveID, int nMftRecordPosBytes, ref byte[] byteMftRecordPos)
		{
			return databaseFile.WriteFileMftRecordPos(byteDriveID, nMftRecordPosBytes, ref byteMftRecordPos);
		}

    public bool RegistNoStdAttributeFolderList(byte byteDriveID, HashSet<int> hashJoinNoStdAttributeFolderList)
		{
			return RegistNoStdAttributeFolderListFunction(byteDriveID, hashJoinNoStdAttributeFolderList);
		}
    public bool RegistNoStdAttributeFileList(byte byteDriveID, Dictionary<long, string> dicJoinNoStdAttributeFileList)
		{
			return RegistNoStdAttributeFileListFunction(byteDriveID, dicJoinNoStdAttributeFileList);
		}
    /// <summary>
    /// The long result is exactly what databaseFile.WriteAddMftRecordData returns.
    /// </summary>
    public long AddMftRecordData(byte byteDriveID, int nMftRecordBufBytes, ref byte[] byteMftRecordBuf)
		{
			return databaseFile.WriteAddMftRecordData(byteDriveID, nMftRecordBufBytes, ref byteMftRecordBuf);
		}

    public bool UpdateFileRecordData(byte byteDriveID, int nParentMftRecordNo, int nFileMftRecordNo,
			ushort nFileAttribute, uint nCreateTime, uint nUpdateTime)
		{
			return UpdateFileRecordDataFunction(byteDriveID, nParentMftRecordNo, nFileMftRecordNo, nFileAttribute, nCreateTime, nUpdateTime);
		}

    /// <summary>
    /// Every offset, length and buffer is passed through unchanged. The value written into
    /// nWriteMftRecordBytes comes from databaseFile.WriteMftRecordBuf.
    /// </summary>
    public bool WriteMftRecordBuf(
			int nMftRecordNo,
			int nParentMftRecordNo,
			ushort nFileAttribute,
			int nFileNameBytes, int nFileNameOffset, ref byte[] byteFileName,
			uint nCreateTime, uint nUpdateTime, long nFileSize,
			int nFuzzyFileNameBytes, int nFuzzyFileNameOffset, byte[] byteFuzzyFileName,
			int nExtensionBytes,

			int nMftRecordBufOffset,
			ref byte[] byteMftRecordBuf,
			ref int nWriteMftRecordBytes)
		{
			return databaseFile.WriteMftRecordBuf(
				nMftRecordNo, nParentMftRecordNo, nFileAttribute,
				nFileNameBytes, nFileNameOffset, ref byteFileName,
				nCreateTime, nUpdateTime, nFileSize,
				nFuzzyFileNameBytes, nFuzzyFileNameOffset, byteFuzzyFileName,
				nExtensionBytes,

				nMftRecordBufOffset,
				ref byteMftRecordBuf,
				ref nWriteMftRecordBytes);
		}

    /// <summary>
    /// Every ref argument is handed to fuzzyDictionary.ConvertFuzzyFileName by reference, so
    /// whatever it leaves in them reaches the caller.
    /// </summary>
    public bool ConvertFuzzyFileName(
      byte[] byteSrcFileName, int nSrcFileNamePos, int nSrcFileNameBytes, bool bChecksExtension,
      int nConvertFuzzyFileNameBufOffset, ref byte[] byteConvertFuzzyFileNameBuf, ref int nConvertFuzzyFileNameBytes,
      ref int nConvertFuzzyFileTitleBytes, ref int nSrcFileNameExtensionBytes, ref int nFuzzyWritePos,
      ref ushort nCharCode, ref short nMultiFuzzyCodeBytes,
      ref string sCheckMultiCode, ref int nCheckCharPos,
      ref int nSrcPos, ref int nConvertBytes)
		{
			return fuzzyDictionary.ConvertFuzzyFileName(
        byteSrcFileName, nSrcFileNamePos, nSrcFileNameBytes, bChecksExtension,
        nConvertFuzzyFileNameBufOffset, ref byteConvertFuzzyFileNameBuf, ref nConvertFuzzyFileNameBytes,
        ref nConvertFuzzyFileTitleBytes, ref nSrcFileNameExtensionBytes, ref nFuzzyWritePos,
        ref nCharCode, ref nMultiFuzzyCodeBytes,
        ref sCheckMultiCode, ref nCheckCharPos,
        ref nSrcPos, ref nConvertBytes);
		}

    public bool ExtractFolderMftRecordNoList(byte byteDriveID, byte[] byteSearchWord, int nSearchWordBytes, ref SortedSet<int> sortedSetMftRecordNoList)
		{
			return ExtractFolderMftRecordNoListFunction(byteDriveID, byteSearchWord, nSearchWordBytes, ref sortedSetMftRecordNoList);
		}
    public bool ExtractFileMftRecordNoList(byte byteDriveID, byte[] byteSearchWord, int nSearchWordBytes, ref SortedSet<int> sortedSetMftRecordNoList)
		{
			return ExtractFileMftRecordNoListFunction(byteDriveID, byteSearchWord, nSearchWordBytes, ref sortedSetMftRecordNoList);
		}
    public bool ExtractExtensionMftRecordNoList(byte byteDriveID, string sExtension, ref SortedSet<int> sortedSetExtension,
      ref CancellationTokenSource ctsSearchCancel)
		{
			return ExtractExtensionMftRecordNoListFunction(byteDriveID, sExtension, ref sortedSetExtension, ref ctsSearchCancel);
		}
    public bool IsFolder(byte byteDriveID, int nFolderMftRecordNo)
		{
			return IsFolderFunction(byteDriveID, nFolderMftRecordNo);
		}
    /// <summary>
    /// The two diagnostic dumps above call this method through Program.mftDatabase to turn record
    /// numbers into logged paths.
    /// </summary>
    public string GetFolderPath(byte byteDriveID, int nFolderMftRecordNo)
		{
			return GetFolderPathFunction(byteDriveID, nFolderMftRecordNo);
		}
    public bool GetFuzzyFolderName(byte byteDriveID, int nFolderMftRecordNo,
			ref byte[] byteFuzzyFolderName, ref int nFuzzyFolderNameBytes)
		{
			return GetFuzzyFolderNameFunction(byteDriveID, nFolderMftRecordNo, ref byteFuzzyFolderName, ref nFuzzyFolderNameBytes);
		}
    public bool GetFolderInfo(byte byteDriveID, int nFolderMftRecordNo,
			ref int nParentMftRecordNo, ref ushort nFileAttribute, ref uint nCreateTime, ref uint nUpdateTime,
			ref string sFolderName, ref byte[] byteFuzzyFileName, ref int nFuzzyFileNameBytes)
		{
			return GetFolderInfoFunction(byteDriveID, nFolderMftRecordNo, ref nParentMftRecordNo, ref nFileAttribute, ref nCreateTime, ref nUpdateTime, ref sFolderName, ref byteFuzzyFileName, ref nFuzzyFileNameBytes);
		}
    public bool DeleteFolderInfo(byte byteDriveID, int nFolderMftRecordNo)
		{
			return DeleteFolderInfoFunction(byteDriveID, nFolderMftRecordNo);
		}
    public bool GetFolderMftRecordNo(string sFolderPath, ref byte byteDriveID, ref int nFolderMftRecordNo)
		{
			return GetFolderMftRecordNoFunction(sFolderPath, ref byteDriveID, ref nFolderMftRecordNo);
		}
    public int GetFolderParentMftRecordNo(byte byteDriveID, int nFolderMftRecordNo)
		{
			return GetFolderParentMftRecordNoFunction(byteDriveID, nFolderMftRecordNo);
		}
    public bool GetFolderAttribute(byte byteDriveID, int nFolderMftRecordNo, ref ushort nFileAttribute, ref uint nCreateTime, ref uint nUpdateTime)
		{
			return GetFolderAttributeFunction(byteDriveID, nFolderMftRecordNo, ref nFileAttribute, ref nCreateTime, ref nUpdateTime);
		}
    public bool GetAllFolderMftRecordNoList(byte byteDriveID, ref SortedSet<int> listFolderMftRecordNo)
		{
			return GetAllFolderMftRecordNoListFunction(byteDriveID, ref listFolderMftRecordNo);
		}
    public bool GetAllSubFolderList(byte byteDriveID, int nFolderMftRecordNo,
			ref Dictionary<byte, SortedSet<int>> dicSubSearchFolder)
		{
			return GetAllSubFolderListFunction(byteDriveID, nFolderMftRecordNo, ref dicSubSearchFolder);
		}
    public bool ContainIgnoreFolder(byte byteDriveID, int nFolderMftRecordNo,
			Dictionary<byte, SortedSet<int>> listIgnoreFolderMftRecordNo,
			ref Dictionary<byte, SortedSet<int>> listResultContainFolder, ref Dictionary<byte, SortedSet<int>> listResultIgnoreFolder)
		{
			return ContainIgnoreFolderFunction(byteDriveID, nFolderMftRecordNo, listIgnoreFolderMftRecordNo, ref listResultContainFolder, ref listResultIgnoreFolder);
		}
    public bool GetAllFileMftRecordNoList(byte byteDriveID, ref SortedSet<int> listFileMftRecordNo)
		{
			return GetAllFileMftRecordNoListFunction(byteDriveID, ref listFileMftRecordNo);
		}
    /// <summary>
    /// WriteSortFileNameListFunction uses this method to read each listed file's name, and it
    /// depends on the parent record number being written back through the ref argument.
    /// </summary>
    public bool GetFileName(byte byteDriveID, int nMftRecordNo, byte byteMultiFileNameIndex,
			ref int nParentMftRecordNo,
			ref ushort nFileAttribute, ref uint nCreateTime, ref uint nUpdateTime, ref long nFileSize,
			ref int nExtensionBytes, ref string sFileName, ref byte[] byteFuzzyFileName, ref int nFuzzyFileNameBytes)
		{
			return GetFileNameFunction(byteDriveID, nMftRecordNo, byteMultiFileNameIndex, ref nParentMftRecordNo, ref nFileAttribute, ref nCreateTime, ref nUpdateTime, ref nFileSize, ref nExtensionBytes, ref sFileName, ref byteFuzzyFileName, ref nFuzzyFileNameBytes);
		}
    public bool GetFuzzyFileName(byte byteDriveID, int nParentMftRecordNo, int nMftRecordNo,
			byte byteMultiFileNameIndex, ref byte[] byteFuzzyFileName, ref int nFuzzyFileNameBytes)
		{
			return GetFuzzyFileNameFunction(byteDriveID, nParentMftRecordNo, nMftRecordNo, byteMultiFileNameIndex, ref byteFuzzyFileName, ref nFuzzyFileNameBytes);
		}
    public int MatchFuzzyFileNameList(byte byteDriveID, string sSearchHexString, ref SortedSet<int> sortedSetMftRecordNoList)
		{
			return MatchFuzzyFileNameListFunction(byteDriveID, sSearchHexString, ref sortedSetMftRecordNoList);
		}
    public int GetFileParentMftRecordNo(byte byteDriveID, int nFileMftRecordNo)
		{
			return GetFileParentMftRecordNoFunction(byteDriveID, nFileMftRecordNo);
		}
    public bool ExtractIgnoreFile(byte byteDriveID, ref SortedSet<int> sortedSetMftRecordNoList,
			Dictionary<byte, SortedSet<int>> listIgnoreFolderMftRecordNo,
			ref Dictionary<byte, SortedSet<int>> listResultContainFolder, ref Dictionary<byte, SortedSet<int>> listResultIgnoreFolder,
      ref CancellationTokenSource ctsSearchCancel)
		{
			return ExtractIgnoreFileFunction(byteDriveID, ref sortedSetMftRecordNoList, listIgnoreFolderMftRecordNo, ref listResultContainFolder, ref listResultIgnoreFolder, ref ctsSearchCancel);
		}
    public bool GetMultiFileInfoList(byte byteDriveID, int nMftRecordNo,
			ref Dictionary<byte, clsMultiFileInfoValue> multiFileInfoList)
		{
			return GetMultiFileInfoListFunction(byteDriveID, nMftRecordNo, ref multiFileInfoList);
		}
    public bool GetMultiFileName(byte byteDriveID, int nFileMftRecordNo, byte byteMultiFileNameIndex,
			ref ushort nFileAttribute, ref uint nCreateTime, ref uint nUpdateTime, ref long nFileSize,
			ref string sFileName, ref byte[] byteFuzzyFileName, ref int nFuzzyFileNameBytes)
		{
			return GetMultiFileNameFunction(byteDriveID, nFileMftRecordNo, byteMultiFileNameIndex, ref nFileAttribute, ref nCreateTime, ref nUpdateTime, ref nFileSize, ref sFileName, ref byteFuzzyFileName, ref nFuzzyFileNameBytes);
		}
    public bool SplitMultiFileNameMftRecordNoList(byte byteDriveID,
			ref SortedSet<int> sortedSetMftRecordNoList, ref SortedSet<int> sortedSetMultiMftRecordNoList)
		{
			return SplitMultiFileNameMftRecordNoListFunction(byteDriveID, ref sortedSetMftRecordNoList, ref sortedSetMultiMftRecordNoList);
		}
	}
}
