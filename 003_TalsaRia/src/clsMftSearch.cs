/*
 * Runs a name search over the in-memory MFT database held by Program.mftDatabase and writes folder
 * hits and file hits into two separate result byte buffers. SearchMftDatabase first parses the
 * search word into literal word lists and hex regex patterns, and resolves the ignore-folder list.
 * It then reads the optional query (target folder, attribute bits, date ranges) and runs the
 * folder search and the file search in an order set by the sort direction. Each search narrows
 * per-drive sets of MFT record numbers through word index lookups, ignore folders, the target
 * folder, attributes and times, then sorts and serialises them with
 * clsDataFormat.WriteSearchResultBuf. The two searches share a set of parent folder paths already
 * sent and two caches of folders already classified against the ignore list. File candidates are
 * matched against a shared sorted file-name buffer by parallel workers, each writing only to its
 * own slot.
 */
using common;
using TorriLia;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace TalsaRia
{
    /// <summary>
    /// Holds only the wildcard byte forms and the last search time as instance state. Every other
    /// value a search needs lives in locals of SearchMftDatabaseFunction and is passed down by ref,
    /// so an instance keeps no result data between searches.
    /// </summary>
    public class clsMftSearch
    {
        /// <summary>
        /// Groups the two wildcard characters the search syntax recognises; the parsing methods
        /// below compare against the same characters written as char literals.
        /// </summary>
        public class WILD_CARD_CHAR
        {
            /// <summary>複数文字検索ワイルドカード</summary>
            public const string MULTI = "*";
            /// <summary>単数文字検索ワイルドカード</summary>
            public const string SINGLE = "?";
        }
        /// <summary>
        /// Period separating a file title from its extension; SplitSearchWord records the position
        /// of the last one it sees.
        /// </summary>
        public const string PERIOD_CHAR = ".";
		/// <summary>
		/// Ticks 0 means no search has run yet. SearchMftDatabaseFunction overwrites it with the
		/// local time at the start of every search, whether or not that search then succeeds.
		/// </summary>
		private System.DateTime dtLastSearch = new System.DateTime(0L);
		/// <summary>
		/// Two-byte UTF-16 little-endian forms filled by the constructor; AdjustWildCard and
		/// CreateSearchWordList compare search-word bytes against them one code unit, that is two
		/// bytes, at a time.
		/// </summary>
		private byte[] byteUnicodeWildCardMulti;
		private byte[] byteUnicodeWildCardSingle;
		private byte[] byteUnicodePeriod;

		/// <summary>
		/// Public entry point; the ref buffers, byte counts and completion flags are filled in
		/// place. Returns false on a parse, ignore-list or search failure and on cancellation, and
		/// true when the searches finish or when a requested target folder resolves to nothing.
		/// </summary>
		public bool SearchMftDatabase(string sSearchWord, SEARCH_SORT_COLUMN_TYPE searchSortColumnType, bool bSortOrderAsc, clsSearchQueryValue searchQueryValue, int nDisplayCount, long nSearchSeqNo, ref byte[] byteSearchFolderResult, ref int nSearchFolderResultBytes, ref bool bSearchFolderComplateFlag, ref byte[] byteSearchFileResult, ref int nSearchFileResultBytes, ref bool bSearchFileComplateFlag, ref CancellationTokenSource ctsSearchCancel)
		{
			return this.SearchMftDatabaseFunction(sSearchWord, searchSortColumnType, bSortOrderAsc, searchQueryValue, nDisplayCount, nSearchSeqNo, ref byteSearchFolderResult, ref nSearchFolderResultBytes, ref bSearchFolderComplateFlag, ref byteSearchFileResult, ref nSearchFileResultBytes, ref bSearchFileComplateFlag, ref ctsSearchCancel);
		}

		public clsMftSearch()
		{
			try
			{
				// Encoding.Unicode is UTF-16 little-endian, so one BMP character gives exactly two
				// bytes; the length check guarantees the later comparisons can index [0] and [1]
				// without further checks.
				this.byteUnicodeWildCardMulti = System.Text.Encoding.Unicode.GetBytes("*");
				if (this.byteUnicodeWildCardMulti.Length != 2)
				{
					// Fallback builds the same little-endian code unit by hand: character code in
					// the low byte, zero in the high byte.
					this.byteUnicodeWildCardMulti = new byte[2];
					this.byteUnicodeWildCardMulti[0] = 42;
					this.byteUnicodeWildCardMulti[1] = 0;
				}
				this.byteUnicodeWildCardSingle = System.Text.Encoding.Unicode.GetBytes("?");
				if (this.byteUnicodeWildCardSingle.Length != 2)
				{
					this.byteUnicodeWildCardSingle = new byte[2];
					this.byteUnicodeWildCardSingle[0] = 63;
					this.byteUnicodeWildCardSingle[1] = 0;
				}
				this.byteUnicodePeriod = System.Text.Encoding.Unicode.GetBytes(".");
				if (this.byteUnicodePeriod.Length != 2)
				{
					this.byteUnicodePeriod = new byte[2];
					this.byteUnicodePeriod[0] = 46;
					this.byteUnicodePeriod[1] = 0;
				}
			}
			catch (System.Exception ex)
			{
				// A failure here is only logged; the constructor still returns, and any array not
				// yet assigned stays null.
				System.Diagnostics.StackTrace stackTrace = new System.Diagnostics.StackTrace();
				clsLogger.WriteLog(LogLevel.EXCEPTION, string.Concat(new string[]
				{
					"例外エラー : ",
					ex.TargetSite.ToString(),
					" : ",
					ex.ToString(),
					System.Environment.NewLine,
					stackTrace.ToString()
				}));
			}
		}

		/// <summary>
		/// Returns DateTime ticks 0 until the first search, afterwards the local start time of the
		/// most recent search, including ones that failed.
		/// </summary>
		public System.DateTime GetLastSearchTime()
		{
			return this.dtLastSearch;
		}

		/// <summary>
		/// Returns true on success and false on any failure or cancellation. On an exception both
		/// completion flags are still set to true, so the caller sees both halves as ended.
		/// </summary>
		private bool SearchMftDatabaseFunction(string sSearchWord, SEARCH_SORT_COLUMN_TYPE searchSortColumnType, bool bSortOrderAsc, clsSearchQueryValue searchQueryValue, int nDisplayCount, long nSearchSeqNo, ref byte[] byteSearchFolderResult, ref int nSearchFolderResultBytes, ref bool bSearchFolderComplateFlag, ref byte[] byteSearchFileResult, ref int nSearchFileResultBytes, ref bool bSearchFileComplateFlag, ref CancellationTokenSource ctsSearchCancel)
		{
			// Word lists and sets created here are owned by this call, handed to the helpers by
			// ref, and cleared in the finally block.
			System.Collections.Generic.List<string> listSearchWordFolder = new System.Collections.Generic.List<string>();
			System.Collections.Generic.List<string> listSearchWordFile = new System.Collections.Generic.List<string>();
			System.Collections.Generic.List<string> listSearchWordExtension = new System.Collections.Generic.List<string>();
			// Parent folders whose path has already been written to a result buffer, keyed by
			// drive ID; shared by both searches so the second buffer skips paths the first one
			// already carried.
			System.Collections.Generic.Dictionary<byte, System.Collections.Generic.HashSet<int>> hashSetSentParentFolder = new System.Collections.Generic.Dictionary<byte, System.Collections.Generic.HashSet<int>>();
			// Folders already classified against the ignore list, per drive; filled by
			// ContainIgnoreFolder and MatchFileNameSortList and reused by whichever search runs
			// second.
			System.Collections.Generic.Dictionary<byte, System.Collections.Generic.SortedSet<int>> listResultContainFolder = new System.Collections.Generic.Dictionary<byte, System.Collections.Generic.SortedSet<int>>();
			System.Collections.Generic.Dictionary<byte, System.Collections.Generic.SortedSet<int>> listResultIgnoreFolder = new System.Collections.Generic.Dictionary<byte, System.Collections.Generic.SortedSet<int>>();
			try
			{
				// Outputs are reset first so an early return leaves zero byte counts and
				// incomplete flags, except where a path below sets the flags explicitly.
				nSearchFolderResultBytes = 0;
				bSearchFolderComplateFlag = false;
				nSearchFileResultBytes = 0;
				bSearchFileComplateFlag = false;
				bool bExtensionWord = false;
				// Working copy of the display count; SearchMftDatabaseFile receives it by ref and
				// lowers it by the number of file candidates found.
				int nSendDetailCount = nDisplayCount;
				// Stamped before parsing, so GetLastSearchTime changes even when the word cannot
				// be parsed.
				this.dtLastSearch = System.DateTime.Now;
				// The matching ComplateSearch call below is reached only on the success path.
				Program.mainData.SetRunSearch();
				string sHexSearchFuzzyWord = "";
				string sHexSearchExtension = "";
				bool bWildCard = false;
				bExtensionWord = false;
				// Example: 'rep*.txt' gives folder words [rep, .txt], file words [rep], extension
				// words [txt], with bExtensionWord and bWildCard both true; see AnalyzeSearchWord.
				if (!this.AnalyzeSearchWord(sSearchWord, ref listSearchWordFolder, ref listSearchWordFile, ref listSearchWordExtension, ref bExtensionWord, ref sHexSearchFuzzyWord, ref sHexSearchExtension, ref bWildCard))
				{
					clsLogger.WriteLog(LogLevel.CRITICAL, "検索文字列解析エラー : " + sSearchWord);
					bool result = false;
					return result;
				}
				System.Collections.Generic.Dictionary<byte, System.Collections.Generic.SortedSet<int>> listIgnoreFolderMftRecordNo = new System.Collections.Generic.Dictionary<byte, System.Collections.Generic.SortedSet<int>>();
				// Resolves the configured ignore paths to record numbers per drive; paths that
				// cannot be resolved are skipped rather than failing the search.
				if (!this.GetIgnoreFolderMftRecordNoList(Program.mainData.GetIgnoreFolderList(), ref listIgnoreFolderMftRecordNo))
				{
					clsLogger.WriteLog(LogLevel.CRITICAL, "対象外フォルダリスト取得エラー");
					bool result = false;
					return result;
				}
				System.Collections.Generic.Dictionary<byte, System.Collections.Generic.SortedSet<int>> dicQuerySearchFolder = new System.Collections.Generic.Dictionary<byte, System.Collections.Generic.SortedSet<int>>();
				ushort nQueryFileAttributeFilter = 0;
				bool bQueryUpdateTimeFromFlag = false;
				uint nQueryUpdateTimeFrom = 0u;
				bool bQueryUpdateTimeToFlag = false;
				uint nQueryUpdateTimeTo = 0u;
				bool bQueryCreateTimeFromFlag = false;
				uint nQueryCreateTimeFrom = 0u;
				bool bQueryCreateTimeToFlag = false;
				uint nQueryCreateTimeTo = 0u;
				// A query that cannot be analysed is not fatal: every filter is reset below and
				// the search goes on as if no query had been given, apart from the target-folder
				// check that follows.
				if (!this.AnalyzeSearchQueryValue(searchQueryValue, ref dicQuerySearchFolder, ref nQueryFileAttributeFilter, ref bQueryUpdateTimeFromFlag, ref nQueryUpdateTimeFrom, ref bQueryUpdateTimeToFlag, ref nQueryUpdateTimeTo, ref bQueryCreateTimeFromFlag, ref nQueryCreateTimeFrom, ref bQueryCreateTimeToFlag, ref nQueryCreateTimeTo))
				{
					clsLogger.WriteLog(LogLevel.ERROR, "検索条件解析エラー");
					dicQuerySearchFolder = new System.Collections.Generic.Dictionary<byte, System.Collections.Generic.SortedSet<int>>();
					nQueryFileAttributeFilter = 0;
					bQueryUpdateTimeFromFlag = false;
					nQueryUpdateTimeFrom = 0u;
					bQueryUpdateTimeToFlag = false;
					nQueryUpdateTimeTo = 0u;
					bQueryCreateTimeFromFlag = false;
					nQueryCreateTimeFrom = 0u;
					bQueryCreateTimeToFlag = false;
					nQueryCreateTimeTo = 0u;
				}
				// A target folder was requested but resolved to no folders, including when
				// analysis failed and the dictionary was reset. The search then ends successfully
				// with nothing written and both halves marked complete, instead of searching every
				// drive.
				if (searchQueryValue.bSearchQuery && !string.IsNullOrEmpty(searchQueryValue.sSearchFolder))
				{
					if (dicQuerySearchFolder.Count <= 0)
					{
						clsLogger.WriteLog(LogLevel.INFORMATION, "検索条件 検索対象フォルダなし : " + searchQueryValue.sSearchFolder);
						bSearchFolderComplateFlag = true;
						bSearchFileComplateFlag = true;
						bool result = true;
						return result;
					}
					// When the target folder lies inside an ignored area, every ignore entry that
					// is also in the target-folder set is dropped, so the target subtree is not
					// filtered out by its own entry. Example: ignore {100, 200} and target set
					// {200, 201} on one drive leave ignore {100}.
					foreach (byte key in dicQuerySearchFolder.Keys)
					{
						if (listIgnoreFolderMftRecordNo.ContainsKey(key))
						{
							if (listIgnoreFolderMftRecordNo[key] != null)
							{
								if (listIgnoreFolderMftRecordNo[key].Count > 0)
								{
									clsLogger.WriteLog(LogLevel.DEBUG, "検索条件 対象外フォルダに検索条件で指定された検索対象フォルダが含まれる場合は、対象外フォルダから除外 : " + searchQueryValue.sSearchFolder);
									listIgnoreFolderMftRecordNo[key].ExceptWith(dicQuerySearchFolder[key]);
								}
							}
						}
					}
				}
				clsLogger.WriteLog(LogLevel.INFORMATION, "検索開始");
				// Ascending runs folders first and files second, descending the reverse. The
				// search run second passes bComplate true so its buffer carries the final flag,
				// and it inherits the sent-parent set and ignore caches the first one filled.
				if (bSortOrderAsc)
				{
					// The && short-circuits: when folder search is not requested the call is
					// skipped but the folder half is still marked complete. A negative return
					// means an error or cancellation.
					if (searchQueryValue.bSearchTypeFolder && this.SearchMftDatabaseFolder(listSearchWordFolder, sHexSearchFuzzyWord, bWildCard, searchSortColumnType, bSortOrderAsc, dicQuerySearchFolder, nQueryFileAttributeFilter, bQueryUpdateTimeFromFlag, nQueryUpdateTimeFrom, bQueryUpdateTimeToFlag, nQueryUpdateTimeTo, bQueryCreateTimeFromFlag, nQueryCreateTimeFrom, bQueryCreateTimeToFlag, nQueryCreateTimeTo, searchQueryValue.bCreateTimeOr, nSearchSeqNo, false, ref hashSetSentParentFolder, ref byteSearchFolderResult, ref nSearchFolderResultBytes, ref listIgnoreFolderMftRecordNo, ref listResultContainFolder, ref listResultIgnoreFolder, ref ctsSearchCancel) < 0)
					{
						clsLogger.WriteLog(LogLevel.CRITICAL, "フォルダ検索エラー（昇順）");
						bool result = false;
						return result;
					}
					// Set only after the folder buffer and its byte count have been written, so a
					// caller seeing true can read nSearchFolderResultBytes.
					bSearchFolderComplateFlag = true;
					if (searchQueryValue.bSearchTypeFile && this.SearchMftDatabaseFile(listSearchWordFile, listSearchWordExtension, sHexSearchFuzzyWord, sHexSearchExtension, bExtensionWord, bWildCard, searchSortColumnType, bSortOrderAsc, dicQuerySearchFolder, nQueryFileAttributeFilter, searchQueryValue.bFileSizeMinFlag, searchQueryValue.nFileSizeMin, searchQueryValue.bFileSizeMaxFlag, searchQueryValue.nFileSizeMax, bQueryUpdateTimeFromFlag, nQueryUpdateTimeFrom, bQueryUpdateTimeToFlag, nQueryUpdateTimeTo, bQueryCreateTimeFromFlag, nQueryCreateTimeFrom, bQueryCreateTimeToFlag, nQueryCreateTimeTo, searchQueryValue.bCreateTimeOr, nSearchSeqNo, true, ref nSendDetailCount, ref hashSetSentParentFolder, ref byteSearchFileResult, ref nSearchFileResultBytes, ref listIgnoreFolderMftRecordNo, ref listResultContainFolder, ref listResultIgnoreFolder, ref ctsSearchCancel) < 0)
					{
						clsLogger.WriteLog(LogLevel.CRITICAL, "ファイル検索エラー（昇順）");
						bool result = false;
						return result;
					}
					bSearchFileComplateFlag = true;
				}
				else
				{
					if (searchQueryValue.bSearchTypeFile && this.SearchMftDatabaseFile(listSearchWordFile, listSearchWordExtension, sHexSearchFuzzyWord, sHexSearchExtension, bExtensionWord, bWildCard, searchSortColumnType, bSortOrderAsc, dicQuerySearchFolder, nQueryFileAttributeFilter, searchQueryValue.bFileSizeMinFlag, searchQueryValue.nFileSizeMin, searchQueryValue.bFileSizeMaxFlag, searchQueryValue.nFileSizeMax, bQueryUpdateTimeFromFlag, nQueryUpdateTimeFrom, bQueryUpdateTimeToFlag, nQueryUpdateTimeTo, bQueryCreateTimeFromFlag, nQueryCreateTimeFrom, bQueryCreateTimeToFlag, nQueryCreateTimeTo, searchQueryValue.bCreateTimeOr, nSearchSeqNo, false, ref nSendDetailCount, ref hashSetSentParentFolder, ref byteSearchFileResult, ref nSearchFileResultBytes, ref listIgnoreFolderMftRecordNo, ref listResultContainFolder, ref listResultIgnoreFolder, ref ctsSearchCancel) < 0)
					{
						clsLogger.WriteLog(LogLevel.CRITICAL, "ファイル検索エラー（降順）");
						bool result = false;
						return result;
					}
					bSearchFileComplateFlag = true;
					if (searchQueryValue.bSearchTypeFolder && this.SearchMftDatabaseFolder(listSearchWordFolder, sHexSearchFuzzyWord, bWildCard, searchSortColumnType, bSortOrderAsc, dicQuerySearchFolder, nQueryFileAttributeFilter, bQueryUpdateTimeFromFlag, nQueryUpdateTimeFrom, bQueryUpdateTimeToFlag, nQueryUpdateTimeTo, bQueryCreateTimeFromFlag, nQueryCreateTimeFrom, bQueryCreateTimeToFlag, nQueryCreateTimeTo, searchQueryValue.bCreateTimeOr, nSearchSeqNo, true, ref hashSetSentParentFolder, ref byteSearchFolderResult, ref nSearchFolderResultBytes, ref listIgnoreFolderMftRecordNo, ref listResultContainFolder, ref listResultIgnoreFolder, ref ctsSearchCancel) < 0)
					{
						clsLogger.WriteLog(LogLevel.CRITICAL, "フォルダ検索エラー（降順）");
						bool result = false;
						return result;
					}
					bSearchFolderComplateFlag = true;
				}
				Program.mainData.ComplateSearch();
				clsLogger.WriteLog(LogLevel.INFORMATION, "検索完了");
				return true;
			}
			catch (System.Exception ex)
			{
				System.Diagnostics.StackTrace stackTrace = new System.Diagnostics.StackTrace();
				clsLogger.WriteLog(LogLevel.EXCEPTION, string.Concat(new string[]
				{
					"例外エラー : ",
					ex.TargetSite.ToString(),
					" : ",
					ex.ToString(),
					System.Environment.NewLine,
					stackTrace.ToString()
				}));
				// Both halves are reported complete on an exception even if nothing was written,
				// so callers see the search as ended.
				bSearchFolderComplateFlag = true;
				bSearchFileComplateFlag = true;
				bool result = false;
				return result;
			}
			finally
			{
				// Cleanup has its own try so a failure here is only logged and never replaces the
				// result already chosen by the try or catch.
				try
				{
					if (listSearchWordFolder != null)
					{
						listSearchWordFolder.Clear();
						listSearchWordFolder = null;
					}
					if (listSearchWordFile != null)
					{
						listSearchWordFile.Clear();
						listSearchWordFile = null;
					}
					if (listSearchWordExtension != null)
					{
						listSearchWordExtension.Clear();
						listSearchWordExtension = null;
					}
					if (hashSetSentParentFolder != null)
					{
						hashSetSentParentFolder.Clear();
						hashSetSentParentFolder = null;
					}
					if (listResultContainFolder != null)
					{
						listResultContainFolder.Clear();
						listResultContainFolder = null;
					}
					if (listResultIgnoreFolder != null)
					{
						listResultIgnoreFolder.Clear();
						listResultIgnoreFolder = null;
					}
					// GetTotalMemory(false) is evaluated first and reports current usage;
					// GetTotalMemory(true) then forces a full collection, so the log shows
					// before→after. The string is built before WriteLog is called, so the
					// collection runs on every search whatever the log level.
					clsLogger.WriteLog(LogLevel.DEBUG, "ガベージコレクション実行（検索完了） メモリ使用量:" + string.Format("{0:#,0}", System.GC.GetTotalMemory(false)) + "→" + string.Format("{0:#,0}", System.GC.GetTotalMemory(true)) + " byte");
				}
				catch (System.Exception ex2)
				{
					System.Diagnostics.StackTrace stackTrace2 = new System.Diagnostics.StackTrace();
					clsLogger.WriteLog(LogLevel.EXCEPTION, string.Concat(new string[]
					{
						"例外エラー(後処理) : ",
						ex2.TargetSite.ToString(),
						" : ",
						ex2.ToString(),
						System.Environment.NewLine,
						stackTrace2.ToString()
					}));
				}
			}
		}

		/// <summary>
		/// Turns the raw search word into three literal word lists, for folder names, file titles
		/// and extensions, plus two hex regex patterns. The folder list is split from the whole
		/// word. With a period, the file list comes from the part before the last period and the
		/// extension list from the part after it; otherwise both are copies of the folder list.
		/// Lists are appended to, not cleared.
		/// </summary>
		private bool AnalyzeSearchWord(string sSearchWord, ref System.Collections.Generic.List<string> listSearchWordFolder, ref System.Collections.Generic.List<string> listSearchWordFile, ref System.Collections.Generic.List<string> listSearchWordExtension, ref bool bExtensionWord, ref string sHexSearchFuzzyWord, ref string sHexSearchExtension, ref bool bWildCard)
		{
			try
			{
				bExtensionWord = false;
				sHexSearchFuzzyWord = "";
				sHexSearchExtension = "";
				bWildCard = false;
				// Empty word: all lists stay empty and both patterns are "", so the folder and
				// file searches start from every record on the searched drives.
				if (string.IsNullOrEmpty(sSearchWord))
				{
					bool result = true;
					return result;
				}
				int nExtensionWordPos = -1;
				if (!this.SplitSearchWord(sSearchWord, ref listSearchWordFolder, ref bExtensionWord, ref nExtensionWordPos, ref bWildCard))
				{
					clsLogger.WriteLog(LogLevel.CRITICAL, "フォルダ検索文字リスト作成エラー : " + sSearchWord);
					bool result = false;
					return result;
				}
				// The fuzzy pattern is built from the whole word, period included, so folder
				// matching treats 'a.b' as one name.
				sHexSearchFuzzyWord = this.ConvertHexSearchFuzzyWord(sSearchWord, bWildCard);
				clsLogger.WriteLog(LogLevel.DEBUG, string.Concat(new string[]
				{
					"16進数変換フォルダ検索文字列 : [",
					sSearchWord,
					"]→",
					sHexSearchFuzzyWord
				}));
				// The extension pattern uses only the text after the last period; with no period
				// the full-word pattern is reused, so a plain word can match either a name or an
				// extension.
				if (bExtensionWord)
				{
					sHexSearchExtension = this.ConvertHexSearchFuzzyWord(sSearchWord.Substring(nExtensionWordPos + 1), bWildCard);
					clsLogger.WriteLog(LogLevel.DEBUG, "16進数変換拡張子検索文字列作成 : [" + sSearchWord + "]→" + sHexSearchExtension);
				}
				else
				{
					sHexSearchExtension = sHexSearchFuzzyWord;
				}
				if (!bExtensionWord)
				{
					// Without a period the same pieces serve as title and extension words; new
					// lists are made so a later change to one list does not alter the others.
					listSearchWordFile = new System.Collections.Generic.List<string>(listSearchWordFolder);
					listSearchWordExtension = new System.Collections.Generic.List<string>(listSearchWordFolder);
				}
				else
				{
					string sFileTitle = "";
					string sExtension = "";
					// The position is 0 here only when the last period is the first character,
					// e.g. '.txt' gives title '' and extension 'txt'.
					if (nExtensionWordPos <= 0)
					{
						sFileTitle = "";
						sExtension = sSearchWord.Substring(1);
					}
					else
					{
						// Trailing period, e.g. 'abc.': title 'abc' and no extension words.
						if (nExtensionWordPos + 1 >= sSearchWord.Length)
						{
							sFileTitle = sSearchWord.Substring(0, nExtensionWordPos);
							sExtension = "";
						}
						else
						{
							// Example 'rep*.txt': last period at 4, title 'rep*', extension 'txt'.
							// Only the last period splits, so 'a.b.c' gives title 'a.b' and
							// extension 'c'.
							sFileTitle = sSearchWord.Substring(0, nExtensionWordPos);
							sExtension = sSearchWord.Substring(nExtensionWordPos + 1);
						}
					}
					clsLogger.WriteLog(LogLevel.DEBUG, "検索ファイルタイトル : " + sFileTitle);
					clsLogger.WriteLog(LogLevel.DEBUG, "検索拡張子 : " + sExtension);
					if (!string.IsNullOrEmpty(sFileTitle))
					{
						bool bTitleExtensionWord = false;
						int nTitleExtensionWordPos = -1;
						bool bTitleWildCard = false;
						// The title's own wildcard and period results are discarded; bWildCard for
						// the whole word was already set by the full split.
						if (!this.SplitSearchWord(sFileTitle, ref listSearchWordFile, ref bTitleExtensionWord, ref nTitleExtensionWordPos, ref bTitleWildCard))
						{
							clsLogger.WriteLog(LogLevel.CRITICAL, "ファイル検索文字リスト作成エラー : " + sSearchWord);
							bool result = false;
							return result;
						}
					}
					if (!string.IsNullOrEmpty(sExtension))
					{
						bool bExtExtensionWord = false;
						int nExtExtensionWordPos = -1;
						bool bExtWildCard = false;
						if (!this.SplitSearchWord(sExtension, ref listSearchWordExtension, ref bExtExtensionWord, ref nExtExtensionWordPos, ref bExtWildCard))
						{
							clsLogger.WriteLog(LogLevel.CRITICAL, "ファイル検索文字リスト作成エラー : " + sSearchWord);
							bool result = false;
							return result;
						}
					}
				}
				return true;
			}
			catch (System.Exception ex)
			{
				System.Diagnostics.StackTrace stackTrace = new System.Diagnostics.StackTrace();
				clsLogger.WriteLog(LogLevel.EXCEPTION, string.Concat(new string[]
				{
					"例外エラー : ",
					ex.TargetSite.ToString(),
					" : ",
					ex.ToString(),
					System.Environment.NewLine,
					stackTrace.ToString()
				}));
			}
			bool result2 = false;
			return result2;
		}

		/// <summary>
		/// Splits a word into literal pieces at every '*' or '?' and appends the non-empty pieces
		/// to listSearchWord without clearing it. A period is not a split point: it stays inside
		/// its piece, and its position goes to nExtensionWordPos, where a later period overwrites
		/// an earlier one. Example 'a**b?c.d' gives pieces [a, b, c.d], bWildCard true,
		/// bExtensionWord true and nExtensionWordPos 6.
		/// </summary>
		private bool SplitSearchWord(string sSearchWord, ref System.Collections.Generic.List<string> listSearchWord, ref bool bExtensionWord, ref int nExtensionWordPos, ref bool bWildCard)
		{
			try
			{
				bExtensionWord = false;
				nExtensionWordPos = -1;
				bWildCard = false;
				string sWord = "";
				string sChar = "";
				for (int nPos = 0; nPos < sSearchWord.Length; nPos++)
				{
					// Substring(nPos, 1) takes one UTF-16 code unit, so a surrogate pair is
					// carried into its piece as two separate units.
					sChar = sSearchWord.Substring(nPos, 1);
					bool bSplit = false;
					if (sChar.Equals('*'.ToString()))
					{
						bSplit = true;
						bWildCard = true;
					}
					else
					{
						if (sChar.Equals('?'.ToString()))
						{
							bSplit = true;
							bWildCard = true;
						}
						else
						{
							if (sChar.Equals('.'.ToString()))
							{
								bExtensionWord = true;
								nExtensionWordPos = nPos;
							}
						}
					}
					// Consecutive wildcards produce no empty pieces, because a piece is only added
					// when it has text.
					if (bSplit)
					{
						if (sWord.Length > 0)
						{
							listSearchWord.Add(sWord);
							sWord = "";
						}
					}
					else
					{
						sWord += sChar;
					}
				}
				// Flushes the trailing piece that no wildcard closed.
				if (sWord.Length > 0)
				{
					listSearchWord.Add(sWord);
				}
				return true;
			}
			catch (System.Exception ex)
			{
				System.Diagnostics.StackTrace stackTrace = new System.Diagnostics.StackTrace();
				clsLogger.WriteLog(LogLevel.EXCEPTION, string.Concat(new string[]
				{
					"例外エラー : ",
					ex.TargetSite.ToString(),
					" : ",
					ex.ToString(),
					System.Environment.NewLine,
					stackTrace.ToString()
				}));
			}
			bool result = false;
			return result;
		}

		/// <summary>
		/// Converts the optional query into plain filter values: a per-drive set of folder record
		/// numbers under the target folder, an attribute bit mask, and up to four packed time
		/// bounds with their enable flags. Every output is reset first, so after a false return the
		/// caller holds empty filters. Any target-folder lookup failure returns false before the
		/// attribute and time settings are read.
		/// </summary>
		private bool AnalyzeSearchQueryValue(clsSearchQueryValue searchQueryValue, ref System.Collections.Generic.Dictionary<byte, System.Collections.Generic.SortedSet<int>> dicQuerySearchFolder, ref ushort nQueryFileAttributeFilter, ref bool bQueryUpdateTimeFromFlag, ref uint nUpdateTimeFrom, ref bool bQueryUpdateTimeToFlag, ref uint nUpdateTimeTo, ref bool bCreateTimeFromFlag, ref uint nCreateTimeFrom, ref bool bCreateTimeToFlag, ref uint nCreateTimeTo)
		{
			try
			{
				dicQuerySearchFolder = new System.Collections.Generic.Dictionary<byte, System.Collections.Generic.SortedSet<int>>();
				nQueryFileAttributeFilter = 0;
				bQueryUpdateTimeFromFlag = false;
				nUpdateTimeFrom = 0u;
				bQueryUpdateTimeToFlag = false;
				nUpdateTimeTo = 0u;
				bCreateTimeFromFlag = false;
				nCreateTimeFrom = 0u;
				bCreateTimeToFlag = false;
				nCreateTimeTo = 0u;
				// No query: success with every filter off.
				if (!searchQueryValue.bSearchQuery)
				{
					clsLogger.WriteLog(LogLevel.DEBUG, "検索クエリ－未設定");
					bool result = true;
					return result;
				}
				if (!string.IsNullOrEmpty(searchQueryValue.sSearchFolder))
				{
					// A drive ID of 255 is treated as lookup failure, the same value used below as
					// the unset folderDriveID.
					byte driveID = clsDriveID.GetDriveID(searchQueryValue.sSearchFolder);
					if (driveID == 255)
					{
						clsLogger.WriteLog(LogLevel.ERROR, "検索条件 検索対象フォルダ ドライブID取得エラー : " + searchQueryValue.sSearchFolder);
						bool result = false;
						return result;
					}
					if (!Program.mftDatabase.IsRegistDriveID(driveID))
					{
						clsLogger.WriteLog(LogLevel.ERROR, "検索条件 検索対象フォルダ データベース未登録ドライブIDエラー : " + searchQueryValue.sSearchFolder);
						bool result = false;
						return result;
					}
					byte folderDriveID = 255;
					int mftRecordNo = 0;
					// The folder's record is looked up separately and must land on the same drive
					// as the path's own drive ID; a mismatch fails the query.
					if (!Program.mftDatabase.GetFolderMftRecordNo(searchQueryValue.sSearchFolder, ref folderDriveID, ref mftRecordNo))
					{
						clsLogger.WriteLog(LogLevel.ERROR, "検索条件 検索対象フォルダMFTレコード番号取得エラー : " + searchQueryValue.sSearchFolder);
						bool result = false;
						return result;
					}
					if (folderDriveID != driveID)
					{
						clsLogger.WriteLog(LogLevel.ERROR, string.Concat(new string[]
						{
							"検索条件 検索対象フォルダMFTレコード番号取得 ドライブID不一致エラー : ",
							searchQueryValue.sSearchFolder,
							"  検索対象ドライブID=",
							driveID.ToString(),
							"  検索対象フォルダドライブID=",
							folderDriveID.ToString()
						}));
						bool result = false;
						return result;
					}
					// Fills dicQuerySearchFolder with the folder subtree per drive; the searches
					// use it both to choose which drives to visit and to keep only hits inside
					// these folders.
					if (!Program.mftDatabase.GetAllSubFolderList(driveID, mftRecordNo, ref dicQuerySearchFolder))
					{
						clsLogger.WriteLog(LogLevel.ERROR, "検索条件 検索対象フォルダリスト取得エラー : " + searchQueryValue.sSearchFolder);
						bool result = false;
						return result;
					}
				}
				// Each enabled option sets one bit (1, 2 or 4). The searches require every
				// selected bit to be present, e.g. read-only plus hidden gives mask 0x3.
				if (searchQueryValue.bFileAttrReadOnly)
				{
					nQueryFileAttributeFilter |= 1;
				}
				if (searchQueryValue.bFileAttrHidden)
				{
					nQueryFileAttributeFilter |= 2;
				}
				if (searchQueryValue.bFileAttrSystem)
				{
					nQueryFileAttributeFilter |= 4;
				}
				clsLogger.WriteLog(LogLevel.DEBUG, "検索条件 ファイル属性フィルター=0x" + nQueryFileAttributeFilter.ToString("X"));
				// Dates are packed into uint values by clsShortDateTime; the searches compare them
				// only with < and >, so From and To act as inclusive bounds.
				if (searchQueryValue.bUpdateYmdFromFlag)
				{
					nUpdateTimeFrom = clsShortDateTime.GetShortDateTimeValue(searchQueryValue.dtUpdateTimeFrom);
					bQueryUpdateTimeFromFlag = true;
				}
				if (searchQueryValue.bUpdateYmdToFlag)
				{
					nUpdateTimeTo = clsShortDateTime.GetShortDateTimeValue(searchQueryValue.dtUpdateTimeTo);
					bQueryUpdateTimeToFlag = true;
				}
				if (searchQueryValue.bCreateYmdFromFlag)
				{
					nCreateTimeFrom = clsShortDateTime.GetShortDateTimeValue(searchQueryValue.dtCreateTimeFrom);
					bCreateTimeFromFlag = true;
				}
				if (searchQueryValue.bCreateYmdToFlag)
				{
					nCreateTimeTo = clsShortDateTime.GetShortDateTimeValue(searchQueryValue.dtCreateTimeTo);
					bCreateTimeToFlag = true;
				}
				return true;
			}
			catch (System.Exception ex)
			{
				System.Diagnostics.StackTrace stackTrace = new System.Diagnostics.StackTrace();
				clsLogger.WriteLog(LogLevel.EXCEPTION, string.Concat(new string[]
				{
					"例外エラー : ",
					ex.TargetSite.ToString(),
					" : ",
					ex.ToString(),
					System.Environment.NewLine,
					stackTrace.ToString()
				}));
			}
			bool result2 = false;
			return result2;
		}

		/// <summary>
		/// Trims leading and trailing '*' and '?' code units from a UTF-16 byte range and returns
		/// the inner range through the ref outputs. With a length of zero or less it returns true
		/// and leaves both outputs as the caller set them. Example with offset 0, '*ab?' (8 bytes):
		/// one leading wildcard gives new offset 2, one trailing gives length 8 - 2 - 2 = 4, i.e.
		/// 'ab'. An all-wildcard '**' (4 bytes) gives offset 4 and length 0.
		/// </summary>
		private bool AdjustWildCard(byte[] byteSearchWord, int nSearchWordOffset, int nSearchWordBytes, ref int nSearchWordNewOffset, ref int nSearchWordNewBytes)
		{
			try
			{
				if (nSearchWordBytes <= 0)
				{
					bool result = true;
					return result;
				}
				nSearchWordNewOffset = nSearchWordOffset;
				nSearchWordNewBytes = nSearchWordBytes;
				int nFrontWildCardBytes = 0;
				// Steps two bytes at a time; a code unit counts as a wildcard only when both of
				// its bytes match one of the two stored forms.
				for (int nPos = 0; nPos < nSearchWordBytes; nPos += 2)
				{
					if ((byteSearchWord[nSearchWordOffset + nPos] != this.byteUnicodeWildCardMulti[0] || byteSearchWord[nSearchWordOffset + nPos + 1] != this.byteUnicodeWildCardMulti[1]) && (byteSearchWord[nSearchWordOffset + nPos] != this.byteUnicodeWildCardSingle[0] || byteSearchWord[nSearchWordOffset + nPos + 1] != this.byteUnicodeWildCardSingle[1]))
					{
						break;
					}
					nFrontWildCardBytes += 2;
				}
				nSearchWordNewOffset = nSearchWordOffset + nFrontWildCardBytes;
				int nBackWildCardBytes = 0;
				// The backward scan stops once it reaches the new start, so a wildcard already
				// counted at the front is not counted again from the back.
				for (int nBackPos = nSearchWordBytes - 2; nBackPos > nSearchWordNewOffset; nBackPos -= 2)
				{
					if ((byteSearchWord[nBackPos] != this.byteUnicodeWildCardMulti[0] || byteSearchWord[nBackPos + 1] != this.byteUnicodeWildCardMulti[1]) && (byteSearchWord[nBackPos] != this.byteUnicodeWildCardSingle[0] || byteSearchWord[nBackPos + 1] != this.byteUnicodeWildCardSingle[1]))
					{
						break;
					}
					nBackWildCardBytes += 2;
				}
				nSearchWordNewBytes = nSearchWordBytes - nFrontWildCardBytes - nBackWildCardBytes;
				return true;
			}
			catch (System.Exception ex)
			{
				System.Diagnostics.StackTrace stackTrace = new System.Diagnostics.StackTrace();
				clsLogger.WriteLog(LogLevel.EXCEPTION, string.Concat(new string[]
				{
					"例外エラー : ",
					ex.TargetSite.ToString(),
					" : ",
					ex.ToString(),
					System.Environment.NewLine,
					stackTrace.ToString()
				}));
			}
			bool result2 = false;
			return result2;
		}

		/// <summary>
		/// Splits a UTF-16 byte word at wildcards into fuzzy-converted literal segments, each
		/// paired with the wildcard gap that follows it: -1 when the gap holds any '*', otherwise
		/// the number of '?'. Leading wildcards are dropped because no segment precedes them.
		/// Example with offset 0: 'ab??c*d' gives [ab/2, c/-1, d/0]. Segments whose conversion
		/// yields no bytes are skipped, and an empty final list returns false.
		/// </summary>
		private bool CreateSearchWordList(byte[] byteSearchWord, int nSearchWordOffset, int nSearchWordBytes, ref System.Collections.Generic.List<clsMftSearch.clsSearchWordValue> searchWordList)
		{
			// Scratch output for ConvertFuzzyFileName, reused for every segment; each stored entry
			// copies out exactly nFuzzyBytes of it.
			byte[] byteFuzzyWord = new byte[1024];
			bool result;
			try
			{
				searchWordList = new System.Collections.Generic.List<clsMftSearch.clsSearchWordValue>();
				int nFuzzyBytes = 0;
				// ConvertFuzzyFileName has many ref outputs; only the fuzzy bytes and their length
				// are used here, and the rest are reset before each call and then ignored.
				int nDummy1 = 0;
				int nDummy2 = 0;
				int nDummy3 = 0;
				ushort nDummyUShort = 0;
				short nDummyShort = 0;
				string sDummy = string.Empty;
				int nDummy4 = 0;
				int nDummy5 = 0;
				int nDummy6 = 0;
				int nWildCardCount = 0;
				int nWordOffset = nSearchWordOffset;
				int nWordBytes = 0;
				for (int nPos = 0; nPos < nSearchWordBytes; nPos += 2)
				{
					if (byteSearchWord[nPos] == this.byteUnicodeWildCardMulti[0] && byteSearchWord[nPos + 1] == this.byteUnicodeWildCardMulti[1])
					{
						// '*' overrides any '?' count for the current gap, and a later '?' cannot
						// bring it back from -1.
						nWildCardCount = -1;
					}
					else
					{
						if (byteSearchWord[nPos] == this.byteUnicodeWildCardSingle[0] && byteSearchWord[nPos + 1] == this.byteUnicodeWildCardSingle[1])
						{
							if (nWildCardCount != -1)
							{
								nWildCardCount++;
							}
						}
						else
						{
							// The first literal after a gap closes the previous segment with that
							// gap's count and starts a new segment at this position.
							if (nWildCardCount != 0)
							{
								if (nWordBytes > 0)
								{
									nFuzzyBytes = 0;
									nDummy1 = 0;
									nDummy2 = 0;
									nDummy3 = 0;
									nDummyUShort = 0;
									nDummyShort = 0;
									sDummy = string.Empty;
									nDummy4 = 0;
									nDummy5 = 0;
									nDummy6 = 0;
									if (!Program.mftDatabase.ConvertFuzzyFileName(byteSearchWord, nWordOffset, nWordBytes, false, 0, ref byteFuzzyWord, ref nFuzzyBytes, ref nDummy1, ref nDummy2, ref nDummy3, ref nDummyUShort, ref nDummyShort, ref sDummy, ref nDummy4, ref nDummy5, ref nDummy6))
									{
										clsLogger.WriteLog(LogLevel.CRITICAL, "あいまい検索ファイル名取得エラー");
										result = false;
										return result;
									}
									if (nFuzzyBytes > 0)
									{
										clsMftSearch.clsSearchWordValue searchWordValue = new clsMftSearch.clsSearchWordValue();
										searchWordValue.byteSearchWord = new byte[nFuzzyBytes];
										System.Array.Copy(byteFuzzyWord, 0, searchWordValue.byteSearchWord, 0, nFuzzyBytes);
										searchWordValue.nWildCardCount = nWildCardCount;
										searchWordList.Add(searchWordValue);
									}
								}
								nWordOffset = nPos;
								nWordBytes = 2;
								nWildCardCount = 0;
							}
							else
							{
								// A literal with no pending gap lengthens the current segment.
								nWordBytes += 2;
							}
						}
					}
				}
				// The last segment takes whatever trailing wildcards followed it, or 0.
				if (nWordBytes > 0)
				{
					nFuzzyBytes = 0;
					nDummy1 = 0;
					nDummy2 = 0;
					nDummy3 = 0;
					nDummyUShort = 0;
					nDummyShort = 0;
					sDummy = string.Empty;
					nDummy4 = 0;
					nDummy5 = 0;
					nDummy6 = 0;
					if (!Program.mftDatabase.ConvertFuzzyFileName(byteSearchWord, nWordOffset, nWordBytes, false, 0, ref byteFuzzyWord, ref nFuzzyBytes, ref nDummy1, ref nDummy2, ref nDummy3, ref nDummyUShort, ref nDummyShort, ref sDummy, ref nDummy4, ref nDummy5, ref nDummy6))
					{
						clsLogger.WriteLog(LogLevel.CRITICAL, "あいまい検索ファイル名取得エラー");
						result = false;
						return result;
					}
					if (nFuzzyBytes > 0)
					{
						clsMftSearch.clsSearchWordValue lastSearchWordValue = new clsMftSearch.clsSearchWordValue();
						lastSearchWordValue.byteSearchWord = new byte[nFuzzyBytes];
						Array.Copy(byteFuzzyWord, 0, lastSearchWordValue.byteSearchWord, 0, nFuzzyBytes);
						lastSearchWordValue.nWildCardCount = nWildCardCount;
						searchWordList.Add(lastSearchWordValue);
					}
				}
				if (searchWordList.Count <= 0)
				{
					clsLogger.WriteLog(LogLevel.CRITICAL, "検索語句未登録エラー");
					result = false;
					return result;
				}
				return true;
			}
			catch (System.Exception ex)
			{
				System.Diagnostics.StackTrace stackTrace = new System.Diagnostics.StackTrace();
				clsLogger.WriteLog(LogLevel.EXCEPTION, string.Concat(new string[]
				{
					"例外エラー : ",
					ex.TargetSite.ToString(),
					" : ",
					ex.ToString(),
					System.Environment.NewLine,
					stackTrace.ToString()
				}));
				result = false;
			}
			finally
			{
				byteFuzzyWord = null;
			}
			return result;
		}

		/// <summary>
		/// Builds a regular expression over hex text. Each literal run is fuzzy-converted and
		/// written as hex; '*' becomes '.*' and '?' becomes '....', four hex digits or two bytes.
		/// With bWildCard the pattern is anchored with ^ and $ so the whole name must match;
		/// without it the pattern is a plain hex substring. Example: 'ab*c' gives
		/// ^hex(ab).*hex(c)$. Returns "" on empty input or on any conversion failure.
		/// </summary>
		private string ConvertHexSearchFuzzyWord(string sSearchWord, bool bWildCard)
		{
			byte[] byteFuzzyWord = new byte[1024];
			string result;
			try
			{
				if (string.IsNullOrEmpty(sSearchWord))
				{
					result = "";
				}
				else
				{
					int nFuzzyBytes = 0;
					int nDummy1 = 0;
					int nDummy2 = 0;
					int nDummy3 = 0;
					ushort nDummyUShort = 0;
					short nDummyShort = 0;
					string sDummy = string.Empty;
					int nDummy4 = 0;
					int nDummy5 = 0;
					int nDummy6 = 0;
					string sHexString = "";
					string sChar = "";
					string sWord = "";
					for (int nPos = 0; nPos < sSearchWord.Length; nPos++)
					{
						sChar = sSearchWord.Substring(nPos, 1);
						if (sChar.Equals('*'.ToString()) || sChar.Equals('?'.ToString()))
						{
							if (!string.IsNullOrEmpty(sWord))
							{
								byte[] byteWord = System.Text.Encoding.Unicode.GetBytes(sWord);
								if (!Program.mftDatabase.ConvertFuzzyFileName(byteWord, 0, byteWord.Length, false, 0, ref byteFuzzyWord, ref nFuzzyBytes, ref nDummy1, ref nDummy2, ref nDummy3, ref nDummyUShort, ref nDummyShort, ref sDummy, ref nDummy4, ref nDummy5, ref nDummy6))
								{
									clsLogger.WriteLog(LogLevel.CRITICAL, "16進数あいまい検索ファイル名文字列変換 : あいまい検索ファイル名取得エラー " + sWord);
									result = "";
									return result;
								}
								// Only nFuzzyBytes of the 1024-byte scratch buffer are turned into
								// hex.
								sHexString += clsByteControl.BytesToHexString(byteFuzzyWord, 0L, nFuzzyBytes);
								sWord = "";
							}
							if (sChar.Equals('*'.ToString()))
							{
								sHexString += ".*";
							}
							else
							{
								if (sChar.Equals('?'.ToString()))
								{
									sHexString += "....";
								}
							}
						}
						else
						{
							sWord += sChar;
						}
					}
					if (!string.IsNullOrEmpty(sWord))
					{
						byte[] byteWord = System.Text.Encoding.Unicode.GetBytes(sWord);
						if (!Program.mftDatabase.ConvertFuzzyFileName(byteWord, 0, byteWord.Length, false, 0, ref byteFuzzyWord, ref nFuzzyBytes, ref nDummy1, ref nDummy2, ref nDummy3, ref nDummyUShort, ref nDummyShort, ref sDummy, ref nDummy4, ref nDummy5, ref nDummy6))
						{
							clsLogger.WriteLog(LogLevel.CRITICAL, "16進数あいまい検索ファイル名文字列変換 : あいまい検索ファイル名取得エラー " + sWord);
							result = "";
							return result;
						}
						sHexString += clsByteControl.BytesToHexString(byteFuzzyWord, 0L, nFuzzyBytes);
					}
					if (bWildCard)
					{
						result = "^" + sHexString + "$";
					}
					else
					{
						result = sHexString;
					}
				}
			}
			catch (System.Exception ex)
			{
				System.Diagnostics.StackTrace stackTrace = new System.Diagnostics.StackTrace();
				clsLogger.WriteLog(LogLevel.EXCEPTION, string.Concat(new string[]
				{
					"例外エラー : ",
					ex.TargetSite.ToString(),
					" : ",
					ex.ToString(),
					System.Environment.NewLine,
					stackTrace.ToString()
				}));
				result = "";
			}
			finally
			{
				byteFuzzyWord = null;
			}
			return result;
		}

		/// <summary>
		/// Resolves ignore paths to record numbers grouped by drive and adds them to the caller's
		/// dictionary, creating the dictionary or a drive's set on first use. Null or empty input
		/// returns true with the dictionary unchanged. Paths not found in the database are logged
		/// and skipped.
		/// </summary>
		private bool GetIgnoreFolderMftRecordNoList(string[] sIgnoreFolderList, ref System.Collections.Generic.Dictionary<byte, System.Collections.Generic.SortedSet<int>> listIgnoreFolderMftRecordNo)
		{
			bool result;
			try
			{
				if (sIgnoreFolderList == null)
				{
					result = true;
				}
				else
				{
					if (sIgnoreFolderList.Length == 0)
					{
						result = true;
					}
					else
					{
						foreach (string sIgnoreFolder in sIgnoreFolderList)
						{
							byte driveID = 0;
							int mftRecordNo = 0;
							if (!Program.mftDatabase.GetFolderMftRecordNo(sIgnoreFolder, ref driveID, ref mftRecordNo))
							{
								clsLogger.WriteLog(LogLevel.DEBUG, "対象外フォルダパスのドライブID／MFTレコード番号未登録 : " + sIgnoreFolder);
							}
							else
							{
								clsLogger.WriteLog(LogLevel.DEBUG, string.Concat(new string[]
								{
									"対象外フォルダパス : ",
									sIgnoreFolder,
									"  ドライブID=",
									driveID.ToString(),
									"  MFTレコード番号=",
									mftRecordNo.ToString()
								}));
								// Record numbers of 5 or less are never added, so an ignore entry
								// that resolves to one of them filters nothing.
								if (mftRecordNo > 5)
								{
									if (listIgnoreFolderMftRecordNo == null)
									{
										listIgnoreFolderMftRecordNo = new System.Collections.Generic.Dictionary<byte, System.Collections.Generic.SortedSet<int>>();
									}
									if (!listIgnoreFolderMftRecordNo.ContainsKey(driveID))
									{
										listIgnoreFolderMftRecordNo.Add(driveID, new System.Collections.Generic.SortedSet<int>());
									}
									listIgnoreFolderMftRecordNo[driveID].Add(mftRecordNo);
								}
							}
						}
						result = true;
					}
				}
			}
			catch (System.Exception ex)
			{
				System.Diagnostics.StackTrace stackTrace = new System.Diagnostics.StackTrace();
				clsLogger.WriteLog(LogLevel.EXCEPTION, string.Concat(new string[]
				{
					"例外エラー : ",
					ex.TargetSite.ToString(),
					" : ",
					ex.ToString(),
					System.Environment.NewLine,
					stackTrace.ToString()
				}));
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Finds folder records matching the folder words on each registered drive, filters them,
		/// sorts them across drives and serialises them into byteSearchFolderResult. Returns the
		/// number of matched records before sorting, 0 when none matched (no buffer is written), or
		/// -1 on error or cancellation. Filters run in order: word index intersection, ignore list,
		/// target folder, attributes and times, then the hex regex on fuzzy names. Each step sees
		/// only what the earlier ones kept.
		/// </summary>
		private int SearchMftDatabaseFolder(System.Collections.Generic.List<string> listSearchWordFolder, string sSearchHexString, bool bWildCard, SEARCH_SORT_COLUMN_TYPE searchSortColumnType, bool bSortOrderAsc, System.Collections.Generic.Dictionary<byte, System.Collections.Generic.SortedSet<int>> dicQuerySearchFolder, ushort nQueryFileAttributeFilter, bool bQueryUpdateTimeFromFlag, uint nQueryUpdateTimeFrom, bool bQueryUpdateTimeToFlag, uint nQueryUpdateTimeTo, bool bQueryCreateTimeFromFlag, uint nQueryCreateTimeFrom, bool bQueryCreateTimeToFlag, uint nQueryCreateTimeTo, bool bQueryCreateTimeOrFlag, long nSearchSeqNo, bool bComplate, ref System.Collections.Generic.Dictionary<byte, System.Collections.Generic.HashSet<int>> hashSetSentParentFolder, ref byte[] byteSearchFolderResult, ref int nSearchFolderResultBytes, ref System.Collections.Generic.Dictionary<byte, System.Collections.Generic.SortedSet<int>> listIgnoreFolderMftRecordNo, ref System.Collections.Generic.Dictionary<byte, System.Collections.Generic.SortedSet<int>> listResultContainFolder, ref System.Collections.Generic.Dictionary<byte, System.Collections.Generic.SortedSet<int>> listResultIgnoreFolder, ref CancellationTokenSource ctsSearchCancel)
		{
			byte[] byteFuzzyWord = new byte[1024];
			int result;
			try
			{
				nSearchFolderResultBytes = 0;
				int nTotalCount = 0;
				System.Collections.Generic.Dictionary<byte, System.Collections.Generic.SortedSet<int>> dicFolderMftRecordNoList = new System.Collections.Generic.Dictionary<byte, System.Collections.Generic.SortedSet<int>>();
				// Drives come from the database; cancellation is checked once per drive.
				foreach (byte driveID in Program.mftDatabase.IteratorDriveID())
				{
					if (ctsSearchCancel.Token.IsCancellationRequested)
					{
						result = -1;
						return result;
					}
					// With a target folder, drives outside its subtree are skipped entirely; this
					// also guarantees that dicQuerySearchFolder[driveID] exists for the
					// target-folder filter below.
					if (dicQuerySearchFolder.Count > 0)
					{
						if (!dicQuerySearchFolder.ContainsKey(driveID))
						{
							clsLogger.WriteLog(LogLevel.DEBUG, "MFTデータベース フォルダ検索 : 検索条件 検索対象フォルダ以外 : ドライブID=" + driveID.ToString());
							continue;
						}
					}
					clsLogger.WriteLog(LogLevel.DEBUG, "MFTデータベース フォルダMFTレコード番号抽出開始 : " + clsDriveID.GetDriveLetter(driveID));
					System.Collections.Generic.SortedSet<int> folderList = new System.Collections.Generic.SortedSet<int>();
					System.Collections.Generic.SortedSet<int> extractList = null;
					// No folder words: start from every folder on the drive except record 5.
					if (listSearchWordFolder == null || listSearchWordFolder.Count <= 0)
					{
						if (!Program.mftDatabase.GetAllFolderMftRecordNoList(driveID, ref folderList))
						{
							clsLogger.WriteLog(LogLevel.CRITICAL, "全フォルダMFTレコード番号取得エラー : " + clsDriveID.GetDriveLetter(driveID));
						}
						if (folderList.Contains(5))
						{
							folderList.Remove(5);
						}
					}
					else
					{
						int nFuzzyBytes = 0;
						int nDummy1 = 0;
						int nDummy2 = 0;
						int nDummy3 = 0;
						ushort nDummyUShort = 0;
						short nDummyShort = 0;
						string sDummy = string.Empty;
						int nDummy4 = 0;
						int nDummy5 = 0;
						int nDummy6 = 0;
						// Each word narrows the set: the first word's hits seed folderList and
						// later words intersect it, so a folder must match every word. Example:
						// hits {3, 7, 9} then {7, 9, 12} leave {7, 9}.
						foreach (string sWord in listSearchWordFolder)
						{
							byte[] byteWord = System.Text.Encoding.Unicode.GetBytes(sWord);
							if (!Program.mftDatabase.ConvertFuzzyFileName(byteWord, 0, byteWord.Length, false, 0, ref byteFuzzyWord, ref nFuzzyBytes, ref nDummy1, ref nDummy2, ref nDummy3, ref nDummyUShort, ref nDummyShort, ref sDummy, ref nDummy4, ref nDummy5, ref nDummy6))
							{
								clsLogger.WriteLog(LogLevel.CRITICAL, "MFTデータベース フォルダ検索 : あいまい検索ファイル名取得エラー " + sWord);
								result = -1;
								return result;
							}
							// extractList is reused across words and drives and is cleared only
							// after its contents have been merged into folderList.
							if (!Program.mftDatabase.ExtractFolderMftRecordNoList(driveID, byteFuzzyWord, nFuzzyBytes, ref extractList))
							{
								clsLogger.WriteLog(LogLevel.CRITICAL, "MFTデータベース フォルダ検索エラー : " + clsDriveID.GetDriveLetter(driveID));
								break;
							}
							// The loop ends at the first word whose lookup fails or returns
							// nothing, and also when the intersection becomes empty.
							if (extractList == null || extractList.Count <= 0)
							{
								break;
							}
							clsLogger.WriteLog(LogLevel.DEBUG, "MFTデータベース フォルダMFTレコード番号抽出結果 : " + extractList.Count + "件");
							clsLogger.WriteLog(LogLevel.DEBUG, "MFTデータベース フォルダMFTレコード番号抽出結果結合 : 結合前=" + folderList.Count + "件");
							if (folderList.Count <= 0)
							{
								folderList.UnionWith(extractList);
							}
							else
							{
								folderList.IntersectWith(extractList);
								if (folderList.Count <= 0)
								{
									clsLogger.WriteLog(LogLevel.DEBUG, "MFTデータベース フォルダMFTレコード番号抽出結果結合 : 結合0件（合致フォルダ名なし）");
									break;
								}
							}
							clsLogger.WriteLog(LogLevel.DEBUG, "MFTデータベース フォルダMFTレコード番号抽出結果結合 : 結合後=" + folderList.Count + "件");
							extractList.Clear();
						}
					}
					clsLogger.WriteLog(LogLevel.DEBUG, string.Concat(new string[]
					{
						"MFTデータベース フォルダMFTレコード番号抽出完了 : ",
						clsDriveID.GetDriveLetter(driveID),
						"  ",
						folderList.Count.ToString(),
						"件"
					}));
					if (folderList != null && folderList.Count > 0)
					{
						clsLogger.WriteLog(LogLevel.DEBUG, "対象外フォルダ判定開始 : " + folderList.Count + "件");
						// Removals are collected in a separate set because a SortedSet cannot be
						// modified while it is being enumerated.
						System.Collections.Generic.SortedSet<int> ignoreList = new System.Collections.Generic.SortedSet<int>();
						foreach (int mftRecordNo in folderList)
						{
							// ContainIgnoreFolder receives the shared caches by ref, so
							// classifications made here are reused by later calls and by the other
							// search.
							if (Program.mftDatabase.ContainIgnoreFolder(driveID, mftRecordNo, listIgnoreFolderMftRecordNo, ref listResultContainFolder, ref listResultIgnoreFolder))
							{
								ignoreList.Add(mftRecordNo);
								clsLogger.WriteLog(LogLevel.DEBUG, string.Concat(new string[]
								{
									"抽出フォルダから対象外となったフォルダ : ",
									clsDriveID.GetDriveLetter(driveID),
									" ",
									mftRecordNo.ToString(),
									" : ",
									Program.mftDatabase.GetFolderPath(driveID, mftRecordNo)
								}));
							}
						}
						if (ignoreList.Count > 0)
						{
							folderList.ExceptWith(ignoreList);
							ignoreList.Clear();
						}
						ignoreList = null;
						clsLogger.WriteLog(LogLevel.DEBUG, "対象外フォルダ判定完了");
					}
					// Keeps only folders inside the target subtree; the drive key is known to
					// exist because non-target drives were skipped above.
					if (dicQuerySearchFolder.Count > 0)
					{
						clsLogger.WriteLog(LogLevel.DEBUG, "検索条件 検索対象フォルダ判定開始 : " + dicQuerySearchFolder[driveID].Count + "件");
						System.Collections.Generic.SortedSet<int> outOfFolderList = new System.Collections.Generic.SortedSet<int>();
						foreach (int mftRecordNo in folderList)
						{
							if (!dicQuerySearchFolder[driveID].Contains(mftRecordNo))
							{
								outOfFolderList.Add(mftRecordNo);
								clsLogger.WriteLog(LogLevel.DEBUG, "検索対象フォルダ以外 : " + clsDriveID.GetDriveLetter(driveID) + " " + mftRecordNo.ToString() + " : " + Program.mftDatabase.GetFolderPath(driveID, mftRecordNo));
							}
						}
						if (outOfFolderList.Count > 0)
						{
							folderList.ExceptWith(outOfFolderList);
							outOfFolderList.Clear();
						}
						outOfFolderList = null;
						clsLogger.WriteLog(LogLevel.DEBUG, "検索条件 検索対象フォルダ判定完了");
					}
					// Attribute and time filtering is skipped entirely when no such condition is
					// set, which avoids one database lookup per folder.
					if (nQueryFileAttributeFilter != 0 || bQueryUpdateTimeFromFlag || bQueryUpdateTimeToFlag || bQueryCreateTimeFromFlag || bQueryCreateTimeToFlag)
					{
						clsLogger.WriteLog(LogLevel.DEBUG, "検索条件 ファイル属性／更新日時／作成日時 判定開始");
						System.Collections.Generic.SortedSet<int> excludeList = new System.Collections.Generic.SortedSet<int>();
						ushort nAttribute = 0;
						uint nUpdateTime = 0u;
						uint nCreateTime = 0u;
						foreach (int mftRecordNo in folderList)
						{
							bool bExclude = false;
							// The out order is attribute, create time, update time. A folder whose
							// values cannot be read is excluded.
							if (!Program.mftDatabase.GetFolderAttribute(driveID, mftRecordNo, ref nAttribute, ref nCreateTime, ref nUpdateTime))
							{
								clsLogger.WriteLog(LogLevel.DEBUG, "ファイル属性／更新日時／作成日時取得エラー : " + clsDriveID.GetDriveLetter(driveID) + " " + mftRecordNo.ToString());
								bExclude = true;
							}
							// Every selected bit must be set: with mask 0x3, an attribute of 0x2
							// gives 0x2 & 0x3 = 0x2, not 0x3, so the folder is excluded.
							if (nQueryFileAttributeFilter != 0 && !bExclude && (nAttribute & nQueryFileAttributeFilter) != nQueryFileAttributeFilter)
							{
								bExclude = true;
								clsLogger.WriteLog(LogLevel.DEBUG, string.Concat(new string[]
								{
									"ファイル属性不一致フォルダ : ",
									clsDriveID.GetDriveLetter(driveID),
									" ",
									mftRecordNo.ToString(),
									" : 属性=0x",
									nAttribute.ToString("X")
								}));
							}
							if (!bExclude)
							{
								bool bUpdateTimeOut = false;
								// Bounds are inclusive: a time equal to From or To is kept.
								if (bQueryUpdateTimeFromFlag && nQueryUpdateTimeFrom > nUpdateTime)
								{
									bUpdateTimeOut = true;
									clsLogger.WriteLog(LogLevel.DEBUG, string.Concat(new string[]
									{
										"更新日時開始以前 : ",
										clsDriveID.GetDriveLetter(driveID),
										" ",
										mftRecordNo.ToString(),
										" : 更新日時=",
										clsShortDateTime.GetDateTime(nUpdateTime).ToString()
									}));
								}
								if (bQueryUpdateTimeToFlag && nQueryUpdateTimeTo < nUpdateTime)
								{
									bUpdateTimeOut = true;
									clsLogger.WriteLog(LogLevel.DEBUG, string.Concat(new string[]
									{
										"更新日時終了以降 : ",
										clsDriveID.GetDriveLetter(driveID),
										" ",
										mftRecordNo.ToString(),
										" : 更新日時=",
										clsShortDateTime.GetDateTime(nUpdateTime).ToString()
									}));
								}
								bool bCreateTimeOut = false;
								if (bQueryCreateTimeFromFlag && nQueryCreateTimeFrom > nCreateTime)
								{
									bCreateTimeOut = true;
									clsLogger.WriteLog(LogLevel.DEBUG, string.Concat(new string[]
									{
										"作成日時開始以前 : ",
										clsDriveID.GetDriveLetter(driveID),
										" ",
										mftRecordNo.ToString(),
										" : 作成日時=",
										clsShortDateTime.GetDateTime(nCreateTime).ToString()
									}));
								}
								if (bQueryCreateTimeToFlag && nQueryCreateTimeTo < nCreateTime)
								{
									bCreateTimeOut = true;
									clsLogger.WriteLog(LogLevel.DEBUG, string.Concat(new string[]
									{
										"作成日時終了以降 : ",
										clsDriveID.GetDriveLetter(driveID),
										" ",
										mftRecordNo.ToString(),
										" : 作成日時=",
										clsShortDateTime.GetDateTime(nCreateTime).ToString()
									}));
								}
								// With both an update range and a create range,
								// bQueryCreateTimeOrFlag excludes a folder only when both are out
								// of range; otherwise either one being out excludes it. Example:
								// update in range and create out of range is kept with the OR flag
								// and excluded without it. With only one kind of range, being
								// outside it excludes.
								bool bBothTimeQuery = false;
								if (bQueryUpdateTimeFromFlag || bQueryUpdateTimeToFlag)
								{
									if (bQueryCreateTimeFromFlag || bQueryCreateTimeToFlag)
									{
										bBothTimeQuery = true;
										if (bQueryCreateTimeOrFlag)
										{
											if (bUpdateTimeOut)
											{
												if (bCreateTimeOut)
												{
													bExclude = true;
												}
											}
										}
										else
										{
											if (bUpdateTimeOut || bCreateTimeOut)
											{
												bExclude = true;
											}
										}
									}
								}
								if (!bBothTimeQuery)
								{
									if (bUpdateTimeOut || bCreateTimeOut)
									{
										bExclude = true;
									}
								}
							}
							if (bExclude)
							{
								excludeList.Add(mftRecordNo);
							}
						}
						if (excludeList.Count > 0)
						{
							folderList.ExceptWith(excludeList);
							excludeList.Clear();
						}
						excludeList = null;
						clsLogger.WriteLog(LogLevel.DEBUG, "検索条件 ファイル属性／更新日時／作成日時 判定完了");
					}
					// The hex regex check runs only for a wildcard search or when the first folder
					// word has at least three characters; otherwise the index hits are kept as
					// they are.
					if (folderList != null && folderList.Count > 0 && listSearchWordFolder != null && listSearchWordFolder.Count > 0 && (bWildCard || listSearchWordFolder[0].Length >= 3))
					{
						clsLogger.WriteLog(LogLevel.DEBUG, "あいまい検索フォルダ名判定開始 : " + folderList.Count + "件");
						// Compiled once per drive and applied to the hex text of each folder's
						// fuzzy name; a folder whose fuzzy name cannot be read is dropped.
						System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(sSearchHexString, System.Text.RegularExpressions.RegexOptions.Compiled);
						System.Collections.Generic.SortedSet<int> matchList = new System.Collections.Generic.SortedSet<int>();
						byte[] byteFuzzyFolderName = null;
						int nFuzzyFolderNameBytes = 0;
						foreach (int mftRecordNo in folderList)
						{
							if (Program.mftDatabase.GetFuzzyFolderName(driveID, mftRecordNo, ref byteFuzzyFolderName, ref nFuzzyFolderNameBytes) && regex.IsMatch(clsByteControl.BytesToHexString(byteFuzzyFolderName, 0L, nFuzzyFolderNameBytes)))
							{
								matchList.Add(mftRecordNo);
							}
						}
						// A new set is built and swapped in because folderList was being
						// enumerated while matches were collected.
						folderList = matchList;
						clsLogger.WriteLog(LogLevel.DEBUG, "あいまい検索フォルダ名判定完了");
					}
					if (folderList == null || folderList.Count <= 0)
					{
						clsLogger.WriteLog(LogLevel.DEBUG, "MFTデータベース ドライブ内合致フォルダ名無し : " + clsDriveID.GetDriveLetter(driveID));
					}
					else
					{
						// Only drives with hits are added, so MatchSortFolderList never receives
						// an empty set.
						dicFolderMftRecordNoList.Add(driveID, folderList);
						nTotalCount += folderList.Count;
					}
				}
				clsLogger.WriteLog(LogLevel.DEBUG, "MFTデータベース フォルダMFTレコード番号抽出結果 : " + nTotalCount + "件");
				// No hits: returns 0 without writing a buffer, so nSearchFolderResultBytes stays
				// 0.
				if (nTotalCount <= 0)
				{
					clsLogger.WriteLog(LogLevel.INFORMATION, "フォルダ検索結果 : 0件");
					result = 0;
				}
				else
				{
					// Cancellation is checked again before sorting, before building paths, before
					// writing and after writing. Any of these returns -1 with the byte count still
					// 0.
					if (ctsSearchCancel.Token.IsCancellationRequested)
					{
						result = -1;
					}
					else
					{
						clsLogger.WriteLog(LogLevel.DEBUG, "ソート済フォルダ情報リスト作成開始");
						clsDataFormat.clsSearchResultDataFolderInfoValue[] folderInfoList = null;
						// Merges every drive's record numbers into one info array ordered by the
						// chosen column and direction; a negative count signals failure.
						int nFolderInfoCount = Program.mftDatabase.MatchSortFolderList(dicFolderMftRecordNoList, searchSortColumnType, bSortOrderAsc, ref folderInfoList);
						if (nFolderInfoCount < 0)
						{
							clsLogger.WriteLog(LogLevel.CRITICAL, "ソート済フォルダ情報リスト作成エラー");
							result = -1;
						}
						else
						{
							clsLogger.WriteLog(LogLevel.DEBUG, "ソート済フォルダ情報リスト作成完了");
							if (ctsSearchCancel.Token.IsCancellationRequested)
							{
								result = -1;
							}
							else
							{
								System.Collections.Generic.List<clsDataFormat.clsSearchResultDataFolderPathValue> folderPathList = new System.Collections.Generic.List<clsDataFormat.clsSearchResultDataFolderPathValue>();
								if (nFolderInfoCount > 0)
								{
									clsLogger.WriteLog(LogLevel.DEBUG, "フォルダパスリスト作成／送信済み親フォルダリスト追加開始 : " + nFolderInfoCount.ToString() + "件");
									// For each result in sorted order, its parent folder path is
									// queued once. A parent already in hashSetSentParentFolder,
									// whether added by this loop or by the search that ran first,
									// is not sent again. The loop ends at the first null entry or
									// empty folder name.
									for (int i = 0; i < nFolderInfoCount; i++)
									{
										if (folderInfoList[i] == null)
										{
											break;
										}
										if (string.IsNullOrEmpty(folderInfoList[i].sFolderName))
										{
											break;
										}
										if (!hashSetSentParentFolder.ContainsKey(folderInfoList[i].byteDriveID) || !hashSetSentParentFolder[folderInfoList[i].byteDriveID].Contains(folderInfoList[i].nParentMftRecordNo))
										{
											clsDataFormat.clsSearchResultDataFolderPathValue folderPathValue = new clsDataFormat.clsSearchResultDataFolderPathValue();
											folderPathValue.byteDriveID = folderInfoList[i].byteDriveID;
											folderPathValue.nMftRecordNo = folderInfoList[i].nParentMftRecordNo;
											folderPathValue.sFolderPath = Program.mftDatabase.GetFolderPath(folderPathValue.byteDriveID, folderPathValue.nMftRecordNo);
											// A parent whose path cannot be found is logged and
											// not recorded as sent, so a later result with the
											// same parent tries again.
											if (string.IsNullOrEmpty(folderPathValue.sFolderPath))
											{
												clsLogger.WriteLog(LogLevel.ERROR, "親フォルダパス取得エラー : " + folderInfoList[i].nMftRecordNo.ToString());
											}
											else
											{
												folderPathList.Add(folderPathValue);
												if (hashSetSentParentFolder == null)
												{
													hashSetSentParentFolder = new System.Collections.Generic.Dictionary<byte, System.Collections.Generic.HashSet<int>>();
												}
												if (!hashSetSentParentFolder.ContainsKey(folderPathValue.byteDriveID))
												{
													hashSetSentParentFolder.Add(folderPathValue.byteDriveID, new System.Collections.Generic.HashSet<int>());
												}
												hashSetSentParentFolder[folderPathValue.byteDriveID].Add(folderPathValue.nMftRecordNo);
											}
										}
									}
									clsLogger.WriteLog(LogLevel.DEBUG, "フォルダパスリスト作成／送信済み親フォルダリスト追加完了");
								}
								if (ctsSearchCancel.Token.IsCancellationRequested)
								{
									result = -1;
								}
								else
								{
									clsLogger.WriteLog(LogLevel.DEBUG, "検索結果応答メッセージ作成開始");
									// The folder buffer carries parent paths and folder infos,
									// with the file arguments null and 0; bComplate marks whether
									// this is the last buffer of the search.
									int nWriteBytes = clsDataFormat.WriteSearchResultBuf(nSearchSeqNo, bComplate, folderPathList, folderInfoList, nFolderInfoCount, null, null, 0, ref byteSearchFolderResult);
									// A write of zero or fewer bytes leaves the byte count at 0
									// while the match count is still returned.
									if (nWriteBytes > 0)
									{
										if (ctsSearchCancel.Token.IsCancellationRequested)
										{
											result = -1;
											return result;
										}
										nSearchFolderResultBytes = nWriteBytes;
									}
									clsLogger.WriteLog(LogLevel.DEBUG, "検索結果応答メッセージ作成完了 : フォルダ検索結果バッファ=" + nSearchFolderResultBytes.ToString() + "バイト");
									clsLogger.WriteLog(LogLevel.INFORMATION, "フォルダ検索結果 : " + nTotalCount + "件");
									clsLogger.WriteLog(LogLevel.DEBUG, "ガベージコレクション実行（フォルダ検索完了） メモリ使用量:" + string.Format("{0:#,0}", System.GC.GetTotalMemory(false)) + "→" + string.Format("{0:#,0}", System.GC.GetTotalMemory(true)) + " byte");
									// The returned count is nTotalCount, the matched records
									// before sorting, not nFolderInfoCount.
									result = nTotalCount;
								}
							}
						}
					}
				}
			}
			catch (System.Exception ex)
			{
				System.Diagnostics.StackTrace stackTrace = new System.Diagnostics.StackTrace();
				clsLogger.WriteLog(LogLevel.EXCEPTION, string.Concat(new string[]
				{
					"例外エラー : ",
					ex.TargetSite.ToString(),
					" : ",
					ex.ToString(),
					System.Environment.NewLine,
					stackTrace.ToString()
				}));
				result = -1;
			}
			finally
			{
				byteFuzzyWord = null;
			}
			return result;
		}

		/// <summary>
		/// Finds file records on each registered drive by title words and extension, then hands the
		/// per-drive candidate sets to MatchFileNameSortList for ignore checks, query filters,
		/// regex matching and sorting, and writes the outcome into byteSearchFileResult. Returns
		/// the candidate count; 0 when there are none or the extension lookup fails; or -1 on error
		/// or cancellation. Also lowers nSendDetailCount by the candidate count.
		/// </summary>
		private int SearchMftDatabaseFile(System.Collections.Generic.List<string> listSearchWordFile, System.Collections.Generic.List<string> listSearchWordExtension, string sHexSearchFuzzyWord, string sHexSearchFuzzyExtension, bool bExtensionWord, bool bWildCard, SEARCH_SORT_COLUMN_TYPE searchSortColumnType, bool bSortOrderAsc, System.Collections.Generic.Dictionary<byte, System.Collections.Generic.SortedSet<int>> dicQuerySearchFolder, ushort nQueryFileAttributeFilter, bool bQueryFileSizeMinFlag, long nQueryFileSizeMin, bool bQueryFileSizeMaxFlag, long nQueryFileSizeMax, bool bQueryUpdateTimeFromFlag, uint nQueryUpdateTimeFrom, bool bQueryUpdateTimeToFlag, uint nQueryUpdateTimeTo, bool bQueryCreateTimeFromFlag, uint nQueryCreateTimeFrom, bool bQueryCreateTimeToFlag, uint nQueryCreateTimeTo, bool bQueryCreateTimeOrFlag, long nSearchSeqNo, bool bComplate, ref int nSendDetailCount, ref System.Collections.Generic.Dictionary<byte, System.Collections.Generic.HashSet<int>> hashSetSentParentFolder, ref byte[] byteSearchFileResult, ref int nSearchFileResultBytes, ref System.Collections.Generic.Dictionary<byte, System.Collections.Generic.SortedSet<int>> listIgnoreFolderMftRecordNo, ref System.Collections.Generic.Dictionary<byte, System.Collections.Generic.SortedSet<int>> listResultContainFolder, ref System.Collections.Generic.Dictionary<byte, System.Collections.Generic.SortedSet<int>> listResultIgnoreFolder, ref CancellationTokenSource ctsSearchCancel)
		{
			byte[] byteSearchWordHex = new byte[1024];
			int result;
			try
			{
				clsLogger.WriteLog(LogLevel.DEBUG, "MFTデータベース ファイル検索開始");
				nSearchFileResultBytes = 0;
				int nTotalCount = 0;
				System.Collections.Generic.Dictionary<byte, System.Collections.Generic.SortedSet<int>> dicFileMftRecordNoList = new System.Collections.Generic.Dictionary<byte, System.Collections.Generic.SortedSet<int>>();
				foreach (byte driveID in Program.mftDatabase.IteratorDriveID())
				{
					if (dicQuerySearchFolder.Count > 0)
					{
						if (!dicQuerySearchFolder.ContainsKey(driveID))
						{
							clsLogger.WriteLog(LogLevel.DEBUG, "MFTデータベース ファイル検索 : 検索条件 検索対象フォルダ以外 : ドライブID=" + driveID.ToString());
							continue;
						}
					}
					System.Collections.Generic.SortedSet<int> fileList = new System.Collections.Generic.SortedSet<int>();
					// No title words: every file on the drive is a candidate.
					if (listSearchWordFile == null || listSearchWordFile.Count <= 0)
					{
						if (!Program.mftDatabase.GetAllFileMftRecordNoList(driveID, ref fileList))
						{
							clsLogger.WriteLog(LogLevel.CRITICAL, "全ファイルMFTレコード番号取得エラー : " + clsDriveID.GetDriveLetter(driveID));
						}
					}
					else
					{
						clsLogger.WriteLog(LogLevel.DEBUG, "MFTデータベース ファイルMFTレコード番号抽出開始 : " + clsDriveID.GetDriveLetter(driveID));
						int nFuzzyBytes = 0;
						int nDummy1 = 0;
						int nDummy2 = 0;
						int nDummy3 = 0;
						ushort nDummyUShort = 0;
						short nDummyShort = 0;
						string sDummy = string.Empty;
						int nDummy4 = 0;
						int nDummy5 = 0;
						int nDummy6 = 0;
						System.Collections.Generic.SortedSet<int> extractList = null;
						// As for folders, the first word seeds the set and each later word
						// intersects it; cancellation is checked before each word.
						foreach (string sWord in listSearchWordFile)
						{
							if (ctsSearchCancel.Token.IsCancellationRequested)
							{
								result = -1;
								return result;
							}
							byte[] byteWord = System.Text.Encoding.Unicode.GetBytes(sWord);
							if (!Program.mftDatabase.ConvertFuzzyFileName(byteWord, 0, byteWord.Length, false, 0, ref byteSearchWordHex, ref nFuzzyBytes, ref nDummy1, ref nDummy2, ref nDummy3, ref nDummyUShort, ref nDummyShort, ref sDummy, ref nDummy4, ref nDummy5, ref nDummy6))
							{
								clsLogger.WriteLog(LogLevel.CRITICAL, "MFTデータベース フォルダ検索 : あいまい検索ファイル名取得エラー " + sWord);
								result = -1;
								return result;
							}
							if (!Program.mftDatabase.ExtractFileMftRecordNoList(driveID, byteSearchWordHex, nFuzzyBytes, ref extractList))
							{
								clsLogger.WriteLog(LogLevel.CRITICAL, "MFTデータベース ファイル検索エラー : " + clsDriveID.GetDriveLetter(driveID));
								break;
							}
							if (extractList == null || extractList.Count <= 0)
							{
								break;
							}
							if (fileList.Count <= 0)
							{
								fileList.UnionWith(extractList);
							}
							else
							{
								fileList.IntersectWith(extractList);
								if (fileList.Count <= 0)
								{
									break;
								}
							}
							extractList.Clear();
						}
						clsLogger.WriteLog(LogLevel.DEBUG, "MFTデータベース ファイルMFTレコード番号抽出完了 : " + clsDriveID.GetDriveLetter(driveID) + "  " + fileList.Count.ToString() + "件");
					}
					// With a period in the word, title and extension must both match, so the set
					// is intersected with the extension hits, and this step is skipped once no
					// title candidate is left. Without a period the same pattern is tried as an
					// extension and its hits are added, so a plain word finds files matched by
					// name or by extension.
					if (listSearchWordExtension != null)
					{
						if (!bExtensionWord || listSearchWordFile == null || fileList.Count > 0)
						{
							System.Collections.Generic.SortedSet<int> extensionList = null;
							if (!Program.mftDatabase.ExtractExtensionMftRecordNoList(driveID, sHexSearchFuzzyExtension, ref extensionList, ref ctsSearchCancel))
							{
								clsLogger.WriteLog(LogLevel.CRITICAL, "MFTデータベース 拡張子別ファイルMFTレコード番号抽出エラー : " + clsDriveID.GetDriveLetter(driveID));
								// An extension lookup failure returns 0, which the caller treats
								// as no files rather than as an error.
								result = 0;
								return result;
							}
							if (extensionList == null)
							{
								extensionList = new System.Collections.Generic.SortedSet<int>();
							}
							clsLogger.WriteLog(LogLevel.DEBUG, "MFTデータベース 拡張子検索完了 : " + clsDriveID.GetDriveLetter(driveID) + "  " + extensionList.Count.ToString() + "件");
							if (bExtensionWord && listSearchWordFile != null)
							{
								fileList.IntersectWith(extensionList);
							}
							else
							{
								fileList.UnionWith(extensionList);
							}
							clsLogger.WriteLog(LogLevel.DEBUG, "MFTデータベース ファイル名検索・拡張子検索結果 統合完了 : " + clsDriveID.GetDriveLetter(driveID) + "  " + fileList.Count.ToString() + "件");
						}
					}
					// Every searched drive gets an entry, even an empty one; the worker threads
					// test the drive key first and then the record number.
					dicFileMftRecordNoList.Add(driveID, fileList);
					nTotalCount += fileList.Count;
					// Cancellation is also checked after each drive.
					if (ctsSearchCancel.Token.IsCancellationRequested)
					{
						result = -1;
						return result;
					}
				}
				clsLogger.WriteLog(LogLevel.DEBUG, "MFTデータベース ファイルMFTレコード番号抽出結果 : " + nTotalCount + "件");
				if (nTotalCount <= 0)
				{
					clsLogger.WriteLog(LogLevel.INFORMATION, "ファイル検索結果 : 0件");
					result = 0;
				}
				else
				{
					clsDataFormat.clsSearchResultDataFileInfoValue[] fileInfoList = null;
					int[] nSortOrder = null;
					int nDetailCount = 0;
					clsLogger.WriteLog(LogLevel.DEBUG, "ファイル名ソートリストマッチング開始");
					// nMatchCount is the detail count produced by CreateResultFileList;
					// fileInfoList is read through nSortOrder, which gives the display order.
					int nMatchCount = this.MatchFileNameSortList(dicFileMftRecordNoList, nTotalCount, sHexSearchFuzzyWord, bWildCard, searchSortColumnType, bSortOrderAsc, dicQuerySearchFolder, nQueryFileAttributeFilter, bQueryFileSizeMinFlag, nQueryFileSizeMin, bQueryFileSizeMaxFlag, nQueryFileSizeMax, bQueryUpdateTimeFromFlag, nQueryUpdateTimeFrom, bQueryUpdateTimeToFlag, nQueryUpdateTimeTo, bQueryCreateTimeFromFlag, nQueryCreateTimeFrom, bQueryCreateTimeToFlag, nQueryCreateTimeTo, bQueryCreateTimeOrFlag, nSendDetailCount, listIgnoreFolderMftRecordNo, ref listResultContainFolder, ref listResultIgnoreFolder, ref fileInfoList, ref nSortOrder, ref nDetailCount, ref ctsSearchCancel);
					if (nMatchCount < 0)
					{
						clsLogger.WriteLog(LogLevel.DEBUG, "ファイル名ソートリストマッチングエラー");
						result = -1;
						return result;
					}
					clsLogger.WriteLog(LogLevel.DEBUG, "ファイル名ソートリストマッチング完了");
					if (ctsSearchCancel.Token.IsCancellationRequested)
					{
						result = -1;
					}
					else
					{
						clsLogger.WriteLog(LogLevel.DEBUG, "フォルダパスリスト作成開始");
						System.Collections.Generic.List<clsDataFormat.clsSearchResultDataFolderPathValue> folderPathList = new System.Collections.Generic.List<clsDataFormat.clsSearchResultDataFolderPathValue>();
						if (nDetailCount > 0)
						{
							// Parent paths are queued in display order, and only once each across
							// both searches, through the shared sent-parent set.
							for (int i = 0; i < nMatchCount; i++)
							{
								if (fileInfoList[nSortOrder[i]] == null)
								{
									break;
								}
								if (!hashSetSentParentFolder.ContainsKey(fileInfoList[nSortOrder[i]].byteDriveID) || !hashSetSentParentFolder[fileInfoList[nSortOrder[i]].byteDriveID].Contains(fileInfoList[nSortOrder[i]].nParentMftRecordNo))
								{
									clsDataFormat.clsSearchResultDataFolderPathValue folderPathValue = new clsDataFormat.clsSearchResultDataFolderPathValue();
									folderPathValue.byteDriveID = fileInfoList[nSortOrder[i]].byteDriveID;
									folderPathValue.nMftRecordNo = fileInfoList[nSortOrder[i]].nParentMftRecordNo;
									folderPathValue.sFolderPath = Program.mftDatabase.GetFolderPath(folderPathValue.byteDriveID, folderPathValue.nMftRecordNo);
									if (string.IsNullOrEmpty(folderPathValue.sFolderPath))
									{
										clsLogger.WriteLog(LogLevel.ERROR, "親フォルダパス取得エラー : " + fileInfoList[nSortOrder[i]].nMftRecordNo.ToString());
									}
									else
									{
										folderPathList.Add(folderPathValue);
										if (hashSetSentParentFolder == null)
										{
											hashSetSentParentFolder = new System.Collections.Generic.Dictionary<byte, System.Collections.Generic.HashSet<int>>();
										}
										if (!hashSetSentParentFolder.ContainsKey(folderPathValue.byteDriveID))
										{
											hashSetSentParentFolder.Add(folderPathValue.byteDriveID, new System.Collections.Generic.HashSet<int>());
										}
										hashSetSentParentFolder[folderPathValue.byteDriveID].Add(folderPathValue.nMftRecordNo);
									}
								}
							}
						}
						clsLogger.WriteLog(LogLevel.DEBUG, "フォルダパスリスト作成完了");
						if (ctsSearchCancel.Token.IsCancellationRequested)
						{
							result = -1;
						}
						else
						{
							// The file buffer carries parent paths plus the first nDetailCount
							// file infos taken in nSortOrder order, with the folder arguments null
							// and 0.
							int nWriteBytes = clsDataFormat.WriteSearchResultBuf(nSearchSeqNo, bComplate, folderPathList, null, 0, fileInfoList, nSortOrder, nDetailCount, ref byteSearchFileResult);
							if (nWriteBytes > 0)
							{
								if (ctsSearchCancel.Token.IsCancellationRequested)
								{
									result = -1;
									return result;
								}
								nSearchFileResultBytes = nWriteBytes;
							}
							// Remaining display budget: e.g. 100 with 30 candidates leaves 70, and
							// 100 with 250 candidates is clamped to 0.
							nSendDetailCount = nSendDetailCount - nTotalCount;
							if (nSendDetailCount < 0)
							{
								nSendDetailCount = 0;
							}
							clsLogger.WriteLog(LogLevel.INFORMATION, "ファイル検索結果 : " + nTotalCount + "件");
							clsLogger.WriteLog(LogLevel.DEBUG, "ガベージコレクション実行（ファイル検索完了） メモリ使用量:" + string.Format("{0:#,0}", System.GC.GetTotalMemory(false)) + "→" + string.Format("{0:#,0}", System.GC.GetTotalMemory(true)) + " byte");
							result = nTotalCount;
						}
					}
				}
			}
			catch (System.Exception ex)
			{
				System.Diagnostics.StackTrace stackTrace = new System.Diagnostics.StackTrace();
				clsLogger.WriteLog(LogLevel.EXCEPTION, string.Concat(new string[]
				{
					"例外エラー : ",
					ex.TargetSite.ToString(),
					" : ",
					ex.ToString(),
					System.Environment.NewLine,
					stackTrace.ToString()
				}));
				result = -1;
			}
			finally
			{
				byteSearchWordHex = null;
			}
			return result;
		}

		/// <summary>
		/// Scans the database's file-name-sorted list in parallel and keeps 10-byte entries whose
		/// drive and record are among the candidates and whose direct parent is not ignored. It
		/// merges the per-thread results in thread order, works out which result parent folders lie
		/// under ignored folders, and calls CreateResultFileList to filter and sort. Returns the
		/// detail count or -1. The shared ignore caches are updated here only when no target folder
		/// is set.
		/// </summary>
		private int MatchFileNameSortList(System.Collections.Generic.Dictionary<byte, System.Collections.Generic.SortedSet<int>> dicFileMftRecordNoList, int nTotalResultCount, string sSearchHexString, bool bWildCard, SEARCH_SORT_COLUMN_TYPE searchSortColumnType, bool bSortOrderAsc, System.Collections.Generic.Dictionary<byte, System.Collections.Generic.SortedSet<int>> dicQuerySearchFolder, ushort nQueryFileAttributeFilter, bool bQueryFileSizeMinFlag, long nQueryFileSizeMin, bool bQueryFileSizeMaxFlag, long nQueryFileSizeMax, bool bQueryUpdateTimeFromFlag, uint nQueryUpdateTimeFrom, bool bQueryUpdateTimeToFlag, uint nQueryUpdateTimeTo, bool bQueryCreateTimeFromFlag, uint nQueryCreateTimeFrom, bool bQueryCreateTimeToFlag, uint nQueryCreateTimeTo, bool bQueryCreateTimeOrFlag, int nSendDetailCount, System.Collections.Generic.Dictionary<byte, System.Collections.Generic.SortedSet<int>> listIgnoreFolderMftRecordNo, ref System.Collections.Generic.Dictionary<byte, System.Collections.Generic.SortedSet<int>> listResultContainFolder, ref System.Collections.Generic.Dictionary<byte, System.Collections.Generic.SortedSet<int>> listResultIgnoreFolder, ref clsDataFormat.clsSearchResultDataFileInfoValue[] listFileInfo, ref int[] nSortOrder, ref int nDetailCount, ref CancellationTokenSource ctsSearchCancel)
		{
			byte[] byteWorkSortFileNameListBuf = null;
			byte[] byteMatchResultBuf = null;
			System.Collections.Generic.HashSet<ulong> hashSetSortedFileListReadPos = new System.Collections.Generic.HashSet<ulong>();
			clsMftSearch.clsMatchFileNameSortListThreadValue[] threadValue = null;
			System.Collections.Generic.Dictionary<byte, System.Collections.Generic.SortedSet<int>> dicIgnoreSubFolder = null;
			int result;
			try
			{
				nDetailCount = 0;
				int matchFileNameSortListThreadCount = this.GetMatchFileNameSortListThreadCount();
				clsLogger.WriteLog(LogLevel.DEBUG, "ファイル名ソートリストマッチング スレッド数=" + matchFileNameSortListThreadCount.ToString() + "件");
				System.Collections.Generic.SortedDictionary<int, System.Collections.Generic.Dictionary<int, int>> dicThreadReadPos = null;
				// Gets, per thread number, a dictionary of read positions into the sorted
				// file-name buffer. MatchFileNameSortListThread reads it by keys 0 to Count-1, so
				// those keys must be consecutive from 0.
				if (!Program.mftDatabase.AssignSortFileListReadPos(matchFileNameSortListThreadCount, ref dicThreadReadPos))
				{
					clsLogger.WriteLog(LogLevel.CRITICAL, "ファイル名ソートリストマッチング ファイル名順ソートファイルリスト読み込み対象割り当てエラー");
					result = -1;
					return result;
				}
				// One slot per thread; a thread number missing from dicThreadReadPos leaves its
				// slot null.
				threadValue = new clsMftSearch.clsMatchFileNameSortListThreadValue[matchFileNameSortListThreadCount];
				foreach (int nThreadNo in dicThreadReadPos.Keys)
				{
					threadValue[nThreadNo] = new clsMftSearch.clsMatchFileNameSortListThreadValue();
					if (dicThreadReadPos.ContainsKey(nThreadNo))
					{
						threadValue[nThreadNo].dicSortFileListReadPos = new System.Collections.Generic.SortedDictionary<int, int>(dicThreadReadPos[nThreadNo]);
						// Initial result capacity is 10 bytes per candidate, one entry each; a
						// thread grows it if it finds more.
						threadValue[nThreadNo].byteMatchFileNameSortListResultBuf = new byte[10 * nTotalResultCount];
					}
				}
				if (ctsSearchCancel.Token.IsCancellationRequested)
				{
					result = -1;
				}
				else
				{
					// The workers only read this shared buffer and never write it, so they use it
					// without locks.
					if (Program.mftDatabase.GetSortFileNameListBuf(ref byteWorkSortFileNameListBuf) <= 0)
					{
						clsLogger.WriteLog(LogLevel.CRITICAL, "ファイル名ソートリストマッチング ファイル名順ソートファイルリストバッファ取得エラー");
						result = -1;
					}
					else
					{
						clsLogger.WriteLog(LogLevel.DEBUG, "ファイル名ソートリストマッチングスレッド実行開始 : " + matchFileNameSortListThreadCount.ToString() + "スレッド");
						// Each worker writes only into threadValue[nThreadNo], so no two workers
						// touch the same slot. Parallel.For returns only after every worker has
						// finished, so the slots are complete when read below.
						Parallel.For(0, matchFileNameSortListThreadCount, delegate (int nThreadNo)
						{
							this.MatchFileNameSortListThread(nThreadNo, ref threadValue, dicFileMftRecordNoList, byteWorkSortFileNameListBuf, listIgnoreFolderMftRecordNo);
						});
						clsLogger.WriteLog(LogLevel.DEBUG, "ファイル名ソートリストマッチングスレッド実行完了");
						if (ctsSearchCancel.Token.IsCancellationRequested)
						{
							result = -1;
						}
						else
						{
							byteMatchResultBuf = new byte[0];
							int nMatchResultBytes = 0;
							System.Collections.Generic.Dictionary<byte, System.Collections.Generic.SortedSet<int>> dicResultParentFolder = new System.Collections.Generic.Dictionary<byte, System.Collections.Generic.SortedSet<int>>();
							// Entries are appended in thread-number order, and the parent sets are
							// unioned per drive.
							for (int i = 0; i < threadValue.Length; i++)
							{
								if (threadValue[i].nMatchFileNameSortListResultCount > 0)
								{
									if (byteMatchResultBuf.Length < nMatchResultBytes + threadValue[i].nMatchFileNameSortListResultCount * 10)
									{
										// Growth example: with an empty buffer and a first thread
										// holding 5 entries, 0 < 50 gives a new size of 0 + 0 +
										// 100 = 100; a second thread with 3 entries needs 80 bytes
										// and fits.
										int nNewSize = byteMatchResultBuf.Length + nMatchResultBytes + threadValue[i].nMatchFileNameSortListResultCount * 10 * 2;
										System.Array.Resize(ref byteMatchResultBuf, nNewSize);
									}
									System.Array.Copy(threadValue[i].byteMatchFileNameSortListResultBuf, 0, byteMatchResultBuf, nMatchResultBytes, threadValue[i].nMatchFileNameSortListResultCount * 10);
									nMatchResultBytes += threadValue[i].nMatchFileNameSortListResultCount * 10;
								}
								if (threadValue[i].dicResultParentMftRecordNoList != null)
								{
									foreach (byte driveID in threadValue[i].dicResultParentMftRecordNoList.Keys)
									{
										if (!dicResultParentFolder.ContainsKey(driveID))
										{
											dicResultParentFolder.Add(driveID, new System.Collections.Generic.SortedSet<int>());
										}
										dicResultParentFolder[driveID].UnionWith(threadValue[i].dicResultParentMftRecordNoList[driveID]);
									}
								}
							}
							clsLogger.WriteLog(LogLevel.DEBUG, "ファイル名ソートリストマッチング結果領域バイト数=" + nMatchResultBytes.ToString() + "バイト");
							// Without a target folder, result parent folders are split into those
							// under ignored folders and the rest, and both groups are added to the
							// shared caches. CreateResultFileList then receives
							// listIgnoreFolderMftRecordNo and listResultIgnoreFolder, since the
							// workers checked only each file's direct parent.
							if (dicQuerySearchFolder.Count <= 0)
							{
								clsLogger.WriteLog(LogLevel.DEBUG, "対象外配下フォルダリスト取得開始");
								if (!Program.mftDatabase.GetIgnoreFolderMftRecordNoList(listIgnoreFolderMftRecordNo, dicResultParentFolder, ref dicIgnoreSubFolder))
								{
									clsLogger.WriteLog(LogLevel.ERROR, "対象外配下フォルダリスト取得エラー");
									// On failure, no parent folder counts as lying under an
									// ignored folder.
									dicIgnoreSubFolder = new System.Collections.Generic.Dictionary<byte, System.Collections.Generic.SortedSet<int>>();
								}
								foreach (byte driveID in dicResultParentFolder.Keys)
								{
									if (dicIgnoreSubFolder.ContainsKey(driveID))
									{
										dicResultParentFolder[driveID].ExceptWith(dicIgnoreSubFolder[driveID]);
									}
									if (listResultContainFolder == null)
									{
										listResultContainFolder = new System.Collections.Generic.Dictionary<byte, System.Collections.Generic.SortedSet<int>>();
									}
									if (!listResultContainFolder.ContainsKey(driveID))
									{
										listResultContainFolder.Add(driveID, new System.Collections.Generic.SortedSet<int>());
									}
									listResultContainFolder[driveID].UnionWith(dicResultParentFolder[driveID]);
								}
								foreach (byte key in dicIgnoreSubFolder.Keys)
								{
									if (listResultIgnoreFolder == null)
									{
										listResultIgnoreFolder = new System.Collections.Generic.Dictionary<byte, System.Collections.Generic.SortedSet<int>>();
									}
									if (!listResultIgnoreFolder.ContainsKey(key))
									{
										listResultIgnoreFolder.Add(key, new System.Collections.Generic.SortedSet<int>());
									}
									listResultIgnoreFolder[key].UnionWith(dicIgnoreSubFolder[key]);
								}
								clsLogger.WriteLog(LogLevel.DEBUG, "対象外配下フォルダリスト取得完了");
							}
							clsLogger.WriteLog(LogLevel.DEBUG, "ソート済ファイル情報リスト作成開始");
							nDetailCount = Program.mftDatabase.CreateResultFileList(byteMatchResultBuf, nMatchResultBytes, matchFileNameSortListThreadCount, sSearchHexString, bWildCard, searchSortColumnType, bSortOrderAsc, nQueryFileAttributeFilter, bQueryFileSizeMinFlag, nQueryFileSizeMin, bQueryFileSizeMaxFlag, nQueryFileSizeMax, bQueryUpdateTimeFromFlag, nQueryUpdateTimeFrom, bQueryUpdateTimeToFlag, nQueryUpdateTimeTo, bQueryCreateTimeFromFlag, nQueryCreateTimeFrom, bQueryCreateTimeToFlag, nQueryCreateTimeTo, bQueryCreateTimeOrFlag, nSendDetailCount, dicQuerySearchFolder, listIgnoreFolderMftRecordNo, listResultIgnoreFolder, ref listFileInfo, ref nSortOrder, ref ctsSearchCancel);
							if (nDetailCount < 0)
							{
								clsLogger.WriteLog(LogLevel.CRITICAL, "ソート済ファイル情報リスト作成エラー");
								result = -1;
							}
							else
							{
								clsLogger.WriteLog(LogLevel.DEBUG, "ソート済ファイル情報リスト作成完了 : ファイル情報件数=" + nDetailCount.ToString() + "件");
								result = nDetailCount;
							}
						}
					}
				}
			}
			catch (System.Exception ex)
			{
				System.Diagnostics.StackTrace stackTrace = new System.Diagnostics.StackTrace();
				clsLogger.WriteLog(LogLevel.EXCEPTION, string.Concat(new string[]
				{
					"例外エラー : ",
					ex.TargetSite.ToString(),
					" : ",
					ex.ToString(),
					System.Environment.NewLine,
					stackTrace.ToString()
				}));
				result = -1;
			}
			finally
			{
				// Drops every per-thread buffer and set so the large arrays become collectable;
				// errors here are only logged.
				try
				{
					byteWorkSortFileNameListBuf = null;
					byteMatchResultBuf = null;
					if (hashSetSortedFileListReadPos != null)
					{
						hashSetSortedFileListReadPos.Clear();
						hashSetSortedFileListReadPos = null;
					}
					if (dicIgnoreSubFolder != null)
					{
						dicIgnoreSubFolder.Clear();
						dicIgnoreSubFolder = null;
					}
					if (threadValue != null)
					{
						for (int j = 0; j < threadValue.Length; j++)
						{
							threadValue[j].byteMatchFileNameSortListResultBuf = null;
							if (threadValue[j].dicSortFileListReadPos != null)
							{
								threadValue[j].dicSortFileListReadPos.Clear();
								threadValue[j].dicSortFileListReadPos = null;
							}
							if (threadValue[j].dicResultParentMftRecordNoList != null)
							{
								threadValue[j].dicResultParentMftRecordNoList.Clear();
								threadValue[j].dicResultParentMftRecordNoList = null;
							}
							threadValue[j] = null;
						}
						threadValue = null;
					}
				}
				catch (System.Exception ex2)
				{
					System.Diagnostics.StackTrace stackTrace2 = new System.Diagnostics.StackTrace();
					clsLogger.WriteLog(LogLevel.EXCEPTION, string.Concat(new string[]
					{
						"例外エラー : ",
						ex2.TargetSite.ToString(),
						" : ",
						ex2.ToString(),
						System.Environment.NewLine,
						stackTrace2.ToString()
					}));
				}
			}
			return result;
		}

		/// <summary>
		/// Thread count comes from the performance level: MIDDLE uses ProcessorCount, HIGH twice
		/// that, anything else 1; e.g. 8 processors give 8 or 16. The count is never below 1, and
		/// it is 1 if reading the level throws.
		/// </summary>
		private int GetMatchFileNameSortListThreadCount()
		{
			int result;
			try
			{
				int nThreadCount = 1;
				if (Program.mainData.GetProcPerformanceLevel() == PROC_PERFORMANCE_TYPE.MIDDLE)
				{
					nThreadCount = System.Environment.ProcessorCount;
				}
				else
				{
					if (Program.mainData.GetProcPerformanceLevel() == PROC_PERFORMANCE_TYPE.HIGH)
					{
						nThreadCount = System.Environment.ProcessorCount * 2;
					}
					else
					{
						nThreadCount = 1;
					}
				}
				if (nThreadCount <= 0)
				{
					nThreadCount = 1;
				}
				result = nThreadCount;
			}
			catch (System.Exception ex)
			{
				System.Diagnostics.StackTrace stackTrace = new System.Diagnostics.StackTrace();
				clsLogger.WriteLog(LogLevel.EXCEPTION, string.Concat(new string[]
				{
					"例外エラー : ",
					ex.TargetSite.ToString(),
					" : ",
					ex.ToString(),
					System.Environment.NewLine,
					stackTrace.ToString()
				}));
				result = 1;
			}
			return result;
		}

		/// <summary>
		/// Worker for one thread slot. For each assigned block it reads a 32-bit little-endian
		/// entry count at block offset 12, then walks 10-byte entries starting at offset 16. Each
		/// entry holds byte 0 drive ID, bytes 1-4 parent record number, bytes 5-8 record number and
		/// byte 9 a name index, all little-endian. A kept entry is copied whole into the slot's
		/// buffer and its parent added to the slot's parent set. Returns false on a negative count
		/// or an exception.
		/// </summary>
		private bool MatchFileNameSortListThread(int nThreadNo, ref clsMftSearch.clsMatchFileNameSortListThreadValue[] threadValue, System.Collections.Generic.Dictionary<byte, System.Collections.Generic.SortedSet<int>> dicFileMftRecordNoList, byte[] byteSortFileNameListBuf, System.Collections.Generic.Dictionary<byte, System.Collections.Generic.SortedSet<int>> listIgnoreFolderMftRecordNo)
		{
			bool result;
			try
			{
				// A null array, a null slot or a slot with no assigned blocks is not an error; the
				// slot simply reports no results.
				if (threadValue == null)
				{
					result = true;
				}
				else
				{
					if (threadValue[nThreadNo] == null)
					{
						result = true;
					}
					else
					{
						if (threadValue[nThreadNo].dicSortFileListReadPos == null || threadValue[nThreadNo].dicSortFileListReadPos.Count <= 0)
						{
							threadValue[nThreadNo].nMatchFileNameSortListResultCount = 0;
							result = true;
						}
						else
						{
							threadValue[nThreadNo].nWorkIndex = 0;
							while (threadValue[nThreadNo].nWorkIndex < threadValue[nThreadNo].dicSortFileListReadPos.Count)
							{
								threadValue[nThreadNo].nWorkReadPos = threadValue[nThreadNo].dicSortFileListReadPos[threadValue[nThreadNo].nWorkIndex];
								threadValue[nThreadNo].nWorkCount = byteSortFileNameListBuf[threadValue[nThreadNo].nWorkReadPos + 12];
								// Bytes are combined with shifts; a top byte of 0x80 or more makes
								// the int negative, which is rejected below.
								threadValue[nThreadNo].nWorkCount += byteSortFileNameListBuf[threadValue[nThreadNo].nWorkReadPos + 12 + 1] << 8;
								threadValue[nThreadNo].nWorkCount += byteSortFileNameListBuf[threadValue[nThreadNo].nWorkReadPos + 12 + 2] << 16;
								threadValue[nThreadNo].nWorkCount += byteSortFileNameListBuf[threadValue[nThreadNo].nWorkReadPos + 12 + 3] << 24;
								if (threadValue[nThreadNo].nWorkCount < 0)
								{
									clsLogger.WriteLog(LogLevel.CRITICAL, string.Concat(new string[]
									{
										"ファイル名ソートリストマッチングスレッド ファイル名ソートリスト件数エラー : ",
										threadValue[nThreadNo].nWorkCount.ToString(),
										"  読み込み位置=",
										threadValue[nThreadNo].nWorkReadPos.ToString()
									}));
									result = false;
									return result;
								}
								threadValue[nThreadNo].nWorkMftRecordIndex = 0;
								while (threadValue[nThreadNo].nWorkMftRecordIndex < threadValue[nThreadNo].nWorkCount)
								{
									// Entry address is block start + 16 + 10 × index; e.g. index 3
									// in a block at 1000 begins at byte 1046.
									threadValue[nThreadNo].byteWorkDriveID = byteSortFileNameListBuf[threadValue[nThreadNo].nWorkReadPos + 16 + 10 * threadValue[nThreadNo].nWorkMftRecordIndex];
									// The drive is checked first so the four-byte reads are
									// skipped for entries on drives not being searched.
									if (dicFileMftRecordNoList.ContainsKey(threadValue[nThreadNo].byteWorkDriveID))
									{
										threadValue[nThreadNo].nWorkParentMftRecordNo = byteSortFileNameListBuf[threadValue[nThreadNo].nWorkReadPos + 16 + 10 * threadValue[nThreadNo].nWorkMftRecordIndex + 1];
										threadValue[nThreadNo].nWorkParentMftRecordNo += byteSortFileNameListBuf[threadValue[nThreadNo].nWorkReadPos + 16 + 10 * threadValue[nThreadNo].nWorkMftRecordIndex + 1 + 1] << 8;
										threadValue[nThreadNo].nWorkParentMftRecordNo += byteSortFileNameListBuf[threadValue[nThreadNo].nWorkReadPos + 16 + 10 * threadValue[nThreadNo].nWorkMftRecordIndex + 1 + 2] << 16;
										threadValue[nThreadNo].nWorkParentMftRecordNo += byteSortFileNameListBuf[threadValue[nThreadNo].nWorkReadPos + 16 + 10 * threadValue[nThreadNo].nWorkMftRecordIndex + 1 + 3] << 24;
										threadValue[nThreadNo].nWorkMftRecordNo = byteSortFileNameListBuf[threadValue[nThreadNo].nWorkReadPos + 16 + 10 * threadValue[nThreadNo].nWorkMftRecordIndex + 5];
										threadValue[nThreadNo].nWorkMftRecordNo += byteSortFileNameListBuf[threadValue[nThreadNo].nWorkReadPos + 16 + 10 * threadValue[nThreadNo].nWorkMftRecordIndex + 5 + 1] << 8;
										threadValue[nThreadNo].nWorkMftRecordNo += byteSortFileNameListBuf[threadValue[nThreadNo].nWorkReadPos + 16 + 10 * threadValue[nThreadNo].nWorkMftRecordIndex + 5 + 2] << 16;
										threadValue[nThreadNo].nWorkMftRecordNo += byteSortFileNameListBuf[threadValue[nThreadNo].nWorkReadPos + 16 + 10 * threadValue[nThreadNo].nWorkMftRecordIndex + 5 + 3] << 24;
										if (dicFileMftRecordNoList[threadValue[nThreadNo].byteWorkDriveID].Contains(threadValue[nThreadNo].nWorkMftRecordNo))
										{
											threadValue[nThreadNo].byteWorkMultiFileNameIndex = byteSortFileNameListBuf[threadValue[nThreadNo].nWorkReadPos + 16 + 10 * threadValue[nThreadNo].nWorkMftRecordIndex + 9];
											// Only the immediate parent is checked against the
											// ignore list here.
											if (!listIgnoreFolderMftRecordNo.ContainsKey(threadValue[nThreadNo].byteWorkDriveID) || !listIgnoreFolderMftRecordNo[threadValue[nThreadNo].byteWorkDriveID].Contains(threadValue[nThreadNo].nWorkParentMftRecordNo))
											{
												// Grows with room for 100 more entries beyond the
												// current count: at 50 entries the new size is (50 +
												// 100) × 10 = 1500 bytes.
												if (threadValue[nThreadNo].byteMatchFileNameSortListResultBuf.Length < (threadValue[nThreadNo].nMatchFileNameSortListResultCount + 1) * 10)
												{
													clsLogger.WriteLog(LogLevel.DEBUG, "ファイル名ソートリストマッチングスレッド : ソート結果リストサイズ更新 " + ((threadValue[nThreadNo].nMatchFileNameSortListResultCount + 100) * 10).ToString() + "バイト");
													System.Array.Resize(ref threadValue[nThreadNo].byteMatchFileNameSortListResultBuf, (threadValue[nThreadNo].nMatchFileNameSortListResultCount + 100) * 10);
												}
												// Copies the whole 10-byte entry, so
												// CreateResultFileList receives the drive, parent,
												// record and name index unchanged.
												System.Array.Copy(byteSortFileNameListBuf, threadValue[nThreadNo].nWorkReadPos + 16 + 10 * threadValue[nThreadNo].nWorkMftRecordIndex, threadValue[nThreadNo].byteMatchFileNameSortListResultBuf, threadValue[nThreadNo].nMatchFileNameSortListResultCount * 10, 10);
												threadValue[nThreadNo].nMatchFileNameSortListResultCount++;
												if (threadValue[nThreadNo].dicResultParentMftRecordNoList == null)
												{
													threadValue[nThreadNo].dicResultParentMftRecordNoList = new System.Collections.Generic.Dictionary<byte, System.Collections.Generic.SortedSet<int>>();
												}
												if (!threadValue[nThreadNo].dicResultParentMftRecordNoList.ContainsKey(threadValue[nThreadNo].byteWorkDriveID))
												{
													threadValue[nThreadNo].dicResultParentMftRecordNoList.Add(threadValue[nThreadNo].byteWorkDriveID, new System.Collections.Generic.SortedSet<int>());
												}
												threadValue[nThreadNo].dicResultParentMftRecordNoList[threadValue[nThreadNo].byteWorkDriveID].Add(threadValue[nThreadNo].nWorkParentMftRecordNo);
											}
										}
									}
									threadValue[nThreadNo].nWorkMftRecordIndex++;
								}
								threadValue[nThreadNo].nWorkIndex++;
							}
							clsLogger.WriteLog(LogLevel.DEBUG, "ファイル名ソートリストマッチング完了 : スレッド番号=" + nThreadNo.ToString());
							result = true;
						}
					}
				}
			}
			catch (System.Exception ex)
			{
				System.Diagnostics.StackTrace stackTrace = new System.Diagnostics.StackTrace();
				clsLogger.WriteLog(LogLevel.EXCEPTION, string.Concat(new string[]
				{
					"例外エラー : ",
					ex.TargetSite.ToString(),
					" : ",
					ex.ToString(),
					System.Environment.NewLine,
					stackTrace.ToString()
				}));
				result = false;
			}
			return result;
		}
		/// <summary>
		/// One literal segment produced by CreateSearchWordList: its fuzzy bytes and the wildcard
		/// gap that follows it.
		/// </summary>
		public class clsSearchWordValue
		{
			public byte[] byteSearchWord;
			public int nFrontWildCardCount;
			/// <summary>
			/// -1 for a gap containing '*', otherwise the number of '?' in it; 0 for a last segment
			/// with nothing after it.
			/// </summary>
			public int nWildCardCount;
		}
		/// <summary>
		/// Per-thread slot for MatchFileNameSortListThread. The nWork fields are the worker's loop
		/// state, kept in the slot rather than in locals, and only the thread owning the slot
		/// touches them.
		/// </summary>
		private class clsMatchFileNameSortListThreadValue
		{
			/// <summary>
			/// Read positions into the sorted file-name buffer keyed 0 to Count-1, copied from the
			/// database's assignment.
			/// </summary>
			public System.Collections.Generic.SortedDictionary<int, int> dicSortFileListReadPos;
			/// <summary>
			/// Matched 10-byte entries; the first nMatchFileNameSortListResultCount × 10 bytes are
			/// valid and the rest is spare capacity.
			/// </summary>
			public byte[] byteMatchFileNameSortListResultBuf;
			public int nMatchFileNameSortListResultCount;
			public int nWorkIndex;
			public int nWorkReadPos;
			public int nWorkCount;
			public int nWorkMftRecordIndex;
			public byte byteWorkDriveID;
			public int nWorkParentMftRecordNo;
			public int nWorkMftRecordNo;
			public byte byteWorkMultiFileNameIndex;
			/// <summary>
			/// Parent folder record numbers of kept entries, per drive; created with the slot and
			/// unioned across slots by MatchFileNameSortList.
			/// </summary>
			public System.Collections.Generic.Dictionary<byte, System.Collections.Generic.SortedSet<int>> dicResultParentMftRecordNoList = new System.Collections.Generic.Dictionary<byte, System.Collections.Generic.SortedSet<int>>();
		}
	}
}
