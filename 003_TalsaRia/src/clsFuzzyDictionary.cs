/*
 * Builds a table that rewrites UTF-16LE file-name code units into private-use codes, running from
 * a configurable start code up to 0xF8FF, so that every character listed in one collation group
 * becomes the same code. It then orders names by those codes. The constructor loads a group list
 * and registers it. ConvertFuzzyFileName passes a name's bytes through the single-character map,
 * or through a per-first-code-unit table of longer strings when the single map holds the 0xFFFF
 * marker, and writes the result into a buffer the caller owns. CompareFileName and
 * CompareFileNameHead compare names already converted this way, using this instance's start code
 * and period code.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

using common;


namespace TalsaRia
{
	/// <summary>
	/// dicFuzzyCodeDictionary maps a code unit either to its fuzzy code or to
	/// MULTI_DICTIONARY_REGIST_CODE. dicMultiFuzzyCode maps that first code unit to encoded strings
	/// and their codes. dicMultiFuzzyCodeMaxBytes keeps the longest encoded length for each first
	/// code unit, which caps how far a match may look ahead.
	/// </summary>
	public class clsFuzzyDictionary
	{

		//--------------------
		// Constant Values
		//--------------------

		//複数登録用コード
		private const UInt16 MULTI_DICTIONARY_REGIST_CODE = 0xFFFF;

		//サロゲート文字 先頭コード
		private const UInt16 SURROGATE_PAIR_START = 0xD800;

		//サロゲート文字 最終コード
		private const UInt16 SURROGATE_PAIR_END = 0xDFFF;


		//--------------------
		// Members
		//--------------------

		//ピリオドコード 2バイト目変換用
		private UInt16 nStartConvCode = 0xF300;

		//ピリオドコード
		private UInt16 nPeriodCode = (UInt16)('.');

		//ピリオドコード 1バイト目
		private byte bytePeriodCode1 = (byte)('.');

		//ピリオドコード 2バイト目
		private byte bytePeriodCode2;

		//ピリオドのあいまい文字コード
		private UInt16 nPeriodFuzzyCode;

		//あいまい文字コード変換辞書
		private Dictionary<UInt16, UInt16> dicFuzzyCodeDictionary;

		//複数登録あいまい文字コード
		private Dictionary<UInt16, Dictionary<string, UInt16>> dicMultiFuzzyCode;

		//複数登録用一番長いバイト数辞書
		private Dictionary<UInt16, short> dicMultiFuzzyCodeMaxBytes;


		//--------------------
		// Constructor
		//--------------------

		public clsFuzzyDictionary(UInt16 nUserStartConvCode)
		{
			// A user start code is taken only if it lies above the surrogate range and at or below
			// 0xF800. For example, 0xE000 is accepted, while 0xD900 leaves the default 0xF300 in
			// place.
			try
			{
				//-----
				// Set Parameters
				//-----

				//サーバ設定値による始点コード設定
				if (nStartConvCode != nUserStartConvCode &&
					nUserStartConvCode > SURROGATE_PAIR_END &&
					nUserStartConvCode <= 0xF800)
				{
					nStartConvCode = nUserStartConvCode;
				}

				// Encoding "." as UTF-16 gives two bytes, so the period code comes from the
				// encoder and replaces the cast default.
				byte[] byteUniPeriod = UnicodeEncoding.Unicode.GetBytes(".");
				if (byteUniPeriod.Length == 2)
				{
					nPeriodCode = clsByteControl.ByteToUShort(byteUniPeriod, 0);
					bytePeriodCode1 = byteUniPeriod[0];
					bytePeriodCode2 = byteUniPeriod[1];
				}


				//-----
				// Create Dictionary
				//-----

				//カスタム照合ルールはローカル設定情報から取得
				if (Program.mainData.IsCustomCollateRule() == true)
				{
					//あいまい文字コード表登録
					if (RegistFuzzyDictionaryFunction(Program.mainData.GetCollateRuleList()) == false)
					{
						// A failed registration is only logged. The instance keeps whatever the
						// dictionaries held when registration stopped.
						clsLogger.WriteLog(LogLevel.ERROR, "検索文字変換コード表登録 : カスタム照合ルール登録エラー");
					}
				}
				else
				{
					//あいまい文字コード表登録
					if (RegistFuzzyDictionaryFunction(clsCollateRuleSetting.GetInitCollateRuleSetting()) == false)
					{
						clsLogger.WriteLog(LogLevel.ERROR, "検索文字変換コード表登録 : デフォルト照合ルール登録エラー");
					}
				}

			}
			catch (Exception ex)
			{
				StackTrace stackTrace = new StackTrace();
				// Exceptions are logged and not rethrown, so a caller never sees construction
				// fail.
				clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite + " : " + ex.ToString() + Environment.NewLine + stackTrace.ToString());
			}

		}


		//--------------------
		// Destructor
		//--------------------

		~clsFuzzyDictionary()
		{
			try
			{
				//-----
				// Delete Dictionary
				//-----

				//あいまい文字コード変換辞書
				if (dicFuzzyCodeDictionary != null)
				{
					dicFuzzyCodeDictionary.Clear();
				}

				//複数登録あいまい文字コード
				if (dicMultiFuzzyCode != null)
				{
					// Each inner table is cleared before the outer one.
					if (dicMultiFuzzyCode.Count > 0)
					{
						foreach (UInt16 nDelMultiKey in dicMultiFuzzyCode.Keys)
						{
							if (dicMultiFuzzyCode[nDelMultiKey] != null)
							{
								dicMultiFuzzyCode[nDelMultiKey].Clear();
							}
						}
					}

					dicMultiFuzzyCode.Clear();
				}

				//複数登録用一番長いバイト数辞書
				if (dicMultiFuzzyCodeMaxBytes != null)
				{
					dicMultiFuzzyCodeMaxBytes.Clear();
				}
			}
			catch (Exception ex)
			{
				StackTrace stackTrace = new StackTrace();
				clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite + " : " + ex.ToString() + Environment.NewLine + stackTrace.ToString());
			}
		}


		//--------------------
		// Main Functions
		//--------------------

		//-----
		// Convert Fuzzy
		//-----

		public bool ConvertFuzzyFileName(byte[] byteSrcFileName, int nSrcFileNamePos, int nSrcFileNameBytes, bool bChecksExtension, int nConvertFuzzyFileNameBufOffset, ref byte[] byteConvertFuzzyFileNameBuf, ref int nConvertFuzzyFileNameBytes, ref int nConvertFuzzyFileTitleBytes, ref int nConvertFuzzyFileNameExtensionBytes, ref int nFuzzyWritePos, ref UInt16 nCharCode, ref short nMultiFuzzyCodeBytes, ref string sCheckMultiCode, ref int nCheckCharPos, ref int nSrcPos, ref int nConvertBytes)
		{
			// Plain pass-through. The ref work values are overwritten, apart from the buffer,
			// which is reused when it is already large enough.
			return ConvertFuzzyFileNameFunction(byteSrcFileName, nSrcFileNamePos, nSrcFileNameBytes, bChecksExtension, nConvertFuzzyFileNameBufOffset, ref byteConvertFuzzyFileNameBuf, ref  nConvertFuzzyFileNameBytes, ref nConvertFuzzyFileTitleBytes, ref nConvertFuzzyFileNameExtensionBytes, ref nFuzzyWritePos, ref nCharCode, ref nMultiFuzzyCodeBytes, ref  sCheckMultiCode, ref nCheckCharPos, ref nSrcPos, ref nConvertBytes);
		}


		//-----
		// Compare FileName
		//-----

		public int CompareFileName(byte[] byteSrcFileName, Int64 nSrcFileNamePos, int nSrcFileNameBytes, byte[] byteDestFileName, Int64 nDestFileNamePos, int nDestFileNameBytes, bool bCompareFile, bool bAsc, ref int nWorkCheckCount, ref int nWorkCheckPos, ref UInt16 nWorkSrcCode, ref UInt16 nWorkDestCode)
		{
			// Descending order negates the ascending result. Equal names stay 0.
			return (bAsc ? CompareFileNameFunciton(byteSrcFileName, nSrcFileNamePos, nSrcFileNameBytes, byteDestFileName, nDestFileNamePos, nDestFileNameBytes, bCompareFile, ref nWorkCheckCount, ref nWorkCheckPos, ref nWorkSrcCode, ref nWorkDestCode) : CompareFileNameFunciton(byteSrcFileName, nSrcFileNamePos, nSrcFileNameBytes, byteDestFileName, nDestFileNamePos, nDestFileNameBytes, bCompareFile, ref nWorkCheckCount, ref nWorkCheckPos, ref nWorkSrcCode, ref nWorkDestCode) * -1);
		}


		/// <summary>
		/// Each head packs up to four code units into 64 bits. The comparison stops at the first
		/// zero unit.
		/// </summary>
		public int CompareFileNameHead(UInt64 nSrcFileNameHead, UInt64 nDestFileNameHead, bool bCompareFile, bool bAsc)
		{
			return (bAsc ? CompareFileNameHeadFunciton(nSrcFileNameHead, nDestFileNameHead, bCompareFile) : CompareFileNameHeadFunciton(nSrcFileNameHead, nDestFileNameHead, bCompareFile) * -1);
		}


		//--------------------
		// Sub Functions
		//--------------------

		private bool RegistFuzzyDictionaryFunction(List<List<string>> listFuzzySearchGroup)
		{
			try
			{
				//-----
				// Set Parameters
				//-----

				//あいまい文字コード変換辞書
				dicFuzzyCodeDictionary = new Dictionary<UInt16, UInt16>();

				//複数登録あいまい文字コード
				dicMultiFuzzyCode = new Dictionary<UInt16, Dictionary<string, UInt16>>();

				//複数登録用一番長いバイト数
				dicMultiFuzzyCodeMaxBytes = new Dictionary<UInt16, short>();

				//開始文字を設定
				UInt16 nCurrentCharCode = nStartConvCode;


				//-----
				// Add Period
				//-----

				//ピリオド登録
				dicFuzzyCodeDictionary.Add(nPeriodCode, nCurrentCharCode);
				// The period always receives the first code, equal to nStartConvCode and so the
				// lowest in the fuzzy range. It is registered before any group.
				nPeriodFuzzyCode = nCurrentCharCode;
				nCurrentCharCode++;


				//-----
				// Add Dictionary
				//-----

				foreach (List<string> listEachFuzzySearchGroup in listFuzzySearchGroup)
				{
					// Each group uses up one code when it ends, even if every one of its strings
					// was empty or skipped.
					foreach (string sConvertChar in listEachFuzzySearchGroup)
					{
						if (string.IsNullOrEmpty(sConvertChar) == true)
						{
							continue;
						}

						//文字バイト配列取得
						byte[] byteChar = Encoding.Unicode.GetBytes(sConvertChar);

						//文字コード取得
						UInt16 nCharCode = (UInt16)(byteChar[0] + (byteChar[1] << 8));

						//登録対象外文字コードチェック
						if (nCharCode == nPeriodCode && sConvertChar.Length == 1)
						{
							// A lone period is skipped because it already has its code. A longer
							// string that starts with a period falls through to the multi branch
							// instead.
							clsLogger.WriteLog(LogLevel.WARNING, "あいまい検索文字グループリスト登録 : 登録対象外文字コード(ピリオド) : 0x" + nCharCode.ToString("X"));
						}
						//単一登録
						else if (dicFuzzyCodeDictionary.ContainsKey(nCharCode) == false && sConvertChar.Length == 1)
						{
							// A one-character string gets its group's code. Longer strings, and
							// characters that are already mapped, go to the multi branch.
							dicFuzzyCodeDictionary.Add(nCharCode, nCurrentCharCode);
						}
						//複数登録
						else
						{
							//辞書がない場合は追加
							if (dicMultiFuzzyCode.ContainsKey(nCharCode) == false)
							{
								dicMultiFuzzyCode.Add(nCharCode, new Dictionary<string, UInt16>());
							}

							//複数文字から生成されたものの場合
							if (dicFuzzyCodeDictionary.ContainsKey(nCharCode) && dicFuzzyCodeDictionary[nCharCode] != MULTI_DICTIONARY_REGIST_CODE)
							{
								// The existing single mapping moves into the multi table under its
								// own two-byte key, so the lone character still converts to its
								// earlier code after the marker replaces it. Example: 'A' in group
								// 1 and then "AB" in group 2 gives key A → group-1 code, key AB →
								// group-2 code, and a max of 4 bytes. If the new string is that
								// same single character, the Add below gets the same key, throws,
								// and the catch returns false.
								byte[] byteAddChar = new byte[2];
								byteAddChar[0] = byteChar[0];
								byteAddChar[1] = byteChar[1];
								dicMultiFuzzyCode[nCharCode].Add(clsByteControl.BytesToHexString(byteAddChar), dicFuzzyCodeDictionary[nCharCode]);

								if (dicMultiFuzzyCodeMaxBytes.ContainsKey(nCharCode) == false)
								{
									dicMultiFuzzyCodeMaxBytes.Add(nCharCode, 2);
								}
							}

							//文字列追加
							dicMultiFuzzyCode[nCharCode].Add(clsByteControl.BytesToHexString(byteChar), nCurrentCharCode);

							//バッファサイズ設定チェック
							if (dicMultiFuzzyCodeMaxBytes.ContainsKey(nCharCode) == false)
							{
								// The max is counted in bytes. "AB" encodes to 4.
								dicMultiFuzzyCodeMaxBytes.Add(nCharCode, (short)(byteChar.Length));
							}
							else if (dicMultiFuzzyCodeMaxBytes[nCharCode] < byteChar.Length)
							{
								dicMultiFuzzyCodeMaxBytes[nCharCode] = (short)(byteChar.Length);
							}


							//複数用のあいまい文字コード表記チェック
							if (dicFuzzyCodeDictionary.ContainsKey(nCharCode) == false || dicFuzzyCodeDictionary[nCharCode] != MULTI_DICTIONARY_REGIST_CODE)
							{
								// The marker sends later lookups of this first code unit to the
								// multi table.
								dicFuzzyCodeDictionary[nCharCode] = MULTI_DICTIONARY_REGIST_CODE;
							}
						}
					}

					//次の文字へ
					nCurrentCharCode++;


					//あいまい検索コード登録数チェック
					if (nCurrentCharCode > 0xF8FF)
					{
						// The counter has passed 0xF8FF, the top of the range the comparers treat
						// as fuzzy. Later groups are not registered.
						clsLogger.WriteLog(LogLevel.ERROR, "あいまい文字コード 最大登録数オーバー : " + nCurrentCharCode.ToString());
						return false;
					}
				}

				return true;
			}
			catch (Exception ex)
			{
				StackTrace stackTrace = new StackTrace();
				clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite + " : " + ex.ToString() + Environment.NewLine + stackTrace.ToString());
				return false;
			}
		}


		private bool ConvertFuzzyFileNameFunction(byte[] byteSrcFileName, int nSrcFileNamePos, int nSrcFileNameBytes, bool bChecksExtension, int nConvertFuzzyFileNameBufOffset, ref byte[] byteConvertFuzzyFileNameBuf, ref int nConvertFuzzyFileNameBytes, ref int nConvertFuzzyFileTitleBytes, ref int nConvertFuzzyFileNameExtensionBytes, ref int nFuzzyWritePos, ref UInt16 nCharCode, ref short nMultiFuzzyCodeBytes, ref string sCheckMultiCode, ref int nCheckCharPos, ref int nSrcPos, ref int nConvertBytes)
		{
			try
			{
				//-----
				// Variables Initialize
				//-----

				nConvertFuzzyFileNameBytes = 0;
				nConvertFuzzyFileTitleBytes = 0;
				nConvertFuzzyFileNameExtensionBytes = 0;


				//-----
				// Set Parameters
				//-----

				//あいまい化作業用ファイル名バッファ設定
				if (byteConvertFuzzyFileNameBuf == null)
				{
					// The minimum needed is offset plus twice the source length. When growing, the
					// buffer gets that plus 1024, doubled. Example: offset 0 and 20 source bytes
					// need 40 and allocate 2128. Each write of 2 or 4 bytes consumes at least as
					// many source bytes, so output never exceeds input length.
					byteConvertFuzzyFileNameBuf = new Byte[(nConvertFuzzyFileNameBufOffset + (nSrcFileNameBytes * 2) + 1024) * 2];
				}
				else if (byteConvertFuzzyFileNameBuf.Length < (nConvertFuzzyFileNameBufOffset + (nSrcFileNameBytes * 2)))
				{
					Array.Resize<byte>(ref byteConvertFuzzyFileNameBuf, (nConvertFuzzyFileNameBufOffset + (nSrcFileNameBytes * 2) + 1024) * 2);
				}

				//あいまいファイル名書き込み位置
				nFuzzyWritePos = nConvertFuzzyFileNameBufOffset;

				//あいまいチェック文字位置
				nCheckCharPos = 0;

				//変換バイト数
				nConvertBytes = nSrcFileNameBytes;

				//Extension色付き処理用ファイル名位置
				nSrcPos = 0;


				//-----
				// Convert Check
				//-----

				while (nSrcPos < nConvertBytes)
				{
					//サロゲートペア前チェック
					if (byteSrcFileName.Length < nSrcFileNamePos + nCheckCharPos + 1)
					{
						// Stops once the byte at the current offset lies past the end of the
						// array. The method still returns true with the counts reached so far.
						clsLogger.WriteLog(LogLevel.WARNING, "ファイル名バッファ 長さ不足発生 : " + byteSrcFileName.Length.ToString());
						break;
					}

					//文字コードチェック
					nCharCode = (UInt16)(byteSrcFileName[nSrcFileNamePos + nCheckCharPos] + (byteSrcFileName[nSrcFileNamePos + nCheckCharPos + 1] << 8));
					// Both high and low surrogates match here. The pair is copied as 4 raw bytes,
					// never looked up, and not added to the extension counter.
					if (SURROGATE_PAIR_START <= nCharCode && nCharCode <= SURROGATE_PAIR_END)
					{
						//サロゲートペアの場合はそのまま生のコードを登録
						byteConvertFuzzyFileNameBuf[nFuzzyWritePos + 0] = byteSrcFileName[nSrcFileNamePos + nCheckCharPos + 0];
						byteConvertFuzzyFileNameBuf[nFuzzyWritePos + 1] = byteSrcFileName[nSrcFileNamePos + nCheckCharPos + 1];
						byteConvertFuzzyFileNameBuf[nFuzzyWritePos + 2] = byteSrcFileName[nSrcFileNamePos + nCheckCharPos + 2];
						byteConvertFuzzyFileNameBuf[nFuzzyWritePos + 3] = byteSrcFileName[nSrcFileNamePos + nCheckCharPos + 3];

						//位置情報
						nFuzzyWritePos += 4;
						nCheckCharPos += 4;
						nConvertFuzzyFileNameBytes += 4;

						//サロゲートペアは2文字分進める
						nSrcPos += 4;
						continue;
					}


					//拡張子色付け位置登録
					if (bChecksExtension == true && 6 <= nSrcFileNameBytes && nCharCode == nPeriodCode)
					{
						//今まで表示したのがファイル名
						nConvertFuzzyFileNameExtensionBytes = (0 - (2));
					}

					//あいまい化
					if (dicFuzzyCodeDictionary.ContainsKey(nCharCode) == false)
					{
						// An unregistered code unit is copied unchanged.
						byteConvertFuzzyFileNameBuf[nFuzzyWritePos + 0] = byteSrcFileName[nSrcFileNamePos + nCheckCharPos + 0];
						byteConvertFuzzyFileNameBuf[nFuzzyWritePos + 1] = byteSrcFileName[nSrcFileNamePos + nCheckCharPos + 1];

						nFuzzyWritePos += 2;
						nConvertFuzzyFileNameBytes += 2;
						nConvertFuzzyFileNameExtensionBytes += 2;
					}
					//複数文字コード
					else if (dicFuzzyCodeDictionary[nCharCode] == MULTI_DICTIONARY_REGIST_CODE)
					{
						//照合コード辞書登録チェック
						if (dicMultiFuzzyCode.ContainsKey(nCharCode) == false)
						{
							// Missing table entries are only logged. Nothing is written for this
							// unit, but the offsets still advance at the loop end.
							clsLogger.WriteLog(LogLevel.WARNING, "複数文字コード辞書 未登録エラー : " + nCharCode.ToString());
						}
						//照合コードバイト数辞書登録チェック
						else if (dicMultiFuzzyCodeMaxBytes.ContainsKey(nCharCode) == false)
						{
							clsLogger.WriteLog(LogLevel.WARNING, "複数文字コード最大バイト数辞書 未登録エラー : " + nCharCode.ToString());
						}
						else
						{
							//残りバイト数が登録最大バイト数より少ない場合は残数を最大とする
							nMultiFuzzyCodeBytes = dicMultiFuzzyCodeMaxBytes[nCharCode];
							// Matching tries the longest string first. It starts at the registered
							// max length, cut to the bytes left in the array, and shrinks by two
							// bytes until a key matches. The prefix length nMultiFuzzyCodeBytes *
							// 2 counts two hex characters per byte.
							if ((byteSrcFileName.Length - nSrcFileNamePos - nCheckCharPos) < nMultiFuzzyCodeBytes)
							{
								nMultiFuzzyCodeBytes = (short)(byteSrcFileName.Length - nSrcFileNamePos - nCheckCharPos);
							}

							//照合コード取得
							sCheckMultiCode = clsByteControl.BytesToHexString(byteSrcFileName, nSrcFileNamePos + nCheckCharPos, nMultiFuzzyCodeBytes);

							//照合コード比較
							while (0 < nMultiFuzzyCodeBytes)
							{
								//照合コードバイト数–辞書チェック
								if (dicMultiFuzzyCode[nCharCode].ContainsKey(sCheckMultiCode.Substring(0, nMultiFuzzyCodeBytes * 2)))
								{
									//変換結果取得 : LowByte
									byteConvertFuzzyFileNameBuf[nFuzzyWritePos + 0] = (byte)(dicMultiFuzzyCode[nCharCode][sCheckMultiCode.Substring(0, nMultiFuzzyCodeBytes * 2)] & 0x00FF);

									//変換結果取得 : HighByte
									byteConvertFuzzyFileNameBuf[nFuzzyWritePos + 1] = (byte)((dicMultiFuzzyCode[nCharCode][sCheckMultiCode.Substring(0, nMultiFuzzyCodeBytes * 2)] & 0xFF00) >> 8);

									//位置情報
									nFuzzyWritePos += 2;
									nConvertFuzzyFileNameBytes += 2;
									nConvertFuzzyFileNameExtensionBytes += 2;
									// This advances by the match length minus two, and the shared
									// +2 at the loop end covers the rest. Example: a 4-byte match
									// moves 2 here and 2 below, so both code units are consumed.
									nCheckCharPos += (short)(nMultiFuzzyCodeBytes - 2);
									nSrcPos += (nMultiFuzzyCodeBytes - 2);
									break;
								}

								//照合コード短縮
								nMultiFuzzyCodeBytes = (short)(nMultiFuzzyCodeBytes - 2);
							}

							//一致なしの場合はそのまま生のコードを登録
							if (nMultiFuzzyCodeBytes <= 0)
							{
								// No key matched, not even the 2-byte one, so the shrinking loop
								// left the count at 0 and the unit is copied raw.
								byteConvertFuzzyFileNameBuf[nFuzzyWritePos + 0] = byteSrcFileName[nSrcFileNamePos + nCheckCharPos + 0];
								byteConvertFuzzyFileNameBuf[nFuzzyWritePos + 1] = byteSrcFileName[nSrcFileNamePos + nCheckCharPos + 1];

								nFuzzyWritePos += 2;
								nConvertFuzzyFileNameBytes += 2;
								nConvertFuzzyFileNameExtensionBytes += 2;
							}
						}
					}
					//単一文字コード
					else
					{
						//変換結果取得 : LowByte
						byteConvertFuzzyFileNameBuf[nFuzzyWritePos + 0] = (byte)(dicFuzzyCodeDictionary[nCharCode] & 0x00FF);

						//変換結果取得 : HighByte
						byteConvertFuzzyFileNameBuf[nFuzzyWritePos + 1] = (byte)((dicFuzzyCodeDictionary[nCharCode] & 0xFF00) >> 8);

						//位置情報
						nFuzzyWritePos += 2;
						// Counters move by one output code unit whatever the source width. The
						// code was written low byte first, matching the UTF-16LE input.
						nConvertFuzzyFileNameBytes += 2;
						nConvertFuzzyFileNameExtensionBytes += 2;
					}

					//位置情報
					nCheckCharPos += 2;
					// The two offsets move together. nSrcPos is bounded by nConvertBytes, and
					// nCheckCharPos indexes from nSrcFileNamePos.
					nSrcPos += 2;
				}


				//-----
				// Set Default Fix Parameters
				//-----

				//暫定補正
				nConvertFuzzyFileTitleBytes = nConvertFuzzyFileNameBytes;

				// At each period, when extension checking is on and the name has at least 6 bytes,
				// the counter is reset to −2. The period's own output brings it to 0, so
				// afterwards it holds the bytes after the last period. Example: "a.txt" has 10
				// bytes and an extension count of 6, so the title is 10 − 8 = 2. With no period
				// the count equals the total, so the extension becomes 0. An extension over 255
				// bytes also becomes 0. A trailing period leaves the extension at 0 and the title
				// equal to the total.
				if (bChecksExtension == false || nSrcFileNameBytes < 6 ||
					nConvertFuzzyFileNameBytes <= nConvertFuzzyFileNameExtensionBytes || nConvertFuzzyFileNameExtensionBytes > 0x00FF)
				{
					//拡張子なし
					nConvertFuzzyFileNameExtensionBytes = 0;
				}
				else if (0 < nConvertFuzzyFileNameExtensionBytes && (nConvertFuzzyFileNameExtensionBytes + 2) <= nConvertFuzzyFileNameBytes)
				{
					//Extension位置調整
					nConvertFuzzyFileTitleBytes = (nConvertFuzzyFileNameBytes - (nConvertFuzzyFileNameExtensionBytes + 2));
				}

				return true;
			}
			catch (Exception ex)
			{
				StackTrace stackTrace = new StackTrace();
				clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite + " : " + ex.ToString() + Environment.NewLine + stackTrace.ToString());
				return false;
			}
		}


		private int CompareFileNameFunciton(byte[] byteSrcFileName, Int64 nSrcFileNamePos, int nSrcFileNameBytes, byte[] byteDestFileName, Int64 nDestFileNamePos, int nDestFileNameBytes, bool bCompareFile, ref int nWorkCheckCount, ref int nWorkCheckPos, ref UInt16 nWorkSrcCode, ref UInt16 nWorkDestCode)
		{
			try
			{
				//-----
				// Set Default Paramters
				//-----

				//作業用
				nWorkCheckCount = 0;
				nWorkCheckPos = 0;
				nWorkSrcCode = 0;
				nWorkDestCode = 0;


				//読み飛ばし
				if (nSrcFileNameBytes <= 0 && nDestFileNameBytes <= 0)
				{
					//共に最後 : 同じ文字列
					return 0;
				}
				else if (nDestFileNameBytes <= 0)
				{
					//Destが最後 : Src > Dest
					return 1;
				}
				else if (nSrcFileNameBytes <= 0)
				{
					//Srcが最後 : Src < Dest
					return -1;
				}


				//比較バイト数決定
				nWorkCheckCount = nSrcFileNameBytes / 2;
				// A zero or negative length means an empty name: two empty names are equal, and an
				// empty name sorts first. Only the code units both names have are compared.
				// Example: 10 and 6 bytes compare 3 units, then the length decides.
				if (nSrcFileNameBytes > nDestFileNameBytes)
				{
					nWorkCheckCount = nDestFileNameBytes / 2;
				}

				nWorkCheckPos = 0;


				//-----
				// Compare
				//-----
				while (nWorkCheckPos < nWorkCheckCount)
				{

					//一致比較
					nWorkSrcCode = (UInt16)(byteSrcFileName[nSrcFileNamePos + (nWorkCheckPos * 2) + 0] + (byteSrcFileName[nSrcFileNamePos + (nWorkCheckPos * 2) + 1] << 8));
					nWorkDestCode = (UInt16)(byteDestFileName[nDestFileNamePos + (nWorkCheckPos * 2) + 0] + (byteDestFileName[nDestFileNamePos + (nWorkCheckPos * 2) + 1] << 8));


					//ファイルはピリオドが高値(System.IOと合わせる)
					if (nWorkSrcCode != nWorkDestCode && bCompareFile == true)
					{
						// When comparing files, the period's code sorts ahead of any different
						// code unit.
						if (nWorkSrcCode == nPeriodFuzzyCode)
						{
							return -1;
						}
						else if (nWorkDestCode == nPeriodFuzzyCode)
						{
							return 1;
						}
					}


					//開始コード - 0xF8FFの間はあいまい文字コード
					if (nWorkSrcCode >= nStartConvCode && nWorkSrcCode <= 0xF8FF)
					{
						// Two fuzzy codes compare by value. A fuzzy code sorts before any code
						// outside the range. Example: 0xF305 against 'A' (0x0041) returns −1.
						if (nWorkDestCode >= nStartConvCode && nWorkDestCode <= 0xF8FF)
						{
							if (nWorkSrcCode < nWorkDestCode)
							{
								return -1;
							}
							else if (nWorkSrcCode > nWorkDestCode)
							{
								return 1;
							}
						}
						else
						{
							//Src < Dest
							return -1;
						}
					}
					else
					{
						// An ordinary source unit against a fuzzy destination sorts after it. Two
						// ordinary units compare by raw value.
						if (nWorkDestCode >= nStartConvCode && nWorkDestCode <= 0xF8FF)
						{
							//Src > Dest
							return 1;
						}
						else
						{
							//通常比較
							if (nWorkSrcCode < nWorkDestCode)
							{
								return -1;
							}
							else if (nWorkSrcCode > nWorkDestCode)
							{
								return 1;
							}
						}
					}

					//次のバイトへ
					nWorkCheckPos += 1;
				}


				//一致確認
				if (nSrcFileNameBytes == nDestFileNameBytes)
				{
					// With equal shared units, the shorter name sorts first.
					return 0;
				}
				else if (nSrcFileNameBytes > nDestFileNameBytes)
				{
					//Src > Dest
					return 1;
				}
				else
				{
					//Src < Dest
					return -1;
				}
			}
			catch (ThreadAbortException)
			{
				// A thread abort is logged and reported as equal.
				clsLogger.WriteLog(LogLevel.WARNING, "スレッド中断");
				return 0;
			}
			catch (Exception ex)
			{
				StackTrace stackTrace = new StackTrace();
				clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite + " : " + ex.ToString() + Environment.NewLine + stackTrace.ToString());
				return 0;
			}
		}


		private int CompareFileNameHeadFunciton(UInt64 nSrcFileNameHead, UInt64 nDestFileNameHead, bool bCompareFile)
		{
			try
			{
				// Identical heads are equal without unpacking.
				if (nSrcFileNameHead == nDestFileNameHead)
				{
					return 0;
				}

				UInt16 nWorkSrcFileNameHead = 0;
				UInt16 nWorkDestFileNameHead = 0;

				for (int nPos = 0; nPos < 4; nPos++)
				{
					// Unit nPos sits 16 × nPos bits up, so the lowest 16 bits are compared first.
					nWorkSrcFileNameHead = (UInt16)((nSrcFileNameHead >> ((16 * nPos) << 0)) & 0xFFFF);
					nWorkDestFileNameHead = (UInt16)((nDestFileNameHead >> ((16 * nPos) << 0)) & 0xFFFF);
					// A zero unit ends the name. Both ending means equal, and the shorter name
					// sorts first, as in CompareFileNameFunciton. Units after the zero are
					// ignored.
					if (nWorkSrcFileNameHead == 0 && nWorkDestFileNameHead == 0)
					{
						return 0;
					}
					if (nWorkSrcFileNameHead == 0)
					{
						return -1;
					}
					if (nWorkDestFileNameHead == 0)
					{
						return 1;
					}

					//ファイルはピリオドが高値(System.IOと合わせる)
					if (nWorkSrcFileNameHead != nWorkDestFileNameHead && bCompareFile == true)
					{
						// The period, fuzzy-range and raw-value rules match those in
						// CompareFileNameFunciton.
						if (nWorkSrcFileNameHead == nPeriodFuzzyCode)
						{
							return (-1);
						}
						else if (nWorkDestFileNameHead == nPeriodFuzzyCode)
						{
							return (1);
						}
					}

					if (nWorkSrcFileNameHead >= nStartConvCode && nWorkSrcFileNameHead <= 0xF8FF)
					{
						if (nWorkDestFileNameHead >= nStartConvCode && nWorkDestFileNameHead <= 0xF8FF)
						{
							if (nWorkSrcFileNameHead < nWorkDestFileNameHead)
							{
								return (-1);
							}
							else if (nWorkSrcFileNameHead > nWorkDestFileNameHead)
							{
								return (1);
							}
						}
						else
						{
							//Src < Dest
							return (-1);
						}
					}
					else
					{
						if (nWorkDestFileNameHead >= nStartConvCode && nWorkDestFileNameHead <= 0xF8FF)
						{
							//Src > Dest
							return (1);
						}
						else
						{
							//通常比較
							if (nWorkSrcFileNameHead < nWorkDestFileNameHead)
							{
								return (-1);
							}
							else if (nWorkSrcFileNameHead > nWorkDestFileNameHead)
							{
								return (1);
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				StackTrace stackTrace = new StackTrace();
				clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite + " : " + ex.ToString() + Environment.NewLine + stackTrace.ToString());
			}
			// This is reached only after an exception. Differing heads always meet a differing
			// unit, or a zero unit, that returns inside the loop.
			return (0);
		}

	}
}
