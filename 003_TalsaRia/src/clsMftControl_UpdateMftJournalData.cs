/*
 * Applies one journal entry from a byte buffer to the in-memory MFT database of one drive and
 * queues the resulting changes for the search sort lists. Each entry starts with a 12-byte header
 * holding the MFT record number, the change reason bits and the byte count of the attached record
 * data, and the entry's length is reported back through nReadBytes as 12 plus that count.
 * Deletions are resolved from what the database already holds and checked against the live file
 * system. Other changes parse the attached NTFS file record for its standard information, file
 * names and data size. Folders are written to the database and the folder N-gram index at once,
 * single-name files go through RegistUpdateFileInfo, and files with several names or hard-link
 * changes are only collected in the multi-name dictionary keyed by drive and record number.
 */
using common;
using TorriLia;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace TalsaRia {
	/// <summary>
	/// MFTコントロールクラス
	/// </summary>
	public partial class clsMftControl {
		/// <summary>
		/// MFTジャーナルデータ反映
		/// </summary>
		/// <param name="byteDriveID">ドライブ番号</param>
		/// <param name="byteMftJournalDataBuf">処理データバッファ</param>
		/// <param name="nOffset">処理データ開始位置</param>
		/// <param name="nReadBytes">読込サイズ</param>
		/// <param name="listUpdateSortFolderList">検索用フォルダソートリスト更新情報</param>
		/// <param name="listUpdateSortFileList">検索用ファイルソートリスト更新情報</param>
		/// <param name="dicUpdateMultiFileList">検索用ファイル複数ファイル名情報（nDriveID+MFTレコード番号（ファイルのみ）, クラスリスト）</param>
		/// <returns></returns>
		private bool UpdateMftJournalData( byte byteDriveID, byte[] byteMftJournalDataBuf, int nOffset, ref int nReadBytes,
										   ref List<clsMftDatabase.clsUpdateSortListValue> listUpdateSortFolderList,
										   ref List<clsMftDatabase.clsUpdateSortListValue> listUpdateSortFileList,
										   ref Dictionary<ulong, List<clsMftDatabase.clsUpdateMultiFileValue>> dicUpdateMultiFileList ) {
			// Collects every accepted name of the parsed record; it stays null until a file name
			// or the folder entry is added, and the finally block empties it on every exit.
			List<clsUpdateMftJournalValue> listUpdateMftJournalDatas = null;

			// The locals declared below are shared by both halves of the method: the delete
			// branches fill them from the database, and the parsing section fills them from the
			// record bytes.
			try {
				FILE_TYPE fileType;
				int nParentMftRecordNo;
				uint nCreateTime;
				uint nUpdateTime;
				ushort nAttribute;
				bool bHardLinkChangeFlag;
				bool bShortNameFlag;
				string sFileName;
				byte[] byteFuzzyFileName;
				int nFuzzyFileNameBytes;
				int nExtensionBytes;
				long nFileSize;
				int nUpdateMftRecordNo;
				int nUpdateMftBytes;
				uint nUpdateReason;

				// Set to the full entry length as soon as the header is read; only the catch block
				// resets it to 0, so an exception is the one outcome that reports 0.
				nReadBytes = 0;

				// 初期化
				fileType = FILE_TYPE.UNKNOWN;
				nParentMftRecordNo = 0;
				nCreateTime = 0;
				nUpdateTime = 0;
				nAttribute = 0;
				bHardLinkChangeFlag = false;
				bShortNameFlag = false;
				sFileName = "";
				byteFuzzyFileName = null;
				nFuzzyFileNameBytes = 0;
				nExtensionBytes = 0;
				nFileSize = -1;
				// Header layout: record number at +0, reason bits at +4 and the size of the
				// attached record bytes at +8, so the entry spans 12 plus that size.
				nUpdateMftRecordNo = common.clsByteControl.ByteToInt( byteMftJournalDataBuf, nOffset );
				nUpdateMftBytes = common.clsByteControl.ByteToInt( byteMftJournalDataBuf, nOffset + 8 );

				// 更新理由取得
				nUpdateReason = common.clsByteControl.ByteToUInt( byteMftJournalDataBuf, nOffset + 4 );

				// ルートフォルダ更新は登録対象外
				if ( nUpdateMftRecordNo == 5 ) {
					common.clsLogger.WriteLog( LogLevel.DEBUG, "更新MFTジャーナルデータ反映 ルートフォルダのため対象外 : " + common.clsDriveID.GetDriveLetter( byteDriveID ) + "  MFTレコード番号=" + nUpdateMftRecordNo.ToString() );
					nReadBytes = 12 + nUpdateMftBytes;
					return true;
				}

				// Set before any branch so that every later return, true or false, reports the
				// whole entry; for example a 1036-byte record body gives 1048.
				nReadBytes = 12 + nUpdateMftBytes;

				// 削除の場合はMFTレコードデータなし（USN_REASON_FILE_DELETE）
				if ( ( nUpdateReason & 0x200u ) == 0x200u ) {
					// Delete entries carry no record bytes, so the previous state is read back
					// from the database; when the item still exists on disk or is not registered,
					// control falls through to the parsing section, which changes nothing when no
					// record bytes are attached.
					common.clsLogger.WriteLog( LogLevel.DEBUG, "更新MFTジャーナルデータ反映 削除フォルダ／ファイル : " + common.clsDriveID.GetDriveLetter( byteDriveID ) + "  MFTレコード番号=" + nUpdateMftRecordNo.ToString() );

					// フォルダの場合
					if ( Program.mftDatabase.IsFolder( byteDriveID, nUpdateMftRecordNo ) ) {
						// フォルダが存在しない場合のみ削除処理
						if ( Directory.Exists( Program.mftDatabase.GetFolderPath( byteDriveID, nUpdateMftRecordNo ) ) == false ) {
							// フォルダ情報がDB未登録の場合は更新対象ではないで処理
							if ( Program.mftDatabase.GetFolderInfo( byteDriveID, nUpdateMftRecordNo,
																	ref nParentMftRecordNo, ref nAttribute, ref nCreateTime, ref nUpdateTime,
																	ref sFileName, ref byteFuzzyFileName, ref nFuzzyFileNameBytes ) == false ) {
								// An unregistered folder queues nothing and falls through.
								common.clsLogger.WriteLog( LogLevel.DEBUG, "更新MFTジャーナルデータ反映 削除済み／未登録フォルダ情報 : " + common.clsDriveID.GetDriveLetter( byteDriveID ) + "  MFTレコード番号=" + nUpdateMftRecordNo.ToString() );
							} else {
								// The DELETE entry carries the stored parent and fuzzy name only
								// as its before values, with no new fuzzy name.
								clsMftDatabase.clsUpdateSortListValue updateMftJournalValue = new clsMftDatabase.clsUpdateSortListValue();
								updateMftJournalValue.byteDriveID = byteDriveID;
								updateMftJournalValue.nParentMftRecordNo = nParentMftRecordNo;
								updateMftJournalValue.nMftRecordNo = nUpdateMftRecordNo;
								updateMftJournalValue.byteFuzzyFileName = null;
								updateMftJournalValue.nFuzzyFileNameBytes = 0;
								updateMftJournalValue.sFileName = sFileName;
								updateMftJournalValue.updateSortListType = clsMftDatabase.UPDATE_SORT_LIST_TYPE.DELETE;
								updateMftJournalValue.nBeforeParentMftRecordNo = nParentMftRecordNo;
								updateMftJournalValue.byteBeforeFuzzyFileName = byteFuzzyFileName;
								updateMftJournalValue.nBeforeFuzzyFileNameBytes = nFuzzyFileNameBytes;
								// The same stored fuzzy name is then passed as the old value, with
								// no new value, to UpdateFolderNameNgramIndex; this is the form
								// used to take a folder out of the index, while registering uses
								// the reverse form.
								listUpdateSortFolderList.Add( updateMftJournalValue );

								//--- フォルダソートリスト情報取得後でフォルダ情報削除処理 DBフォルダ情報削除
								if ( Program.mftDatabase.DeleteFolderInfo( byteDriveID, nUpdateMftRecordNo ) == false ) {
									common.clsLogger.WriteLog( LogLevel.ERROR, "更新MFTジャーナルデータ反映 DB登録フォルダ情報削除エラー : " + common.clsDriveID.GetDriveLetter( byteDriveID ) + "  MFTレコード番号=" + nUpdateMftRecordNo.ToString() );
									return false;
								}

								// フォルダN-gramリストから削除処理
								if ( Program.mftDatabase.UpdateFolderNameNgramIndex( byteDriveID, nUpdateMftRecordNo,
																					null, 0, 0,
																					updateMftJournalValue.byteBeforeFuzzyFileName, 0, updateMftJournalValue.nBeforeFuzzyFileNameBytes
																					) == false ) {
									common.clsLogger.WriteLog( LogLevel.ERROR, "更新MFTジャーナルデータ反映 更新MFTレコードDB反映 フォルダN-gramインデックス削除エラー : " + common.clsDriveID.GetDriveLetter( byteDriveID ) + "  MFTレコード番号=" + nUpdateMftRecordNo.ToString() );
									return false;
								}

								return true;
							}
						}

					// ファイルの場合
					} else {
						// Cleared so that sFileName is empty unless GetFileName supplies a name;
						// the multi-name branch below copies it as it stands.
						sFileName = "";
						byteFuzzyFileName = null;

						// ファイル情報がDB未登録であれば情報なしで処理
						if ( Program.mftDatabase.GetFileName( byteDriveID, nUpdateMftRecordNo, 0
															  , ref nParentMftRecordNo, ref nAttribute, ref nCreateTime, ref nUpdateTime
															  , ref nFileSize, ref nExtensionBytes, ref sFileName, ref byteFuzzyFileName, ref nFuzzyFileNameBytes ) == false ) {
							// An unregistered file queues nothing and falls through to parsing.
							common.clsLogger.WriteLog( LogLevel.DEBUG, "更新MFTジャーナルデータ反映 削除ファイル未登録 : " + common.clsDriveID.GetDriveLetter( byteDriveID ) + "  MFTレコード番号=" + nUpdateMftRecordNo.ToString() );

						// 単一ファイルの場合
						} else if ( nParentMftRecordNo != -1 ) {
							// ファイル情報が取得できない場合は更新対象ではないで処理
							if ( string.IsNullOrEmpty( sFileName ) ) {
								common.clsLogger.WriteLog( LogLevel.DEBUG, "更新MFTジャーナルデータ反映 削除済み／未登録ファイル情報 : " + common.clsDriveID.GetDriveLetter( byteDriveID ) + "  MFTレコード番号=" + nUpdateMftRecordNo.ToString() );

							} else {
								// ファイルが存在するかチェック
								string sParentFolder = Program.mftDatabase.GetFolderPath( byteDriveID, nParentMftRecordNo );
								// The path is built from the stored parent folder path and stored
								// name; if the parent path is empty or the file still exists,
								// nothing is queued and control falls through.
								if ( String.IsNullOrEmpty( sParentFolder ) == false ) {
									string sFolderPath = sParentFolder + Path.DirectorySeparatorChar.ToString() + sFileName;
									// RegistUpdateFileInfo is called here with its next-to-last
									// flag true, while the single-name update path below passes
									// false; the stored attributes, times, size and names are
									// handed back unchanged.
									if ( File.Exists( sFolderPath ) == false ) {
										// ファイル情報を更新
										if ( Program.mftDatabase.RegistUpdateFileInfo( byteDriveID, nParentMftRecordNo, nUpdateMftRecordNo
																					   , nAttribute, nCreateTime, nUpdateTime, nFileSize, nExtensionBytes
																					   , sFileName, byteFuzzyFileName, nFuzzyFileNameBytes, true, false ) == false ) {
											common.clsLogger.WriteLog( LogLevel.ERROR, "更新MFTジャーナルデータ反映 更新ファイル情報追加エラー : " + common.clsDriveID.GetDriveLetter( byteDriveID ) + "  MFTレコード番号=" + nUpdateMftRecordNo.ToString() );
											return false;
										}

										// 更新があったファイルリストに追加
										clsMftDatabase.clsUpdateSortListValue updateMftJournalValue = new clsMftDatabase.clsUpdateSortListValue();
										// As with folders, the DELETE entry carries the stored
										// parent and fuzzy name only as before values.
										updateMftJournalValue.byteDriveID = byteDriveID;
										updateMftJournalValue.nParentMftRecordNo = nParentMftRecordNo;
										updateMftJournalValue.nMftRecordNo = nUpdateMftRecordNo;
										updateMftJournalValue.byteFuzzyFileName = null;
										updateMftJournalValue.nFuzzyFileNameBytes = 0;
										updateMftJournalValue.sFileName = sFileName;
										updateMftJournalValue.updateSortListType = clsMftDatabase.UPDATE_SORT_LIST_TYPE.DELETE;
										updateMftJournalValue.nBeforeParentMftRecordNo = nParentMftRecordNo;
										updateMftJournalValue.byteBeforeFuzzyFileName = byteFuzzyFileName;
										updateMftJournalValue.nBeforeFuzzyFileNameBytes = nFuzzyFileNameBytes;
										listUpdateSortFileList.Add( updateMftJournalValue );
										return true;
									}
								}
							}
						// 複数ファイルの場合
						} else {
							// A parent of -1 in the stored file entry marks a record with several
							// names; its deletion is only recorded in the multi-name dictionary.
							common.clsLogger.WriteLog( LogLevel.WARNING, "更新MFTジャーナルデータ反映 複数ファイル名更新情報に削除情報追加 : " + common.clsDriveID.GetDriveLetter( byteDriveID ) + "  レコード番号=" + nUpdateMftRecordNo.ToString() );

							// The key puts the drive number above the 32-bit record number: drive
							// 3 and record 100 give 3 × 2^32 + 100 = 12884901988.
							ulong nUpdateMultiFileRecordNo = (ulong)nUpdateMftRecordNo + ( (ulong)byteDriveID << 32 );
							// Each key owns one list that gathers every queued change for that
							// record, so the list is created only on first use.
							if ( !dicUpdateMultiFileList.ContainsKey( nUpdateMultiFileRecordNo ) ) {
								dicUpdateMultiFileList.Add( nUpdateMultiFileRecordNo, new List<clsMftDatabase.clsUpdateMultiFileValue>() );
							}

							// 削除複数ファイル登録（更新リストで使用するクラスを流用して利用）
							clsMftDatabase.clsUpdateMultiFileValue updateMultiFileValue = new clsMftDatabase.clsUpdateMultiFileValue();
							// Only the type, a parent of -1 and the name returned by GetFileName
							// are meaningful here; all other fields are zeroed.
							updateMultiFileValue.updateType = clsMftDatabase.UPDATE_SORT_LIST_TYPE.DELETE;
							updateMultiFileValue.nParentMftRecordNo = -1;
							updateMultiFileValue.sFileName = sFileName;
							updateMultiFileValue.nFileAttribute = 0;
							updateMultiFileValue.nCreateTime = 0;
							updateMultiFileValue.nUpdateTime = 0;
							updateMultiFileValue.nFileSize = 0;
							updateMultiFileValue.nExtensionBytes = 0;
							updateMultiFileValue.byteFuzzyFileName = null;
							updateMultiFileValue.nFuzzyFileNameBytes = 0;
							dicUpdateMultiFileList[nUpdateMultiFileRecordNo].Add( updateMultiFileValue );

							return true;
						}
					}
				}

				//--- MFTレコードデータあり
				// ファイル種類
				fileType = FILE_TYPE.UNKNOWN;

				// 親MFTレコード番号
				nParentMftRecordNo = 0;

				// 作成日時（Unix時間）
				nCreateTime = 0;

				// 更新日時（Unix時間）
				nUpdateTime = 0;

				// 属性
				nAttribute = 0;

				// ファイルサイズ
				nFileSize = -1;

				// 標準情報取得済みフラグ
				bHardLinkChangeFlag = false;

				// ショートファイル名発見フラグ
				bShortNameFlag = false;

				// ファイル名
				sFileName = "";

				// あいまい検索用ファイル名
				byteFuzzyFileName = null;
				// All of these are reset again because the delete branches above may have filled
				// them from the database before falling through.
				nFuzzyFileNameBytes = 0;

				// 拡張子長
				nExtensionBytes = 0;

				// MFTレコードデータ取得部
				if ( nUpdateMftBytes > 44 ) {
					// MFTレコードの開始位置を取得
					int nReadPos = nOffset + 12 + 12;

					// 先頭文字列のFILEをチェック
					if ( byteMftJournalDataBuf[ nReadPos ] != 'F' || byteMftJournalDataBuf[ nReadPos + 1 ] != 'I' || byteMftJournalDataBuf[ nReadPos + 2 ] != 'L' || byteMftJournalDataBuf[ nReadPos + 3 ] != 'E' ) {
						// Parsing runs only when more than 44 record bytes are attached, otherwise
						// fileType stays UNKNOWN and nothing is registered; the record is read 12
						// bytes past the end of the header, and a missing FILE signature ends with
						// false.
						common.clsLogger.WriteLog( LogLevel.ERROR, "更新MFTジャーナルデータ反映 MFTレコード読み込み対象外(先頭以外)エラー : " + common.clsDriveID.GetDriveLetter( byteDriveID ) + "  MFTレコード番号=" + nUpdateMftRecordNo.ToString() + "  読み込み位置=" + nReadPos.ToString() );
						return false;
					}

					// MFTレコード番号取得
					int nGetMftRecordNumber = (int)BitConverter.ToUInt32( byteMftJournalDataBuf, nReadPos + 44 );
					// Offset 44 of the NTFS file record header holds the record's own number; a
					// record that does not match the journal entry is skipped as a success.
					if ( nGetMftRecordNumber != nUpdateMftRecordNo ) {
						common.clsLogger.WriteLog( LogLevel.DEBUG, "更新MFTジャーナルデータ反映 ジャーナル内MFTレコード番号不一致（更新を反映せずに正常終了） : " + common.clsDriveID.GetDriveLetter( byteDriveID ) + "  MFTレコード番号=" + nUpdateMftRecordNo.ToString() + "  ジャーナル内MFTレコード番号=" + nGetMftRecordNumber.ToString() );
						return true;
					}

					// ファイル種類（ファイルorフォルダー）取得
					if ( byteMftJournalDataBuf[ nReadPos + 22 ] == 1 ) {
						// The header flags at offset 22 must be exactly 1 (in use) or 3 (in use
						// and directory); any other value, including a record no longer in use,
						// returns false.
						fileType = FILE_TYPE.FILE;
					} else if ( byteMftJournalDataBuf[ nReadPos + 22 ] == 3 ) {
						fileType = FILE_TYPE.FOLDER;
					} else {
						// 異常データ読込防止
						common.clsLogger.WriteLog( LogLevel.WARNING, "更新MFTジャーナルデータ反映 ファイル種類 ファイル・フォルダ以外 : " + common.clsDriveID.GetDriveLetter( byteDriveID ) + "  レコード番号=" + nUpdateMftRecordNo.ToString() );
						return false;
					}

					// MFT属性はMFTレコード先頭位置から何バイト目に存在するかデータを取得
					int nNextReadPos = (int)BitConverter.ToInt16( byteMftJournalDataBuf, nReadPos + 20 );
					// Offset 20 gives the first attribute's position within the record; it must
					// fall inside the 1024 bytes the loop treats as the record.
					if ( nNextReadPos < 0 || nNextReadPos >= 1024 ) {
						common.clsLogger.WriteLog( LogLevel.WARNING, "更新MFTジャーナルデータ反映 MFT属性開始位置不正 : " + common.clsDriveID.GetDriveLetter( byteDriveID ) + "  レコード番号=" + nUpdateMftRecordNo.ToString() + "  属性開始位置=" + nNextReadPos.ToString() );
						return false;
					}
					nNextReadPos += nReadPos;

					// Start of the attribute being parsed, used after each step to detect a length
					// that fails to move forward.
					int nMftRecordStartPoint = nNextReadPos;

					// Attributes are walked back to back until the 0xFF end marker, the end of the
					// 1024-byte window or an early exit; only the first byte of each type code is
					// compared.
					while ( nNextReadPos < nReadPos + 1024 ) {
						// MFT属性のヘッダ部分の属性種類を取得
						byte byteAttribute = byteMftJournalDataBuf[ nNextReadPos ];
						if ( byteAttribute == 0xFF ) {
							//--- 属性終端の場合は終了
							break;
						} else {
							nMftRecordStartPoint = nNextReadPos;

							// MFT属性のヘッダ部分の異常判定
							int nMftAttributeSize = (int)BitConverter.ToUInt32( byteMftJournalDataBuf, nNextReadPos + 4 );
							// Offset 4 of the attribute holds its total length; zero, or a value
							// above int.MaxValue that turns negative after the cast, ends the
							// entry with false.
							if ( nMftAttributeSize <= 0 ) {
								common.clsLogger.WriteLog( LogLevel.WARNING, "更新MFTジャーナルデータ反映 MFT属性データバイト数取得不正 : " + common.clsDriveID.GetDriveLetter( byteDriveID ) + "  レコード番号=" + nUpdateMftRecordNo.ToString() + " : 属性データバイト数=" + nMftAttributeSize.ToString() );
								return false;
							}

							// 属性ヘッダの長さを取得
							int nMftAttributeHeaderSize = 24;
							// Byte 8 is nonzero for a non-resident attribute, whose header length
							// is taken from the 16-bit value at offset 10; resident headers are
							// taken as 24 bytes.
							if ( byteMftJournalDataBuf[ nNextReadPos + 8 ] != 0 ) {
								nMftAttributeHeaderSize = (int)BitConverter.ToUInt16( byteMftJournalDataBuf, nNextReadPos + 10 );
							} else {
								// ファイルサイズを常駐$DATA属性から取得
								if ( byteAttribute == 0x80 ) {
									// For a resident $DATA attribute the 32-bit value at offset 16
									// is the content length, used as the file size; the
									// non-resident case is read in the switch below.
									nFileSize = (int)BitConverter.ToUInt32( byteMftJournalDataBuf, nNextReadPos + 16 );
								}
							}
							// The position now points past the header at the attribute's content.
							nNextReadPos += nMftAttributeHeaderSize;

							// 属性ヘッダ部分は種類ごとに分岐
							switch ( byteAttribute ) {
								// $STANDARD_INFORMATION content: creation time at 0, modification
								// time at 8 and the Windows attribute bits at 32.
								case 0x10:	// 標準情報
									// 作成日時（FILETIMEをUnix時間に変換）８バイト
									if ( byteMftJournalDataBuf.Length <= nNextReadPos + 32 + 7 ) {
										common.clsLogger.WriteLog( LogLevel.ERROR, "更新MFTジャーナルデータ反映 MFTレコードバッファ取得サイズ不正 : " + common.clsDriveID.GetDriveLetter( byteDriveID ) + "  MFTレコード番号=" + nUpdateMftRecordNo.ToString() + "  MFT属性データバイト数=" + ( nNextReadPos + 32 + 7 ).ToString() + "  バッファサイズ=" + byteMftJournalDataBuf.Length.ToString() );
										return false;
									}

									// The length check above covers the last byte read from this
									// attribute, offset 32 + 7; the eight bytes here are assembled
									// little-endian into a FILETIME of 100 ns ticks since 1601.
									Int64 nTemp = byteMftJournalDataBuf[ nNextReadPos ] + ( (long)byteMftJournalDataBuf[ nNextReadPos + 1 ] << 8 ) + ( (long)byteMftJournalDataBuf[ nNextReadPos + 2 ] << 16 ) + ( (long)byteMftJournalDataBuf[ nNextReadPos + 3 ] << 24 ) + ( (long)byteMftJournalDataBuf[ nNextReadPos + 4 ] << 32 ) + ( (long)byteMftJournalDataBuf[ nNextReadPos + 5 ] << 40 ) + ( (long)byteMftJournalDataBuf[ nNextReadPos + 6 ] << 48 ) + ( (long)byteMftJournalDataBuf[ nNextReadPos + 7 ] << 56 );
									nCreateTime = 0;
									// 116444736000000000 is the FILETIME of 1970-01-01 and
									// 159394408950000000 is 4294967295 seconds later, the largest
									// uint; times outside give 0. Example: 116444736600000000
									// gives 600000000 / 10000000 = 60.
									if ( nTemp >= 116444736000000000 && nTemp <= 159394408950000000 ) {
										// 1970/1/1からUnix時間（uint）の最大値までの範囲のみ変換
										nCreateTime = (uint)( ( nTemp - 116444736000000000 ) / 10000000 );
									}

									// 更新日時（FILETIMEをUnix時間に変換）
									nTemp = byteMftJournalDataBuf[ nNextReadPos + 8 ] + ( (long)byteMftJournalDataBuf[ nNextReadPos + 8 + 1 ] << 8 ) + ( (long)byteMftJournalDataBuf[ nNextReadPos + 8 + 2 ] << 16 ) + ( (long)byteMftJournalDataBuf[ nNextReadPos + 8 + 3 ] << 24 ) + ( (long)byteMftJournalDataBuf[ nNextReadPos + 8 + 4 ] << 32 ) + ( (long)byteMftJournalDataBuf[ nNextReadPos + 8 + 5 ] << 40 ) + ( (long)byteMftJournalDataBuf[ nNextReadPos + 8 + 6 ] << 48 ) + ( (long)byteMftJournalDataBuf[ nNextReadPos + 8 + 7 ] << 56 );
									nUpdateTime = 0;
									if ( nTemp >= 116444736000000000 && nTemp <= 159394408950000000 ) {
										nUpdateTime = (uint)( ( nTemp - 116444736000000000 ) / 10000000 );
									}

									// 属性
									ulong nBitFlag = byteMftJournalDataBuf[ nNextReadPos + 32 ] + ( (ulong)byteMftJournalDataBuf[ nNextReadPos + 32 + 1 ] << 8 ) + ( (ulong)byteMftJournalDataBuf[ nNextReadPos + 32 + 2 ] << 16 ) + ( (ulong)byteMftJournalDataBuf[ nNextReadPos + 32 + 3 ] << 24 ) + ( (ulong)byteMftJournalDataBuf[ nNextReadPos + 32 + 4 ] << 32 ) + ( (ulong)byteMftJournalDataBuf[ nNextReadPos + 32 + 5 ] << 40 ) + ( (ulong)byteMftJournalDataBuf[ nNextReadPos + 32 + 6 ] << 48 ) + ( (ulong)byteMftJournalDataBuf[ nNextReadPos + 32 + 7 ] << 56 );
									// ディレクトリ
									if ( ( nBitFlag & 0x10000000UL ) == 0x10000000UL ) {
										// Each recognised attribute bit is copied into the 16-bit
										// value, 0x10000000 is mapped onto the ordinary directory
										// bit 0x10, and bits not listed are dropped.
										nAttribute += 0x10;
									}
									// 再解析ポイント
									if ( ( nBitFlag & 0x400UL ) == 0x400UL ) {
										nAttribute += 0x400;
									}
									// 読み取り専用
									if ( ( nBitFlag & 0x1UL ) == 0x1UL ) {
										nAttribute += 0x1;
									}
									// 隠しファイル
									if ( ( nBitFlag & 0x2UL ) == 0x2UL ) {
										nAttribute += 0x2;
									}
									// システム
									if ( ( nBitFlag & 0x4UL ) == 0x4UL ) {
										nAttribute += 0x4;
									}
									// アーカイブ
									if ( ( nBitFlag & 0x20UL ) == 0x20UL ) {
										nAttribute += 0x20;
									}
									// 圧縮
									if ( ( nBitFlag & 0x800UL ) == 0x800UL ) {
										nAttribute += 0x800;
									}
									// インデックス対象外
									if ( ( nBitFlag & 0x2000UL ) == 0x2000UL ) {
										nAttribute += 0x2000;
									}
									// 暗号化
									if ( ( nBitFlag & 0x4000UL ) == 0x4000UL ) {
										nAttribute += 0x4000;
									}

									// ビットフラグ以外の属性をセット
									if ( nUpdateMftRecordNo == 5 ) {
										nAttribute += 0x10;
									}
									if ( fileType == FILE_TYPE.FOLDER ) {
										// Folders always carry 0x10; OR keeps it from being added
										// twice when the directory bit was already set.
										nAttribute |= 0x10;
									}

									// The folder early exit after the switch waits for this flag
									// together with a name.
									bHardLinkChangeFlag = true;
									break;

								// $FILE_NAME content: parent reference at 0, name length in UTF-16
								// units at 64, namespace at 65 and the name from 66.
								case 0x30:	// ファイル名
									// ファイル名の名前空間によりファイル名を採用するか判定
									byte byteOperation = byteMftJournalDataBuf[ nNextReadPos + 65 ];
									bool bAddMftAttribute = false;
									// Namespaces 0 (POSIX), 1 (Win32) and 3 (Win32 and DOS) are
									// taken as long names; a long name arriving after a DOS-only
									// name clears that name and the short flag.
									if ( ( ( byteOperation & 0x01 ) == 0x01 ) || ( byteOperation == 0 ) )	// Win32 または Win32＆Dos
									{
										bAddMftAttribute = true;
										if ( !string.IsNullOrEmpty( sFileName ) ) {
											if ( bShortNameFlag ) {
												// ファイル名取得済みかつショートファイル名取得済みはファイル名クリア
												sFileName = "";
											}
										}
										bShortNameFlag = false;

									} else if ( ( byteOperation & 0x02 ) == 0x02 ) {		// Dos
										// ファイル名取得済みの場合はショートファイル名は採用しない
										if ( !string.IsNullOrEmpty( sFileName ) ) {
											// Namespace 2 (DOS-only short name) is used only while
											// no name has been taken yet, and is flagged so it can
											// be widened after parsing.
											bAddMftAttribute = false;
										} else {
											// ファイル名取得前はショートファイル名設定
											bAddMftAttribute = true;
											bShortNameFlag = true;
										}
									}

									// 属性ヘッダのファイル名長を確認
									if ( bAddMftAttribute && byteMftJournalDataBuf[ nNextReadPos + 64 ] > 0 ) {
										// ファイル名取得時は親フォルダー取得
										nParentMftRecordNo = (int)BitConverter.ToUInt32( byteMftJournalDataBuf, nNextReadPos );

										// ファイル名長の相当を2倍にしてファイル名を取得
										int nMftFileNameBytes = byteMftJournalDataBuf[ nNextReadPos + 64 ] * 2;
										// Only the low 32 bits of the parent reference are kept as
										// the parent number; the name is decoded as UTF-16LE from
										// length × 2 bytes, so a length of 8 reads 16 bytes.
										if ( nMftFileNameBytes > 0 ) {
											int nTempReadPos = nNextReadPos + 66;
											sFileName = Encoding.Unicode.GetString( byteMftJournalDataBuf, nTempReadPos, nMftFileNameBytes );
											// Files keep every accepted name, since a record with
											// hard links holds one $FILE_NAME per link; folders
											// keep only the last name, added after the loop.
											if ( fileType == FILE_TYPE.FILE ) {

												// 複数ファイル名のある場合に備えてリストに追加
												if ( listUpdateMftJournalDatas == null ) {
													listUpdateMftJournalDatas = new List<clsUpdateMftJournalValue>();
												}

												bool bDuplicateFlag = false;
												if ( !bShortNameFlag ) {
													// 同じ親フォルダのショートファイル名があればロングファイル名で置き換える
													for ( int nSetFileNums = 0; nSetFileNums < listUpdateMftJournalDatas.Count; nSetFileNums++ ) {
														// A long name with the same drive, parent and record
														// overwrites an entry still flagged short, so a DOS
														// and Win32 pair in one folder ends as one entry,
														// while names in other folders stay separate.
														if ( listUpdateMftJournalDatas[ nSetFileNums ].byteDriveID == byteDriveID
															&& listUpdateMftJournalDatas[ nSetFileNums ].nParentMftRecordNo == nParentMftRecordNo
															&& listUpdateMftJournalDatas[ nSetFileNums ].nMftRecordNo == nUpdateMftRecordNo
															&& listUpdateMftJournalDatas[ nSetFileNums ].bShortPathFlag ) {
															listUpdateMftJournalDatas[ nSetFileNums ].byteDriveID = byteDriveID;
															listUpdateMftJournalDatas[ nSetFileNums ].nParentMftRecordNo = nParentMftRecordNo;
															listUpdateMftJournalDatas[ nSetFileNums ].nMftRecordNo = nUpdateMftRecordNo;
															listUpdateMftJournalDatas[ nSetFileNums ].sFileName = sFileName;
															listUpdateMftJournalDatas[ nSetFileNums ].bShortPathFlag = bShortNameFlag;
															bDuplicateFlag = true;	// 更新したのでスキップ
															break;
														}
													}
												}
												if ( bDuplicateFlag == false ) {
													clsUpdateMftJournalValue updateMftJournalValue = new clsUpdateMftJournalValue();
													updateMftJournalValue.byteDriveID = byteDriveID;
													updateMftJournalValue.nParentMftRecordNo = nParentMftRecordNo;
													updateMftJournalValue.nMftRecordNo = nUpdateMftRecordNo;
													updateMftJournalValue.sFileName = sFileName;
													updateMftJournalValue.bShortPathFlag = bShortNameFlag;
													listUpdateMftJournalDatas.Add( updateMftJournalValue );
												}
											}
										}
									}
									break;

								case 0x80:	// $DATA
									// ファイルサイズ未取得の場合は非常駐$DATA属性から取得
									if ( fileType == FILE_TYPE.FILE && nFileSize < 0 ) {
										// Non-resident $DATA: the 64-bit real data size sits at
										// offset 0x30 from the attribute start, reached by
										// stepping back over the header; the nFileSize < 0 test
										// keeps a size already read from a resident $DATA
										// attribute.
										nFileSize = (long)BitConverter.ToUInt64( byteMftJournalDataBuf, nNextReadPos - nMftAttributeHeaderSize + 0x30 );
									}
									break;
							}

							// フォルダーでファイル名と標準情報を取得済みであればMFT属性値取得終了
							if ( fileType == FILE_TYPE.FOLDER && !string.IsNullOrEmpty( sFileName ) ) {
								if ( bHardLinkChangeFlag ) {
									break;
								}
							}

							// 属性取得の次の位置を移動する
							nNextReadPos += ( nMftAttributeSize - nMftAttributeHeaderSize );

							// MFTレコードバッファ読み込む際、次の属性位置が解析済み位置になっていないか判定
							if ( nMftRecordStartPoint >= nNextReadPos ) {
								// 無限ループの防止
								common.clsLogger.WriteLog( LogLevel.WARNING, "更新MFTジャーナルデータ反映 前回読み込み位置より前を読込のため、レコード内部解析中断 : " + common.clsDriveID.GetDriveLetter( byteDriveID ) + "  レコード番号=" + nUpdateMftRecordNo.ToString() );
								// The next attribute starts at this attribute's start plus its
								// length; if that does not move past the current start, as after
								// an int overflow, parsing ends with whatever was gathered.
								break;
							}
						}
					}
				}

				// フォルダーの場合は取得したフォルダ名をリストに追加
				if ( fileType == FILE_TYPE.FOLDER ) {
					// A folder always yields exactly one entry, even when no usable name was
					// found, in which case the name is empty.
					if ( listUpdateMftJournalDatas == null ) {
						listUpdateMftJournalDatas = new List<clsUpdateMftJournalValue>();
					}

					clsUpdateMftJournalValue updateMftJournalValue = new clsUpdateMftJournalValue();
					updateMftJournalValue.byteDriveID = byteDriveID;
					updateMftJournalValue.nParentMftRecordNo = nParentMftRecordNo;
					updateMftJournalValue.nMftRecordNo = nUpdateMftRecordNo;
					updateMftJournalValue.sFileName = sFileName;
					updateMftJournalValue.bShortPathFlag = bShortNameFlag;
					updateMftJournalValue.nExtensionBytes = nExtensionBytes;
					listUpdateMftJournalDatas.Add( updateMftJournalValue );
				}

				// ファイル名リストを処理
				if ( listUpdateMftJournalDatas != null && listUpdateMftJournalDatas.Count > 0 ) {
					// ファイル名からあいまい検索用ファイル名を取得
					for ( int nSetFileNums = 0; nSetFileNums < listUpdateMftJournalDatas.Count; nSetFileNums++ ) {

						//-----
						// ショートネームの場合はロング名に戻せるのであれば戻して取得
						//-----
						if ( listUpdateMftJournalDatas[ nSetFileNums ].bShortPathFlag ) {
							// 親フォルダーパスを取得
							string sFileFolderPath = Program.mftDatabase.GetFolderPath( listUpdateMftJournalDatas[ nSetFileNums ].byteDriveID, listUpdateMftJournalDatas[ nSetFileNums ].nParentMftRecordNo );

							// 本来のファイル名に変換
							string sFileShortPath = clsPrepareFolderPath.GetFolderAndFilePath( sFileFolderPath, listUpdateMftJournalDatas[ nSetFileNums ].sFileName );
							// A short name is widened with GetLongPathName on the live path; a
							// return of 0 means failure and one at or above the capacity means the
							// buffer was too small, and in both cases the short name is kept.
							if ( !string.IsNullOrEmpty( sFileShortPath ) ) {
								StringBuilder sbFileLongPath = new StringBuilder( 65535 ); // Unicode文字数
								int Sects = common.clsWinAPI.GetLongPathName( sFileShortPath, sbFileLongPath, sbFileLongPath.Capacity );
								if ( Sects > 0 && Sects < sbFileLongPath.Capacity ) { // 失敗時・バッファ不足時は変換しない
									string sLongFileName = System.IO.Path.GetFileName( sbFileLongPath.ToString() );
									if ( !string.IsNullOrEmpty( sLongFileName ) ) {
										listUpdateMftJournalDatas[ nSetFileNums ].bShortPathFlag = false;
										listUpdateMftJournalDatas[ nSetFileNums ].sFileName = sLongFileName;
										common.clsLogger.WriteLog( LogLevel.DEBUG, "更新MFTジャーナルデータ反映 ショートパス変換 : " + common.clsDriveID.GetDriveLetter( byteDriveID ) + "  親MFTレコード番号=" + listUpdateMftJournalDatas[ nSetFileNums ].nParentMftRecordNo.ToString() + "  MFTレコード番号=" + nUpdateMftRecordNo.ToString() + "  ファイル名=" + sFileShortPath + "→" + listUpdateMftJournalDatas[ nSetFileNums ].sFileName );
									}
								}
							}
						}

						// フォルダーの場合は関数内で拡張子を探さないようにする
						bool bFileFlag = false;
						if ( fileType == FILE_TYPE.FOLDER ) {
							bFileFlag = false;
						} else {
							bFileFlag = true;
						}

						// ConvertFuzzyFileName fills the entry's fuzzy name, its byte length and
						// the extension length from the UTF-16 bytes of the name; its other
						// outputs are discarded.
						byte[] sWork2 = Encoding.Unicode.GetBytes( listUpdateMftJournalDatas[ nSetFileNums ].sFileName );
						int nWork2 = 0;
						int nWork3 = 0;
						ushort nAweUseFuzzy = 0;
						short nWorkMatchScore = 0;
						string sWork4 = "";
						int nWorkRemoveFileEndBytes = 0;
						int nWorkFileEndBytes = 0;
						int nWork5 = 0;
						if ( Program.mftDatabase.ConvertFuzzyFileName( sWork2, 0, sWork2.Length, bFileFlag, 0, ref listUpdateMftJournalDatas[ nSetFileNums ].byteFuzzyFileName, ref listUpdateMftJournalDatas[ nSetFileNums ].nFuzzyFileNameBytes, ref nWork2, ref listUpdateMftJournalDatas[ nSetFileNums ].nExtensionBytes, ref nWork3, ref nAweUseFuzzy, ref nWorkMatchScore, ref sWork4, ref nWorkRemoveFileEndBytes, ref nWorkFileEndBytes, ref nWork5 ) == false ) {
							common.clsLogger.WriteLog( LogLevel.ERROR, "更新MFTジャーナルデータ反映 あいまい検索ファイル名取得エラー : " + common.clsDriveID.GetDriveLetter( byteDriveID ) + "  MFTレコード番号=" + nUpdateMftRecordNo.ToString() + "  ファイル名=" + listUpdateMftJournalDatas[ nSetFileNums ].sFileName );
							break;	// ループを抜ける
						}
						sWork2 = null;
					}
				}

				// フォルダーの場合は検索用データを取得
				if ( fileType == FILE_TYPE.FOLDER ) {
					// 先頭のデータのファイル名を表示データ、あいまい検索用ファイル名等を取得
					sFileName = listUpdateMftJournalDatas[ 0 ].sFileName;
					// Folder values come from the single entry added after parsing, with the fuzzy
					// bytes copied into a new array of exactly the reported length.
					nFuzzyFileNameBytes = listUpdateMftJournalDatas[ 0 ].nFuzzyFileNameBytes;
					byteFuzzyFileName = new byte[ listUpdateMftJournalDatas[ 0 ].nFuzzyFileNameBytes ];
					if ( nFuzzyFileNameBytes > 0 ) {
						System.Array.Copy( listUpdateMftJournalDatas[ 0 ].byteFuzzyFileName, byteFuzzyFileName, listUpdateMftJournalDatas[ 0 ].nFuzzyFileNameBytes );
					}
					bShortNameFlag = listUpdateMftJournalDatas[ 0 ].bShortPathFlag;
					nExtensionBytes = listUpdateMftJournalDatas[ 0 ].nExtensionBytes;
				}

				// 登録区分判定
				if ( fileType == FILE_TYPE.FOLDER ) {
					// フォルダーの場合
					clsMftDatabase.UPDATE_SORT_LIST_TYPE updateSortListType = clsMftDatabase.UPDATE_SORT_LIST_TYPE.ADD;
					// These receive the stored folder state; for a new folder they keep their
					// defaults, so the queued entry gets a before parent of -1 and no before fuzzy
					// name.
					int nOldParentMftRecordNo = -1;
					string sOldBeforeFileName = "";
					byte[] byteOldBeforeFuzzyFileName = null;
					int nOldBeforeFuzzyFileNameBytes = 0;
					uint nOldCreateTime = 0;
					uint nOldUpdateTime = 0;
					ushort nOldAttribute = 0;
					// MFTレコードがフォルダー情報として登録済みかどうかで処理判断
					if ( Program.mftDatabase.IsFolder( byteDriveID, nUpdateMftRecordNo ) == false ) {
						// フォルダ情報未登録の場合
						updateSortListType = clsMftDatabase.UPDATE_SORT_LIST_TYPE.ADD;

						// A new folder is registered with the directory bit forced on, no parent
						// path list and a sub-sort position of -1, then added to the folder N-gram
						// index with no old value.
						clsMftDatabase.clsFolderInfoValue folderInfoValue = new clsMftDatabase.clsFolderInfoValue();
						folderInfoValue.nParentMftRecordNo = nParentMftRecordNo;
						folderInfoValue.sFolderName = sFileName;
						folderInfoValue.byteFuzzyFileName = new byte[ nFuzzyFileNameBytes ];
						if ( nFuzzyFileNameBytes > 0 ) {
							System.Array.Copy( byteFuzzyFileName, 0, folderInfoValue.byteFuzzyFileName, 0, nFuzzyFileNameBytes );
						}
						folderInfoValue.nFileAttribute = nAttribute;
						// フォルダ属性を付与
						folderInfoValue.nFileAttribute |= 0x10;
						folderInfoValue.nCreateTime = nCreateTime;
						folderInfoValue.nUpdateTime = nUpdateTime;
						folderInfoValue.listParentFolderPathMftRecordNo = null;
						folderInfoValue.nSubSortPathFileListPos = -1;

						// フォルダー情報をMFTレコードDBに登録
						if ( Program.mftDatabase.RegistFolderInfo( byteDriveID, nUpdateMftRecordNo, folderInfoValue ) == false ) {
							common.clsLogger.WriteLog( LogLevel.ERROR, "更新MFTレコードDB反映 フォルダ情報更新エラー : " + common.clsDriveID.GetDriveLetter( byteDriveID ) + "  MFTレコード番号=" + nUpdateMftRecordNo.ToString() );
							return false;
						}

						// フォルダN-gramリストに追加
						if ( Program.mftDatabase.UpdateFolderNameNgramIndex( byteDriveID, nUpdateMftRecordNo, byteFuzzyFileName,
																			 0, nFuzzyFileNameBytes, null, 0, 0 ) == false ) {
							common.clsLogger.WriteLog( LogLevel.ERROR, "更新MFTレコードDB反映 フォルダN-gramインデックス登録エラー : " + common.clsDriveID.GetDriveLetter( byteDriveID ) + "  MFTレコード番号=" + nUpdateMftRecordNo.ToString() );
							return false;
						}

					} else {
						// フォルダ情報登録済みの場合
						updateSortListType = clsMftDatabase.UPDATE_SORT_LIST_TYPE.UPDATE;

						// 変更前のフォルダー情報を取得
						if ( Program.mftDatabase.GetFolderInfo( byteDriveID, nUpdateMftRecordNo, ref nOldParentMftRecordNo, ref nOldAttribute, ref nOldCreateTime, ref nOldUpdateTime,
																ref sOldBeforeFileName, ref byteOldBeforeFuzzyFileName, ref nOldBeforeFuzzyFileNameBytes ) == false ) {
							// An existing folder whose stored details cannot be read ends the
							// entry with false before anything is changed.
							common.clsLogger.WriteLog( LogLevel.WARNING, "更新MFTレコードDB反映 フォルダ情報取得エラー : " + common.clsDriveID.GetDriveLetter( byteDriveID ) + "  MFTレコード番号=" + nUpdateMftRecordNo.ToString() );
							return false;
						}

						// フォルダ情報を更新
						if ( Program.mftDatabase.UpdateFolderInfo( byteDriveID, nUpdateMftRecordNo, nAttribute, nCreateTime, nUpdateTime,
																	nParentMftRecordNo, sFileName,
																	byteFuzzyFileName, 0, nFuzzyFileNameBytes ) == false ) {
							common.clsLogger.WriteLog( LogLevel.ERROR, "更新MFTレコードDB反映 フォルダ情報更新エラー : " + common.clsDriveID.GetDriveLetter( byteDriveID ) + "  MFTレコード番号=" + nUpdateMftRecordNo.ToString() );
							return false;
						}

						// フォルダN-gramリスト更新
						if ( !sFileName.Equals( sOldBeforeFileName ) ) {
							// フォルダN-gramインデックス更新
							if ( Program.mftDatabase.UpdateFolderNameNgramIndex( byteDriveID, nUpdateMftRecordNo,
																				byteFuzzyFileName, 0, nFuzzyFileNameBytes,
																				byteOldBeforeFuzzyFileName, 0, nOldBeforeFuzzyFileNameBytes ) == false ) {
								// The index is updated only when the display name changed, passing
								// the new fuzzy name with the stored one as the old value.
								common.clsLogger.WriteLog( LogLevel.ERROR, "更新MFTレコードDB反映 フォルダN-gramインデックス更新エラー : " + common.clsDriveID.GetDriveLetter( byteDriveID ) + "  MFTレコード番号=" + nUpdateMftRecordNo.ToString() );
								return false;
							}
						}
					}

					// フォルダソートリストに追加
					clsMftDatabase.clsUpdateSortListValue updateMftJournalValue = new clsMftDatabase.clsUpdateSortListValue();
					updateMftJournalValue.byteDriveID = byteDriveID;
					updateMftJournalValue.nParentMftRecordNo = nParentMftRecordNo;
					updateMftJournalValue.nMftRecordNo = nUpdateMftRecordNo;
					updateMftJournalValue.byteFuzzyFileName = byteFuzzyFileName;
					updateMftJournalValue.nFuzzyFileNameBytes = nFuzzyFileNameBytes;
					updateMftJournalValue.sFileName = sFileName;
					updateMftJournalValue.updateSortListType = updateSortListType;
					updateMftJournalValue.nBeforeParentMftRecordNo = nOldParentMftRecordNo;
					// The stored fuzzy name is copied into a new array only when its stored length
					// is positive; otherwise the before value is null.
					if ( nOldBeforeFuzzyFileNameBytes <= 0 ) {
						updateMftJournalValue.byteBeforeFuzzyFileName = null;
					} else {
						updateMftJournalValue.byteBeforeFuzzyFileName = new byte[ nOldBeforeFuzzyFileNameBytes ];
						System.Array.Copy( byteOldBeforeFuzzyFileName, 0, updateMftJournalValue.byteBeforeFuzzyFileName, 0, nOldBeforeFuzzyFileNameBytes );
					}
					updateMftJournalValue.nBeforeFuzzyFileNameBytes = nOldBeforeFuzzyFileNameBytes;
					listUpdateSortFolderList.Add( updateMftJournalValue );

				} else if ( fileType == FILE_TYPE.FILE ) {
					// ハードリンク変更の場合（USN_REASON_HARD_LINK_CHANGE）
					if ( ( nUpdateReason & 0x10000u ) == 0x10000u ) {
						// On a hard-link change nothing goes through RegistUpdateFileInfo; every
						// parsed name is queued as an UPDATE in the multi-name dictionary with the
						// record's shared attributes, times and size.
						common.clsLogger.WriteLog( LogLevel.DEBUG, "ハードリンク変更発生（複数ファイル名更新情報に追加） : " + common.clsDriveID.GetDriveLetter( byteDriveID ) + "  MFTレコード番号=" + nUpdateMftRecordNo.ToString() );

						// MFTレコードデータ内にファイル名取得
						if ( listUpdateMftJournalDatas == null || listUpdateMftJournalDatas.Count <= 0 ) {
							common.clsLogger.WriteLog( LogLevel.WARNING, "更新MFTレコード情報 ハードリンク変更情報未登録" );
						} else {
							common.clsLogger.WriteLog( LogLevel.DEBUG, "更新MFTレコード情報 複数ファイル名更新情報リスト追加 : " + listUpdateMftJournalDatas.Count.ToString() + "件  " + common.clsDriveID.GetDriveLetter( byteDriveID ) + "  MFTレコード番号=" + nUpdateMftRecordNo.ToString() );

							// ファイル情報を更新
							foreach ( clsUpdateMftJournalValue dispData in listUpdateMftJournalDatas ) {
								// 複数ファイル名更新情報に追加
								ulong nUpdateMultiFileRecordNo = (ulong)nUpdateMftRecordNo + ( (ulong)byteDriveID << 32 );
								// Same drive-and-record key as the delete path.
								if ( !dicUpdateMultiFileList.ContainsKey( nUpdateMultiFileRecordNo ) ) {
									dicUpdateMultiFileList.Add( nUpdateMultiFileRecordNo, new List<clsMftDatabase.clsUpdateMultiFileValue>() );
								}

								clsMftDatabase.clsUpdateMultiFileValue updateMultiFileValue = new clsMftDatabase.clsUpdateMultiFileValue();
								updateMultiFileValue.updateType = clsMftDatabase.UPDATE_SORT_LIST_TYPE.UPDATE;
								updateMultiFileValue.nParentMftRecordNo = dispData.nParentMftRecordNo;
								updateMultiFileValue.sFileName = dispData.sFileName;
								updateMultiFileValue.nFileAttribute = nAttribute;
								updateMultiFileValue.nCreateTime = nCreateTime;
								updateMultiFileValue.nUpdateTime = nUpdateTime;
								updateMultiFileValue.nFileSize = nFileSize;
								updateMultiFileValue.nExtensionBytes = dispData.nExtensionBytes;
								// Each name's fuzzy bytes are copied into a new array of the full
								// array length, while the byte count is taken from the entry.
								updateMultiFileValue.byteFuzzyFileName = new byte[ dispData.byteFuzzyFileName.Length ];
								Array.Copy( dispData.byteFuzzyFileName, updateMultiFileValue.byteFuzzyFileName, dispData.byteFuzzyFileName.Length );
								updateMultiFileValue.nFuzzyFileNameBytes = dispData.nFuzzyFileNameBytes;
								dicUpdateMultiFileList[ nUpdateMultiFileRecordNo ].Add( updateMultiFileValue );

								common.clsLogger.WriteLog( LogLevel.DEBUG, "更新MFTレコード情報 複数ファイル名更新情報リスト追加値 : 親MFTレコード番号=" + dispData.nParentMftRecordNo.ToString() + "  " + updateMultiFileValue.sFileName );
							}
						}

					} else {
						//--------------------
						// ファイル処理
						//--------------------
						// リスト件数が0件の場合は該当なし
						if ( listUpdateMftJournalDatas == null || listUpdateMftJournalDatas.Count <= 0 ) {
							common.clsLogger.WriteLog( LogLevel.DEBUG, "ファイル名未登録 : " + common.clsDriveID.GetDriveLetter( byteDriveID ) + "  レコード番号=" + nUpdateMftRecordNo.ToString() + "  更新理由0x" + nUpdateReason.ToString( "X8" ) );
						} else {
							// Stored state of the record, used to choose ADD or UPDATE and as the
							// before values of the queued entry.
							int nOldParentMftRecordNo = 0;
							ushort nOldAttribute = 0;
							uint nOldCreateTime = 0;
							uint nOldUpdateTime = 0;
							long nOldFileSize = 0;
							int nOldExtensionBytes = 0;
							string sOldBeforeFileName = "";
							byte[] byteOldBeforeFuzzyFileName = null;
							int nOldBeforeFuzzyFileNameBytes = 0;
							if ( Program.mftDatabase.GetFileName( byteDriveID, nUpdateMftRecordNo, 0
																  , ref nOldParentMftRecordNo, ref nOldAttribute, ref nOldCreateTime, ref nOldUpdateTime
																  , ref nOldFileSize, ref nOldExtensionBytes, ref sOldBeforeFileName, ref byteOldBeforeFuzzyFileName, ref nOldBeforeFuzzyFileNameBytes ) == false ) {
								// An unregistered file is treated as new: its parent is reset to
								// 0, not -1, so a single name takes the single-name path as ADD.
								common.clsLogger.WriteLog( LogLevel.DEBUG, "ファイル情報未登録 : " + common.clsDriveID.GetDriveLetter( byteDriveID ) + "  レコード番号=" + nUpdateMftRecordNo.ToString() );
								// ファイル情報を取得できなくても強制終了しない
								nOldParentMftRecordNo = 0;
								nOldAttribute = 0;
								nOldCreateTime = 0;
								nOldUpdateTime = 0;
								nOldFileSize = 0;
								nOldExtensionBytes = 0;
								sOldBeforeFileName = "";
								byteOldBeforeFuzzyFileName = null;
								nOldBeforeFuzzyFileNameBytes = 0;
							}

							// Only a record not stored as multi-name (parent -1) that now has
							// exactly one name is updated directly; two or more names, or a stored
							// multi-name record, go to the dictionary.
							if ( nOldParentMftRecordNo != -1 && listUpdateMftJournalDatas.Count == 1 ) {

								//--- 単一ファイル名の場合は更新ファイル情報で反映
								foreach ( clsUpdateMftJournalValue dispMftData in listUpdateMftJournalDatas ) {
									// The trailing false, false flags differ from the delete path,
									// which passes true for the first of them.
									if ( Program.mftDatabase.RegistUpdateFileInfo( dispMftData.byteDriveID, dispMftData.nParentMftRecordNo, dispMftData.nMftRecordNo
																				   , nAttribute, nCreateTime, nUpdateTime, nFileSize, dispMftData.nExtensionBytes
																				   , dispMftData.sFileName, dispMftData.byteFuzzyFileName, dispMftData.nFuzzyFileNameBytes, false, false ) == false ) {
										common.clsLogger.WriteLog( LogLevel.ERROR, "更新ファイル情報追加エラー（ファイル名 1件） : " + common.clsDriveID.GetDriveLetter( byteDriveID ) + "  MFTレコード番号=" + nUpdateMftRecordNo.ToString() );
										return false;
									}

									// MFTレコードがファイル情報として登録済みかどうかで処理判断
									clsMftDatabase.UPDATE_SORT_LIST_TYPE updateListType = clsMftDatabase.UPDATE_SORT_LIST_TYPE.ADD;
									// A stored fuzzy name decides the type: none stored means ADD,
									// otherwise UPDATE.
									if ( nOldBeforeFuzzyFileNameBytes <= 0 ) {
										updateListType = clsMftDatabase.UPDATE_SORT_LIST_TYPE.ADD;
									} else {
										updateListType = clsMftDatabase.UPDATE_SORT_LIST_TYPE.UPDATE;
									}

									// ファイルソートリストに追加
									clsMftDatabase.clsUpdateSortListValue updateMftJournalValue = new clsMftDatabase.clsUpdateSortListValue();
									updateMftJournalValue.byteDriveID = dispMftData.byteDriveID;
									updateMftJournalValue.nParentMftRecordNo = dispMftData.nParentMftRecordNo;
									updateMftJournalValue.nMftRecordNo = dispMftData.nMftRecordNo;
									updateMftJournalValue.byteFuzzyFileName = dispMftData.byteFuzzyFileName;
									updateMftJournalValue.nFuzzyFileNameBytes = dispMftData.nFuzzyFileNameBytes;
									updateMftJournalValue.sFileName = dispMftData.sFileName;
									updateMftJournalValue.updateSortListType = updateListType;
									updateMftJournalValue.nBeforeParentMftRecordNo = nOldParentMftRecordNo;
									updateMftJournalValue.byteBeforeFuzzyFileName = byteOldBeforeFuzzyFileName;
									// The before length is taken from the stored array's length,
									// not from nOldBeforeFuzzyFileNameBytes.
									if ( byteOldBeforeFuzzyFileName != null ) {
										updateMftJournalValue.nBeforeFuzzyFileNameBytes = byteOldBeforeFuzzyFileName.Length;
									} else {
										updateMftJournalValue.nBeforeFuzzyFileNameBytes = 0;
									}
									listUpdateSortFileList.Add( updateMftJournalValue );
									// The list holds one entry on this path, so the loop body runs
									// once.
									break;
								}
							} else {
								//--- 複数ファイル名の場合は複数ファイル名更新情報に登録
								common.clsLogger.WriteLog( LogLevel.INFORMATION, "登録済みファイル情報に複数ファイル名発生（ハードリンク変更なし） : " + common.clsDriveID.GetDriveLetter( byteDriveID ) + "  MFTレコード番号=" + nUpdateMftRecordNo.ToString() + "  追加件数=" + listUpdateMftJournalDatas.Count.ToString() + "件" );

								// 複数ファイル情報登録
								foreach ( clsUpdateMftJournalValue dispData in listUpdateMftJournalDatas ) {
									// 複数ファイル名更新情報に追加
									ulong nUpdateMultiFileRecordNo = (ulong)nUpdateMftRecordNo + ( (ulong)byteDriveID << 32 );
									if ( !dicUpdateMultiFileList.ContainsKey( nUpdateMultiFileRecordNo ) ) {
										dicUpdateMultiFileList.Add( nUpdateMultiFileRecordNo, new List<clsMftDatabase.clsUpdateMultiFileValue>() );
									}

									// Same shape as the hard-link case: each name becomes an
									// UPDATE carrying the record-wide attributes, times and size.
									clsMftDatabase.clsUpdateMultiFileValue updateMultiFileValue = new clsMftDatabase.clsUpdateMultiFileValue();
									updateMultiFileValue.updateType = clsMftDatabase.UPDATE_SORT_LIST_TYPE.UPDATE;
									updateMultiFileValue.nParentMftRecordNo = dispData.nParentMftRecordNo;
									updateMultiFileValue.sFileName = dispData.sFileName;
									updateMultiFileValue.nFileAttribute = nAttribute;
									updateMultiFileValue.nCreateTime = nCreateTime;
									updateMultiFileValue.nUpdateTime = nUpdateTime;
									updateMultiFileValue.nFileSize = nFileSize;
									updateMultiFileValue.nExtensionBytes = dispData.nExtensionBytes;
									updateMultiFileValue.byteFuzzyFileName = new byte[ dispData.byteFuzzyFileName.Length ];
									Array.Copy( dispData.byteFuzzyFileName, updateMultiFileValue.byteFuzzyFileName, dispData.byteFuzzyFileName.Length );
									updateMultiFileValue.nFuzzyFileNameBytes = dispData.nFuzzyFileNameBytes;
									dicUpdateMultiFileList[ nUpdateMultiFileRecordNo ].Add( updateMultiFileValue );
								}
							}
						}
					}
				}

				// 読込サイズを設定
				nReadBytes = 12 + nUpdateMftBytes;
				// Reached by every path that did not return earlier, including entries with too
				// few record bytes to parse, which change nothing.
				return true;

			} catch ( Exception e ) {
				// Any exception, such as an index past the buffer end, is logged with a stack
				// trace and reported as false with nReadBytes 0.
				System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();
				common.clsLogger.WriteLog( LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + st.ToString() );
				nReadBytes = 0;
				return false;

			} finally {
				// オブジェクト破棄
				if ( listUpdateMftJournalDatas != null ) {
					// Clearing the list does not affect values already queued, which hold their
					// own references to the name arrays.
					listUpdateMftJournalDatas.Clear();
					listUpdateMftJournalDatas = null;
				}
			}
		}
	}
}
