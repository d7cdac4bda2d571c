/*
 * Parses this thread's share of raw NTFS MFT records from a buffer that all workers read, and
 * turns each usable record into per-thread index data: folder info, fuzzy-name entries, n-gram
 * keys, extension runs and packed record-number lists. Besides fixing up the shared buffer in
 * place and calling Program.mftDatabase, the method writes only into
 * analyzeThreadValue[nThreadNo]. Its workThreadValue fields carry one record from the header
 * checks, through the attribute walk (0x10 times and flags, 0x30 names, 0x80 size), into a storage
 * loop run once per accepted name. They also carry run state from one record to the next. Runs of
 * consecutive FILE records feed SetFileNameNgramIndex and WriteCompressExtensionMftRecordNoBuffer,
 * and are flushed when the sequence breaks and once more after the loop. Cancellation or a thread
 * abort returns false without that last flush, while an exception in one record is logged and the
 * loop moves on.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using common;
using System.Diagnostics;

namespace TalsaRia
{
    public partial class clsMftControl
    {
        //------------------------------------------------------------
        // MFTレコードからファイル情報を取得してMFTデータベースを作成(スレッド別処理)
        //------------------------------------------------------------
        private bool AnalyzeGetMftRecordThread(
            int nThreadNo,
            ref byte[] byteMftReadBuffer,
            ref clsAnalyzeThreadValue[] analyzeThreadValue
        )
        {
            // Returns true when the slice is finished or the end of the buffer is reached. It
            // returns false on cancellation, on a thread abort, or on an exception that escapes
            // the per-record handler. Only element nThreadNo of analyzeThreadValue is touched, and
            // byteMftReadBuffer is passed by ref because record fixups are written back into it.
            // The outer try mainly covers the flushes after the loop, since every record is
            // handled inside its own inner try.
            try
            {
                // An empty or negative slice returns true at once. Nothing was parsed, so there is
                // no run to close, and the final SetFileNameNgramIndex and extension calls are
                // skipped as well.
                if (analyzeThreadValue[nThreadNo].nReadMftRecordCount <= 0)
                {
                    return true;
                }

                // MFTレコード先頭位置を設定
                analyzeThreadValue[nThreadNo].workThreadValue.nMftRecordPos =
                    analyzeThreadValue[nThreadNo].nReadOffsetRecordPos;

                // Each worker handles only its own slice of record positions, from
                // nReadOffsetRecordPos up to nReadOffsetRecordPos + nReadMftRecordCount - 1. Slots
                // are fixed 1024-byte records, so slot n of the slice starts at
                // 20 + n * 1024 in the shared buffer. For example, slot 3
                // starts 3072 bytes past that base.
                while (analyzeThreadValue[nThreadNo].workThreadValue.nMftRecordPos < analyzeThreadValue[nThreadNo].nReadOffsetRecordPos + analyzeThreadValue[nThreadNo].nReadMftRecordCount)
                {
                    // Each record is parsed inside its own try. Every early continue below
                    // increments nMftRecordPos itself, because continue jumps straight to the loop
                    // test and skips the increment that follows the catch blocks. Without one of
                    // those increments the loop would re-read the same slot forever.
                    try
                    {
                        // キャンセル中ならスレッドを終了
                        if (Program.mainData.IsTalsaRiaExit() || bCancelGetMft == true)
                        {
                            // キャンセル
                            clsLogger.WriteLog(LogLevel.INFORMATION, "ドライブデータ取得解析スレッド[" + nThreadNo.ToString() + "]中断");
                            // Cancellation is checked once per record, before any byte of it is
                            // read. The method then returns false directly, so the open n-gram run
                            // and extension run of this thread are not handed over.
                            return false;
                        }

                        // MFTレコードの読み込み位置を算出
                        analyzeThreadValue[nThreadNo].workThreadValue.nMftRecordReadPos =
                            20 + analyzeThreadValue[nThreadNo].workThreadValue.nMftRecordPos * 1024;

                        // エラー防止にバッファサイズ以上は参照しないようにチェック
                        if (byteMftReadBuffer.Length < analyzeThreadValue[nThreadNo].workThreadValue.nMftRecordReadPos + 3)
                        {
                            // The bound is checked before the signature bytes are read. When it
                            // fails, break ends the whole slice rather than skipping one record,
                            // and control still reaches the final flushes after the loop, so the
                            // method can return true.
                            clsLogger.WriteLog(LogLevel.WARNING,
                                "ドライブデータ取得解析スレッド MFTレコード読み込み位置不正 : " + analyzeThreadValue[nThreadNo].workThreadValue.nMftRecordReadPos.ToString() + "  byteMftReadBuffer=" + byteMftReadBuffer.Length + "バイト");
                            break;
                        }

                        // "FILE"開始以外は読み込まない
                        if (byteMftReadBuffer[analyzeThreadValue[nThreadNo].workThreadValue.nMftRecordReadPos] != 0x46 ||
                            byteMftReadBuffer[analyzeThreadValue[nThreadNo].workThreadValue.nMftRecordReadPos + 1] != 0x49 ||
                            byteMftReadBuffer[analyzeThreadValue[nThreadNo].workThreadValue.nMftRecordReadPos + 2] != 0x4C ||
                            byteMftReadBuffer[analyzeThreadValue[nThreadNo].workThreadValue.nMftRecordReadPos + 3] != 0x45)
                        {
                            // A slot without the ASCII "FILE" signature is skipped before anything
                            // else is read or fixed up. The run state in nBeforeMftRecordNo and
                            // fileTypeBeforeMftRecord stays as the last parsed record left it.
                            analyzeThreadValue[nThreadNo].workThreadValue.nMftRecordPos++;
                            continue;
                        }

                        // MFTレコードのフラグからデータ種別を設定
                        analyzeThreadValue[nThreadNo].workThreadValue.fileTypeMftRecord = FILE_TYPE.UNKNOWN;
                        // Every per-record field is reset before the flag test so nothing leaks in
                        // from the previous record. nFileSize -1 marks the size as unknown for the
                        // 0x80 branch. nMftFileAttribute 0 is the base that the flag additions
                        // build on. A null dicMultiFileNamePosList lets a second name create a
                        // fresh dictionary.
                        analyzeThreadValue[nThreadNo].workThreadValue.nParentMftRecordNo = 0;
                        analyzeThreadValue[nThreadNo].workThreadValue.nFileNamePos = 0;
                        analyzeThreadValue[nThreadNo].workThreadValue.nFileNameBytes = 0;
                        analyzeThreadValue[nThreadNo].workThreadValue.nCreateTime = 0;
                        analyzeThreadValue[nThreadNo].workThreadValue.nUpdateTime = 0;
                        analyzeThreadValue[nThreadNo].workThreadValue.nMftFileAttribute = 0;
                        analyzeThreadValue[nThreadNo].workThreadValue.nFileSize = -1;
                        analyzeThreadValue[nThreadNo].workThreadValue.bFileAttributeFlg = false;
                        analyzeThreadValue[nThreadNo].workThreadValue.nFileNameCount = 0;
                        analyzeThreadValue[nThreadNo].workThreadValue.dicMultiFileNamePosList = null;
                        analyzeThreadValue[nThreadNo].workThreadValue.bMftAttributeShortFileNameFlag = false;
                        // Byte 22 is the low byte of the record header's flags word: 0x01 marks an
                        // in-use record and 0x03 an in-use directory. Any other value, including
                        // 0x00 for a free record, skips the slot. bExtensionFlag is passed to
                        // ConvertFuzzyFileName later and is true only for files.
                        if (byteMftReadBuffer[analyzeThreadValue[nThreadNo].workThreadValue.nMftRecordReadPos + 22] == 0x01)
                        {
                            // MFTレコードフラグがファイル
                            analyzeThreadValue[nThreadNo].workThreadValue.fileTypeMftRecord = FILE_TYPE.FILE;
                            analyzeThreadValue[nThreadNo].workThreadValue.bExtensionFlag = true;
                        }
                        else if (byteMftReadBuffer[analyzeThreadValue[nThreadNo].workThreadValue.nMftRecordReadPos + 22] == 0x03)
                        {
                            // MFTレコードフラグがフォルダ
                            analyzeThreadValue[nThreadNo].workThreadValue.fileTypeMftRecord = FILE_TYPE.FOLDER;
                            analyzeThreadValue[nThreadNo].workThreadValue.bExtensionFlag = false;
                        }
                        else
                        {
                            // 空きレコードは読み込まない
                            analyzeThreadValue[nThreadNo].workThreadValue.nMftRecordPos++;
                            // The record number is read only after this test, so a skipped slot
                            // never updates the previous-record values. The next parsed FILE
                            // record then sees a number gap, for example 100 followed by 102, and
                            // the run is closed at the check below.
                            continue;
                        }

                        // NTFSのアップデートシーケンス構造の変換が必要なドライブか判定
                        if (analyzeThreadValue[nThreadNo].bUpdateSeqConvFlag == true)
                        {
                            // NTFSのアップデートシーケンス構造を復元

                            // セクタ破損防止情報の位置
                            analyzeThreadValue[nThreadNo].workThreadValue.nUpdateSeqOffset =
                                byteMftReadBuffer[analyzeThreadValue[nThreadNo].workThreadValue.nMftRecordReadPos + 4] +
                                (Int16)(byteMftReadBuffer[analyzeThreadValue[nThreadNo].workThreadValue.nMftRecordReadPos + 4 + 1] << 8);
                            // The high byte is shifted into an Int16, so an offset whose high byte
                            // is 0x80 or more turns negative and fails the < 0 test. For example,
                            // bytes 0x30 0x00 give 48, while bytes 0x00 0x80 give -32768. An
                            // offset of 1024 or more would point outside the record, so the slot
                            // is skipped and advanced.
                            if (analyzeThreadValue[nThreadNo].workThreadValue.nUpdateSeqOffset < 0 ||
                                analyzeThreadValue[nThreadNo].workThreadValue.nUpdateSeqOffset >= 1024)
                            {
                                clsLogger.WriteLog(LogLevel.WARNING, 
                                    "ドライブデータ取得解析スレッド アップデートシーケンスのオフセット不正 : " + analyzeThreadValue[nThreadNo].workThreadValue.nMftRecordNo.ToString());
                                analyzeThreadValue[nThreadNo].workThreadValue.nMftRecordPos++;
                                continue;
                            }

                            // MFTレコードの511～512バイト目がアップデートシーケンス番号と一致している場合は、セクタ破損防止の値に置換えて読み込む
                            if (byteMftReadBuffer[analyzeThreadValue[nThreadNo].workThreadValue.nMftRecordReadPos + analyzeThreadValue[nThreadNo].workThreadValue.nUpdateSeqOffset] ==
                                byteMftReadBuffer[analyzeThreadValue[nThreadNo].workThreadValue.nMftRecordReadPos + 510] &&
                                byteMftReadBuffer[analyzeThreadValue[nThreadNo].workThreadValue.nMftRecordReadPos + analyzeThreadValue[nThreadNo].workThreadValue.nUpdateSeqOffset + 1] ==
                                byteMftReadBuffer[analyzeThreadValue[nThreadNo].workThreadValue.nMftRecordReadPos + 510 + 1]
                                )
                            {
                                // The bytes at 510 and 511 are replaced only when they equal the
                                // update sequence number stored at the offset. The replacement is
                                // the first array entry, stored 2 and 3 bytes past the offset. The
                                // write goes into the shared byteMftReadBuffer itself, so every
                                // later read of this record sees the restored bytes, including the
                                // name decode and the copies into the database buffers.
                                byteMftReadBuffer[analyzeThreadValue[nThreadNo].workThreadValue.nMftRecordReadPos + 510] =
                                    byteMftReadBuffer[analyzeThreadValue[nThreadNo].workThreadValue.nMftRecordReadPos + analyzeThreadValue[nThreadNo].workThreadValue.nUpdateSeqOffset + 2];
                                byteMftReadBuffer[analyzeThreadValue[nThreadNo].workThreadValue.nMftRecordReadPos + 510 + 1] =
                                    byteMftReadBuffer[analyzeThreadValue[nThreadNo].workThreadValue.nMftRecordReadPos + analyzeThreadValue[nThreadNo].workThreadValue.nUpdateSeqOffset + 3];
                            }
                        }

                        // MFTレコードから自身のレコード番号を取得
                        analyzeThreadValue[nThreadNo].workThreadValue.nMftRecordNo =
                            byteMftReadBuffer[analyzeThreadValue[nThreadNo].workThreadValue.nMftRecordReadPos + 44] +
                            (byteMftReadBuffer[analyzeThreadValue[nThreadNo].workThreadValue.nMftRecordReadPos + 44 + 1] << 8) +
                            (byteMftReadBuffer[analyzeThreadValue[nThreadNo].workThreadValue.nMftRecordReadPos + 44 + 2] << 16) +
                            (byteMftReadBuffer[analyzeThreadValue[nThreadNo].workThreadValue.nMftRecordReadPos + 44 + 3] << 24);

                        // 読み込んだ最後のレコードファイルから、今回の値が1つ大きくない場合は欠番が存在するため、ファイル名N-gramインデックスをDBへ登録
                        if (analyzeThreadValue[nThreadNo].workThreadValue.nBeforeMftRecordNo != -1 &&
                            analyzeThreadValue[nThreadNo].workThreadValue.fileTypeBeforeMftRecord == FILE_TYPE.FILE)
                        {
                            // The run check runs before the attributes are parsed, using the
                            // record number at header offset 44 and the type just taken from the
                            // flags. A run of FILE records stays open while each new record is a
                            // FILE numbered one past the previous one. After file 100, file 101
                            // keeps the run open, while file 103 or folder 101 closes it. A
                            // previous number of -1 counts as no previous record, so that record
                            // closes nothing.
                            if (analyzeThreadValue[nThreadNo].workThreadValue.nMftRecordNo != (analyzeThreadValue[nThreadNo].workThreadValue.nBeforeMftRecordNo + 1)
                                || analyzeThreadValue[nThreadNo].workThreadValue.fileTypeMftRecord != FILE_TYPE.FILE)
                            {
                                // ファイル名N-gramインデックスをDBへ登録
                                analyzeThreadValue[nThreadNo].workThreadValue.listFileNameNgramIndex.Clear();
                                // listFileNameNgramIndex is cleared first, so this call carries no
                                // n-grams of the record now being read, only state held over from
                                // earlier records. The three sequence collections are emptied
                                // afterwards so the next run starts empty. A false result is only
                                // logged.
                                if (SetFileNameNgramIndex(nThreadNo, ref analyzeThreadValue) == false)
                                {
                                    clsLogger.WriteLog(LogLevel.WARNING, 
                                        "ドライブデータ取得解析スレッド 前回までのファイル名N-gramインデックス格納エラー : " + analyzeThreadValue[nThreadNo].workThreadValue.nMftRecordNo.ToString());
                                }
                                analyzeThreadValue[nThreadNo].workThreadValue.listBeforeFileNameNgramIndex.Clear();
                                analyzeThreadValue[nThreadNo].workThreadValue.listSequenceFileNameNgramIndex.Clear();
                                analyzeThreadValue[nThreadNo].workThreadValue.dicSequenceFileNameNgramIndexCount.Clear();
                            }
                        }

                        // MFT属性開始位置を設定( 固定位置 )
                        analyzeThreadValue[nThreadNo].workThreadValue.nMftAttribute_ReadPos =
                            byteMftReadBuffer[analyzeThreadValue[nThreadNo].workThreadValue.nMftRecordReadPos + 20] +
                            (Int16)(byteMftReadBuffer[analyzeThreadValue[nThreadNo].workThreadValue.nMftRecordReadPos + 20 + 1] << 8);
                        // Offset 20 holds the first attribute's offset within the record, read
                        // with the same Int16 sign behaviour as the update sequence offset. Values
                        // outside 0 to 1023 skip the record. The value is then made absolute: a
                        // record at position 2 starts at 20 + 2 * 1024 = 2068, and an attribute
                        // offset of 56 gives 2124.
                        if (analyzeThreadValue[nThreadNo].workThreadValue.nMftAttribute_ReadPos < 0 ||
                            analyzeThreadValue[nThreadNo].workThreadValue.nMftAttribute_ReadPos >= 1024)
                        {
                            clsLogger.WriteLog(LogLevel.WARNING, 
                                "ドライブデータ取得解析スレッド MFT属性開始位置不正 : " + analyzeThreadValue[nThreadNo].workThreadValue.nMftRecordNo.ToString());
                            analyzeThreadValue[nThreadNo].workThreadValue.nMftRecordPos++;
                            continue;
                        }
                        analyzeThreadValue[nThreadNo].workThreadValue.nMftAttribute_ReadPos += analyzeThreadValue[nThreadNo].workThreadValue.nMftRecordReadPos;

                        // MFT属性の解析
                        while (analyzeThreadValue[nThreadNo].workThreadValue.nMftAttribute_ReadPos < analyzeThreadValue[nThreadNo].workThreadValue.nMftRecordReadPos + 1024)
                        {
                            // MFT属性の属性種別を取得
                            analyzeThreadValue[nThreadNo].workThreadValue.byte_MftAttribute_Type = byteMftReadBuffer[analyzeThreadValue[nThreadNo].workThreadValue.nMftAttribute_ReadPos];

                            // 終端マークの場合は抜ける
                            if (analyzeThreadValue[nThreadNo].workThreadValue.byte_MftAttribute_Type == 0xFF)
                            {
                                // Only the first byte of the type is tested, so 0xFF stands for
                                // the end marker. The walk also ends when the position reaches the
                                // end of the 1024-byte record without a marker.
                                break;
                            }

                            // 直前のMFT属性読み込み開始位置を退避
                            analyzeThreadValue[nThreadNo].workThreadValue.nBeforeMftAttributeReadPos = analyzeThreadValue[nThreadNo].workThreadValue.nMftAttribute_ReadPos;

                            // MFT属性データのバイト数を取得
                            analyzeThreadValue[nThreadNo].workThreadValue.nMftAttribute_Bytes =
                                byteMftReadBuffer[analyzeThreadValue[nThreadNo].workThreadValue.nMftAttribute_ReadPos + 4] +
                                (byteMftReadBuffer[analyzeThreadValue[nThreadNo].workThreadValue.nMftAttribute_ReadPos + 4 + 1] << 8) +
                                (byteMftReadBuffer[analyzeThreadValue[nThreadNo].workThreadValue.nMftAttribute_ReadPos + 4 + 2] << 16) +
                                (byteMftReadBuffer[analyzeThreadValue[nThreadNo].workThreadValue.nMftAttribute_ReadPos + 4 + 3] << 24);
                            // The attribute length is a 32-bit little-endian value at +4 covering
                            // header and data, and it is the step to the next attribute. A zero or
                            // negative length could not move the walk forward, so this record's
                            // attribute walk stops. Whatever was gathered so far is still stored
                            // below.
                            if (analyzeThreadValue[nThreadNo].workThreadValue.nMftAttribute_Bytes <= 0)
                            {
                                clsLogger.WriteLog(LogLevel.WARNING, 
                                    "ドライブデータ取得解析スレッド MFT属性データバイト数取得不正 : " + analyzeThreadValue[nThreadNo].workThreadValue.nMftRecordNo.ToString() + " : MFT属性データバイト数=" + analyzeThreadValue[nThreadNo].workThreadValue.nMftAttribute_Bytes.ToString());
                                break;
                            }

                            // MFT属性の属性データ部の位置を算出
                            analyzeThreadValue[nThreadNo].workThreadValue.nMftAttribute_ResidentBytes = 24;
                            // Byte +8 is the non-resident flag. For a resident attribute the data
                            // is taken to start 24 bytes in, and for a non-resident one the step
                            // becomes the 16-bit value at +10. A resident 0x80 attribute gets its
                            // size here from the 32-bit content length at +16. nFileSize is then
                            // no longer -1, so the 0x80 branch below leaves it alone. This
                            // assignment also runs for folder records.
                            if (byteMftReadBuffer[analyzeThreadValue[nThreadNo].workThreadValue.nMftAttribute_ReadPos + 8] != 0x00)
                            {
                                analyzeThreadValue[nThreadNo].workThreadValue.nMftAttribute_ResidentBytes =
                                    byteMftReadBuffer[analyzeThreadValue[nThreadNo].workThreadValue.nMftAttribute_ReadPos + 10] +
                                    (byteMftReadBuffer[analyzeThreadValue[nThreadNo].workThreadValue.nMftAttribute_ReadPos + 10 + 1] << 8);
                            }
                            else if (analyzeThreadValue[nThreadNo].workThreadValue.byte_MftAttribute_Type == 0x80)
                            {
                                // ファイルサイズの位置
                                analyzeThreadValue[nThreadNo].workThreadValue.nFileSize =
                                (byteMftReadBuffer[analyzeThreadValue[nThreadNo].workThreadValue.nMftAttribute_ReadPos + 16]) +
                                (byteMftReadBuffer[analyzeThreadValue[nThreadNo].workThreadValue.nMftAttribute_ReadPos + 16 + 1] << 8) +
                                (byteMftReadBuffer[analyzeThreadValue[nThreadNo].workThreadValue.nMftAttribute_ReadPos + 16 + 2] << 16) +
                                (byteMftReadBuffer[analyzeThreadValue[nThreadNo].workThreadValue.nMftAttribute_ReadPos + 16 + 3] << 24);
                            }


                            // MFT属性の属性種別で取得するデータを分岐
                            analyzeThreadValue[nThreadNo].workThreadValue.nMftAttribute_ReadPos += analyzeThreadValue[nThreadNo].workThreadValue.nMftAttribute_ResidentBytes;
                            // nMftAttribute_ReadPos now points at the attribute's data, and the
                            // branches read relative to it. The step at the end of the loop
                            // subtracts nMftAttribute_ResidentBytes again, so the net advance is
                            // the attribute length. For example, an attribute at 2124 with length
                            // 96 puts its data at 2148 and the next attribute at 2148 + 96 - 24 =
                            // 2220.
                            if (analyzeThreadValue[nThreadNo].workThreadValue.byte_MftAttribute_Type == 0x10)
                            {
                                // ファイルの日時と属性

                                // データサイズのチェック
                                if (byteMftReadBuffer.Length <= analyzeThreadValue[nThreadNo].workThreadValue.nMftAttribute_ReadPos + 32 + 7)
                                {
                                    // Every read in this branch lies within the first 40 bytes of
                                    // the data. Checking that index +39 is inside the buffer
                                    // therefore covers them all. A short buffer ends the attribute
                                    // walk for this record.
                                    clsLogger.WriteLog(LogLevel.ERROR, 
                                        "ドライブデータ取得解析スレッド MFTレコードバッファ取得サイズ不正 : " + analyzeThreadValue[nThreadNo].workThreadValue.nMftRecordNo.ToString() 
                                        + " : MFT属性データバイト数=" + (analyzeThreadValue[nThreadNo].workThreadValue.nMftAttribute_ReadPos + 32 + 7).ToString() 
                                        + "  バッファサイズ=" + byteMftReadBuffer.Length.ToString());
                                    break;
                                }

                                // ファイルの作成日時を取得
                                analyzeThreadValue[nThreadNo].workThreadValue.nDateTimeValue =
                                    (byteMftReadBuffer[analyzeThreadValue[nThreadNo].workThreadValue.nMftAttribute_ReadPos]) +
                                    ((long)byteMftReadBuffer[analyzeThreadValue[nThreadNo].workThreadValue.nMftAttribute_ReadPos + 1] << 8) +
                                    ((long)byteMftReadBuffer[analyzeThreadValue[nThreadNo].workThreadValue.nMftAttribute_ReadPos + 2] << 16) +
                                    ((long)byteMftReadBuffer[analyzeThreadValue[nThreadNo].workThreadValue.nMftAttribute_ReadPos + 3] << 24) +
                                    ((long)byteMftReadBuffer[analyzeThreadValue[nThreadNo].workThreadValue.nMftAttribute_ReadPos + 4] << 32) +
                                    ((long)byteMftReadBuffer[analyzeThreadValue[nThreadNo].workThreadValue.nMftAttribute_ReadPos + 5] << 40) +
                                    ((long)byteMftReadBuffer[analyzeThreadValue[nThreadNo].workThreadValue.nMftAttribute_ReadPos + 6] << 48) +
                                    ((long)byteMftReadBuffer[analyzeThreadValue[nThreadNo].workThreadValue.nMftAttribute_ReadPos + 7] << 56);
                                // The 64-bit value at +0 is a count of 100 ns FILETIME ticks.
                                // 116444736000000000 is the tick count at the Unix epoch, so
                                // values in the accepted range become whole seconds since then.
                                // For example, 116444736000000000 + 864000000000 gives 86400, one
                                // day. A value outside the range leaves 0, which is what gets
                                // stored when no usable time exists.
                                analyzeThreadValue[nThreadNo].workThreadValue.nCreateTime = 0;
                                if (analyzeThreadValue[nThreadNo].workThreadValue.nDateTimeValue >= 116444736000000000L &&
                                    analyzeThreadValue[nThreadNo].workThreadValue.nDateTimeValue <= 159394408950000000L)
                                {
                                    // 1970年以降は基準時刻(1970/1/1)起算の秒数に変換
                                    analyzeThreadValue[nThreadNo].workThreadValue.nCreateTime = (UInt32)((analyzeThreadValue[nThreadNo].workThreadValue.nDateTimeValue - 116444736000000000L) / 10000000L);
                                }

                                // ファイルの更新日時を取得
                                analyzeThreadValue[nThreadNo].workThreadValue.nDateTimeValue =
                                    (byteMftReadBuffer[analyzeThreadValue[nThreadNo].workThreadValue.nMftAttribute_ReadPos + 8]) +
                                    ((long)byteMftReadBuffer[analyzeThreadValue[nThreadNo].workThreadValue.nMftAttribute_ReadPos + 8 + 1] << 8) +
                                    ((long)byteMftReadBuffer[analyzeThreadValue[nThreadNo].workThreadValue.nMftAttribute_ReadPos + 8 + 2] << 16) +
                                    ((long)byteMftReadBuffer[analyzeThreadValue[nThreadNo].workThreadValue.nMftAttribute_ReadPos + 8 + 3] << 24) +
                                    ((long)byteMftReadBuffer[analyzeThreadValue[nThreadNo].workThreadValue.nMftAttribute_ReadPos + 8 + 4] << 32) +
                                    ((long)byteMftReadBuffer[analyzeThreadValue[nThreadNo].workThreadValue.nMftAttribute_ReadPos + 8 + 5] << 40) +
                                    ((long)byteMftReadBuffer[analyzeThreadValue[nThreadNo].workThreadValue.nMftAttribute_ReadPos + 8 + 6] << 48) +
                                    ((long)byteMftReadBuffer[analyzeThreadValue[nThreadNo].workThreadValue.nMftAttribute_ReadPos + 8 + 7] << 56);
                                // The 8-byte value at +8 goes through the same range test and
                                // conversion. It is checked independently of the create time, so
                                // one can be 0 while the other is set.
                                analyzeThreadValue[nThreadNo].workThreadValue.nUpdateTime = 0;
                                if (analyzeThreadValue[nThreadNo].workThreadValue.nDateTimeValue >= 116444736000000000L &&
                                    analyzeThreadValue[nThreadNo].workThreadValue.nDateTimeValue <= 159394408950000000L)
                                {
                                    // 1970年以降は基準時刻(1970/1/1)起算の秒数に変換
                                    analyzeThreadValue[nThreadNo].workThreadValue.nUpdateTime = (UInt32)((analyzeThreadValue[nThreadNo].workThreadValue.nDateTimeValue - 116444736000000000L) / 10000000L);
                                }

                                // ファイル属性を取得
                                analyzeThreadValue[nThreadNo].workThreadValue.nMftRecordFileAttribute =
                                    (byteMftReadBuffer[analyzeThreadValue[nThreadNo].workThreadValue.nMftAttribute_ReadPos + 32]) +
                                    ((UInt64)byteMftReadBuffer[analyzeThreadValue[nThreadNo].workThreadValue.nMftAttribute_ReadPos + 32 + 1] << 8) +
                                    ((UInt64)byteMftReadBuffer[analyzeThreadValue[nThreadNo].workThreadValue.nMftAttribute_ReadPos + 32 + 2] << 16) +
                                    ((UInt64)byteMftReadBuffer[analyzeThreadValue[nThreadNo].workThreadValue.nMftAttribute_ReadPos + 32 + 3] << 24) +
                                    ((UInt64)byteMftReadBuffer[analyzeThreadValue[nThreadNo].workThreadValue.nMftAttribute_ReadPos + 32 + 4] << 32) +
                                    ((UInt64)byteMftReadBuffer[analyzeThreadValue[nThreadNo].workThreadValue.nMftAttribute_ReadPos + 32 + 5] << 40) +
                                    ((UInt64)byteMftReadBuffer[analyzeThreadValue[nThreadNo].workThreadValue.nMftAttribute_ReadPos + 32 + 6] << 48) +
                                    ((UInt64)byteMftReadBuffer[analyzeThreadValue[nThreadNo].workThreadValue.nMftAttribute_ReadPos + 32 + 7] << 56);
                                // The 64-bit flags word at +32 is mapped bit by bit into
                                // nMftFileAttribute. Most tested bits add their own value,
                                // 0x10000000 adds 16, and bits not tested here are dropped. For
                                // example, flags 0x10000021 give 16 + 1 + 32 = 49. The sums rely
                                // on nMftFileAttribute having been reset to 0 for this record.
                                if ((analyzeThreadValue[nThreadNo].workThreadValue.nMftRecordFileAttribute & 0x10000000) == 0x10000000)
                                {
                                    // Directory
                                    analyzeThreadValue[nThreadNo].workThreadValue.nMftFileAttribute += 16;
                                }
                                if ((analyzeThreadValue[nThreadNo].workThreadValue.nMftRecordFileAttribute & 0x00000400) == 0x00000400)
                                {
                                    // ReparsePoint
                                    analyzeThreadValue[nThreadNo].workThreadValue.nMftFileAttribute += 1024;
                                }
                                if ((analyzeThreadValue[nThreadNo].workThreadValue.nMftRecordFileAttribute & 0x00000001) == 0x00000001)
                                {
                                    // ReadOnly
                                    analyzeThreadValue[nThreadNo].workThreadValue.nMftFileAttribute += 1;
                                }
                                if ((analyzeThreadValue[nThreadNo].workThreadValue.nMftRecordFileAttribute & 0x00000002) == 0x00000002)
                                {
                                    // Hidden
                                    analyzeThreadValue[nThreadNo].workThreadValue.nMftFileAttribute += 2;
                                }
                                if ((analyzeThreadValue[nThreadNo].workThreadValue.nMftRecordFileAttribute & 0x00000004) == 0x00000004)
                                {
                                    // System
                                    analyzeThreadValue[nThreadNo].workThreadValue.nMftFileAttribute += 4;
                                }
                                if ((analyzeThreadValue[nThreadNo].workThreadValue.nMftRecordFileAttribute & 0x00000020) == 0x00000020)
                                {
                                    // Archive
                                    analyzeThreadValue[nThreadNo].workThreadValue.nMftFileAttribute += 32;
                                }
                                if ((analyzeThreadValue[nThreadNo].workThreadValue.nMftRecordFileAttribute & 0x00000800) == 0x00000800)
                                {
                                    // Compressed
                                    analyzeThreadValue[nThreadNo].workThreadValue.nMftFileAttribute += 2048;
                                }
                                if ((analyzeThreadValue[nThreadNo].workThreadValue.nMftRecordFileAttribute & 0x00002000) == 0x00002000)
                                {
                                    // NotContentIndexed
                                    analyzeThreadValue[nThreadNo].workThreadValue.nMftFileAttribute += 8192;
                                }
                                if ((analyzeThreadValue[nThreadNo].workThreadValue.nMftRecordFileAttribute & 0x00004000) == 0x00004000)
                                {
                                    // Encrypted
                                    analyzeThreadValue[nThreadNo].workThreadValue.nMftFileAttribute += 16384;
                                }
                                if (analyzeThreadValue[nThreadNo].workThreadValue.nMftRecordNo == 5)
                                {
                                    // ドライブ直下はDirectory属性を強制設定(UNICODEのNULLがルートディレクトリ名に格納されており、あいまい名称登録でエラーになる対策)
                                    analyzeThreadValue[nThreadNo].workThreadValue.nMftFileAttribute += 16;
                                }

                                // ファイルの日時と属性
                                analyzeThreadValue[nThreadNo].workThreadValue.bFileAttributeFlg = true;
                            }
                            else if (analyzeThreadValue[nThreadNo].workThreadValue.byte_MftAttribute_Type == 0x80)
                            {
                                // ファイルサイズ
                                if (analyzeThreadValue[nThreadNo].workThreadValue.fileTypeMftRecord == FILE_TYPE.FILE)
                                {
                                    // The size is set here only if the header branch above did not
                                    // already set it, since -1 means unset. For a second 0x80
                                    // attribute the size is kept from the first one. The value is
                                    // read as UInt64 at 0x30 past the
                                    // attribute start, then cast to Int64.
                                    if (analyzeThreadValue[nThreadNo].workThreadValue.nFileSize < 0)
                                    {
                                        // ファイルサイズの位置
                                        analyzeThreadValue[nThreadNo].workThreadValue.nFileSize = (Int64)BitConverter.ToUInt64(byteMftReadBuffer, analyzeThreadValue[nThreadNo].workThreadValue.nMftAttribute_ReadPos - analyzeThreadValue[nThreadNo].workThreadValue.nMftAttribute_ResidentBytes + 0x30);
                                    }
                                }
                            }
                            else if (analyzeThreadValue[nThreadNo].workThreadValue.byte_MftAttribute_Type == 0x30)
                            {
                                // ファイル名

                                // ファイルまたはフォルダ名の名前空間を判定
                                analyzeThreadValue[nThreadNo].workThreadValue.byte_MftAttribute_FileNameType =
                                    byteMftReadBuffer[analyzeThreadValue[nThreadNo].workThreadValue.nMftAttribute_ReadPos + 65];
                                // Names are chosen by the namespace byte at +65 of the name data.
                                // bMftAttributeFileNameFlag starts false, so a value that neither
                                // branch accepts is ignored. A long name (bit 0x01 set, or 0x00)
                                // always passes this test. A DOS-only name (0x02) passes only when
                                // no name has been counted yet, and it sets
                                // bMftAttributeShortFileNameFlag.
                                analyzeThreadValue[nThreadNo].workThreadValue.bMftAttributeFileNameFlag = false;
                                if ((analyzeThreadValue[nThreadNo].workThreadValue.byte_MftAttribute_FileNameType & 0x01) == 0x01 ||
                                    analyzeThreadValue[nThreadNo].workThreadValue.byte_MftAttribute_FileNameType == 0x00 )
                                {
                                    // 優先:POSIX DOSファイル名が16ビットUnicodeのフォルダ名
                                    analyzeThreadValue[nThreadNo].workThreadValue.bMftAttributeFileNameFlag = true;
                                    // When a short name is the only name so far, the next long
                                    // name replaces it. Resetting the count to 0 makes the long
                                    // name overwrite the work values instead of pushing the short
                                    // one into dicMultiFileNamePosList. Trace: a DOS name gives
                                    // count 1 with the short flag set. A following Win32 name
                                    // resets the count to 0, clears the flag in the else below,
                                    // and is stored as the single name.
                                    if (analyzeThreadValue[nThreadNo].workThreadValue.nFileNameCount == 1 &&
                                        analyzeThreadValue[nThreadNo].workThreadValue.bMftAttributeShortFileNameFlag == true)
                                    {
                                        // 短縮名ファイル名を上書きする
                                        analyzeThreadValue[nThreadNo].workThreadValue.nFileNameCount = 0;
                                    }
                                    if (analyzeThreadValue[nThreadNo].workThreadValue.nFileNameCount >= 1 &&
                                        analyzeThreadValue[nThreadNo].workThreadValue.bMftAttributeShortFileNameFlag == true)
                                    {
                                        // DOSファイル名の登録
                                        clsLogger.WriteLog(LogLevel.INFORMATION, 
                                            "短縮ファイルの複数ファイル名発生 : " + analyzeThreadValue[nThreadNo].workThreadValue.nMftRecordNo.ToString());
                                    }else{
                                        // Accepting a long name clears the short flag, so the
                                        // record is stored through the long-name path below. The
                                        // flag is kept only in the logged case, where the count is
                                        // at least 1 while the flag is set.
                                        analyzeThreadValue[nThreadNo].workThreadValue.bMftAttributeShortFileNameFlag = false;
                                    }
                                }else if ((analyzeThreadValue[nThreadNo].workThreadValue.byte_MftAttribute_FileNameType & 0x02) == 0x02){
                                    // 次位:POSIX 16ビットJnicodeのフォルダ名(短縮DOS名)
                                    if (analyzeThreadValue[nThreadNo].workThreadValue.nFileNameCount >= 1)
                                    {
                                        // 次にフォルダ名が見つかったら次位ファイル名は上書きしない
                                        analyzeThreadValue[nThreadNo].workThreadValue.bMftAttributeFileNameFlag = false;
                                    }else{
                                        // A DOS-only name arriving after any accepted name is
                                        // dropped. Arriving first, it is stored for now and marked
                                        // short, so a later long name can still replace it.
                                        analyzeThreadValue[nThreadNo].workThreadValue.bMftAttributeFileNameFlag = true;
                                        analyzeThreadValue[nThreadNo].workThreadValue.bMftAttributeShortFileNameFlag = true;
                                    }
                                }
                                // A name with a length of 0 is not stored even when its namespace
                                // was accepted. The count therefore grows only for names with at
                                // least one character.
                                if (analyzeThreadValue[nThreadNo].workThreadValue.bMftAttributeFileNameFlag == true &&
                                    byteMftReadBuffer[analyzeThreadValue[nThreadNo].workThreadValue.nMftAttribute_ReadPos + 64] > 0)
                                {

                                    // Before the work values are overwritten, the previous
                                    // accepted name is saved under the current count. Trace with
                                    // names A, B and C: A goes to the work values, B saves A as
                                    // entry 1, and C saves B as entry 2, leaving C in the work
                                    // values. The storage loop reads index 0 from the work values
                                    // and indexes 1 and 2 from the dictionary, so the last name is
                                    // handled first.
                                    if (analyzeThreadValue[nThreadNo].workThreadValue.nFileNameCount >= 1)
                                    {
                                        if (analyzeThreadValue[nThreadNo].workThreadValue.dicMultiFileNamePosList == null)
                                        {
                                            // The dictionary is created only when a second name
                                            // arrives, so records with a single name leave it
                                            // null.
                                            analyzeThreadValue[nThreadNo].workThreadValue.dicMultiFileNamePosList = new Dictionary<int, clsMultiFileNamePosValue>();
                                        }

                                        // 1つ目のファイル名はスレッド作業値のファイル名管理領域に格納済なので、2つ目以降を保存
                                        analyzeThreadValue[nThreadNo].workThreadValue.dicMultiFileNamePosList.Add(analyzeThreadValue[nThreadNo].workThreadValue.nFileNameCount, new clsMultiFileNamePosValue());
                                        analyzeThreadValue[nThreadNo].workThreadValue.dicMultiFileNamePosList[analyzeThreadValue[nThreadNo].workThreadValue.nFileNameCount].nParentMftRecordNo =
                                            analyzeThreadValue[nThreadNo].workThreadValue.nParentMftRecordNo;
                                        analyzeThreadValue[nThreadNo].workThreadValue.dicMultiFileNamePosList[analyzeThreadValue[nThreadNo].workThreadValue.nFileNameCount].nFileNamePos = analyzeThreadValue[nThreadNo].workThreadValue.nFileNamePos;
                                        analyzeThreadValue[nThreadNo].workThreadValue.dicMultiFileNamePosList[analyzeThreadValue[nThreadNo].workThreadValue.nFileNameCount].nFileNameBytes = analyzeThreadValue[nThreadNo].workThreadValue.nFileNameBytes;
                                    }

                                    // スレッド作業値のファイル名に登録
                                    analyzeThreadValue[nThreadNo].workThreadValue.nFileNamePos = analyzeThreadValue[nThreadNo].workThreadValue.nMftAttribute_ReadPos + 66;
                                    // The length byte at +64 counts UTF-16 characters, so 8
                                    // characters give 16 bytes. The name itself starts at +66, and
                                    // the parent read next is the low 32 bits of the reference at
                                    // +0.
                                    analyzeThreadValue[nThreadNo].workThreadValue.nFileNameBytes = byteMftReadBuffer[analyzeThreadValue[nThreadNo].workThreadValue.nMftAttribute_ReadPos + 64] * 2;

                                    // 親フォルダMTFレコード番号を取得
                                    analyzeThreadValue[nThreadNo].workThreadValue.nParentMftRecordNo =
                                        (byteMftReadBuffer[analyzeThreadValue[nThreadNo].workThreadValue.nMftAttribute_ReadPos]) +
                                        (byteMftReadBuffer[analyzeThreadValue[nThreadNo].workThreadValue.nMftAttribute_ReadPos + 1] << 8) +
                                        (byteMftReadBuffer[analyzeThreadValue[nThreadNo].workThreadValue.nMftAttribute_ReadPos + 2] << 16) +
                                        (byteMftReadBuffer[analyzeThreadValue[nThreadNo].workThreadValue.nMftAttribute_ReadPos + 3] << 24);

                                    // ファイル名槽数を加算
                                    analyzeThreadValue[nThreadNo].workThreadValue.nFileNameCount++;
                                }
                            }

                            // ファイルのデータ取得済判定
                            if (analyzeThreadValue[nThreadNo].workThreadValue.fileTypeMftRecord == FILE_TYPE.FOLDER &&
                                analyzeThreadValue[nThreadNo].workThreadValue.nFileNameCount > 0 &&
                                analyzeThreadValue[nThreadNo].workThreadValue.bFileAttributeFlg == true
                                )
                            {
                                // A folder record stops its walk once it has both a name and the
                                // 0x10 data, so attributes after that point are never read for it.
                                // File records keep walking so that the 0x80 size and every name
                                // are collected.
                                break;
                            }

                            // 次の属性を検索
                            analyzeThreadValue[nThreadNo].workThreadValue.nMftAttribute_ReadPos += analyzeThreadValue[nThreadNo].workThreadValue.nMftAttribute_Bytes - analyzeThreadValue[nThreadNo].workThreadValue.nMftAttribute_ResidentBytes;

                            // 1つのレコードで読み込んだ位置が、前回読み込んだ位置より後ろになっているか判定し、無限ループに入るのを防ぐ
                            if (analyzeThreadValue[nThreadNo].workThreadValue.nBeforeMftAttributeReadPos >= analyzeThreadValue[nThreadNo].workThreadValue.nMftAttribute_ReadPos)
                            {
                                // The position after the step is compared with this attribute's
                                // start. If it has not moved past that start, the walk stops, so a
                                // malformed length cannot make the loop revisit bytes or run
                                // forever.
                                clsLogger.WriteLog(LogLevel.WARNING, 
                                    "ドライブデータ取得解析スレッド 前回読み込み位置より前を読込のため、MFTレコード内部解析中断 : " + analyzeThreadValue[nThreadNo].workThreadValue.nMftRecordNo.ToString());
                                break;
                            }
                        }

                        // MFT属性の解析
                        if (analyzeThreadValue[nThreadNo].workThreadValue.nFileNameCount <= 0)
                        {
                            // A record with no usable name adds nothing to any index. If the
                            // previous record was a FILE, its run is closed here the same way as
                            // at the check before the attribute walk. This path does not look at
                            // record numbers, and the record still becomes the previous record at
                            // the end of the iteration.
                            if (analyzeThreadValue[nThreadNo].workThreadValue.fileTypeBeforeMftRecord == FILE_TYPE.FILE)
                            {
                                // ファイル名N-gramインデックスをDBへ登録
                                analyzeThreadValue[nThreadNo].workThreadValue.listFileNameNgramIndex.Clear();
                                if (SetFileNameNgramIndex(nThreadNo, ref analyzeThreadValue) == false)
                                {
                                    clsLogger.WriteLog(LogLevel.WARNING, 
                                        "ドライブデータ取得解析スレッド 前回までのファイル名N-gramインデックス格納エラー : " + analyzeThreadValue[nThreadNo].workThreadValue.nMftRecordNo.ToString());
                                }
                                analyzeThreadValue[nThreadNo].workThreadValue.listBeforeFileNameNgramIndex.Clear();
                                analyzeThreadValue[nThreadNo].workThreadValue.listSequenceFileNameNgramIndex.Clear();
                                analyzeThreadValue[nThreadNo].workThreadValue.dicSequenceFileNameNgramIndexCount.Clear();
                            }
                        }
                        else
                        {
                            // Names were found but no 0x10 attribute, so the times and the
                            // attribute value stay 0, and the record is still indexed below with
                            // those values. Folders are kept by record number. Files are kept with
                            // the last accepted name, under a key that puts the parent in the
                            // upper 32 bits. For example, record 300 under parent 5 gives 5 * 2^32
                            // + 0x80000000 + 300 = 23622320428. Add throws on a repeated key, and
                            // the per-record catch logs it.
                            if (analyzeThreadValue[nThreadNo].workThreadValue.bFileAttributeFlg == false)
                            {
                                // 属性がないファイルが発生したため、リストに退避
                                if (analyzeThreadValue[nThreadNo].workThreadValue.fileTypeMftRecord == FILE_TYPE.FOLDER)
                                {
                                    // フォルダのレコード番号を退避
                                    analyzeThreadValue[nThreadNo].hashNoStdAttributeFolderList.Add(analyzeThreadValue[nThreadNo].workThreadValue.nMftRecordNo);
                                }
                                else
                                {
                                    // ファイル名を退避
                                    analyzeThreadValue[nThreadNo].dicNoStdAttributeFileList.Add(
                                        analyzeThreadValue[nThreadNo].workThreadValue.nMftRecordNo +
                                        0x80000000 +
                                        ((long)analyzeThreadValue[nThreadNo].workThreadValue.nParentMftRecordNo << 32),
                                        Encoding.Unicode.GetString(byteMftReadBuffer, analyzeThreadValue[nThreadNo].workThreadValue.nFileNamePos, analyzeThreadValue[nThreadNo].workThreadValue.nFileNameBytes)
                                    );
                                }
                            }

                            // ファイル名インデックスの格納キーを設定
                            analyzeThreadValue[nThreadNo].workThreadValue.nFileNameValueIndex = 0;
                            // Each accepted name is stored once. Index 0 uses the work values as
                            // the walk left them, and higher indexes first copy the parent,
                            // position and length from dicMultiFileNamePosList. A break inside
                            // ends only this loop: the remaining names are skipped, but a FILE
                            // record still reaches SetFileNameNgramIndex after it.
                            while (analyzeThreadValue[nThreadNo].workThreadValue.nFileNameValueIndex < analyzeThreadValue[nThreadNo].workThreadValue.nFileNameCount)
                            {
                                // 2つ目以降のファイル名
                                if (analyzeThreadValue[nThreadNo].workThreadValue.nFileNameValueIndex >= 1)
                                {
                                    // ファイル名管理領域のスレッド作業値に固有値をコピー
                                    analyzeThreadValue[nThreadNo].workThreadValue.nParentMftRecordNo = analyzeThreadValue[nThreadNo].workThreadValue.dicMultiFileNamePosList[analyzeThreadValue[nThreadNo].workThreadValue.nFileNameValueIndex].nParentMftRecordNo;
                                    analyzeThreadValue[nThreadNo].workThreadValue.nFileNamePos = analyzeThreadValue[nThreadNo].workThreadValue.dicMultiFileNamePosList[analyzeThreadValue[nThreadNo].workThreadValue.nFileNameValueIndex].nFileNamePos;
                                    analyzeThreadValue[nThreadNo].workThreadValue.nFileNameBytes = analyzeThreadValue[nThreadNo].workThreadValue.dicMultiFileNamePosList[analyzeThreadValue[nThreadNo].workThreadValue.nFileNameValueIndex].nFileNameBytes;
                                }

                                // マルチファイル名の処理
                                if (analyzeThreadValue[nThreadNo].workThreadValue.bMftAttributeShortFileNameFlag == true)
                                {
                                    // ファイル名、親フォルダ、先頭クラスタ番号の情報を格納(排他を避けるため後で配列が確定してから書き込みを行う)
                                    analyzeThreadValue[nThreadNo].workThreadValue.shortPathFileValue = new clsShortPathFileValue();
                                    analyzeThreadValue[nThreadNo].workThreadValue.shortPathFileValue.byteDriveID = analyzeThreadValue[nThreadNo].workThreadValue.nDriveID;
                                    analyzeThreadValue[nThreadNo].workThreadValue.shortPathFileValue.nParentMftRecordNo = analyzeThreadValue[nThreadNo].workThreadValue.nParentMftRecordNo;
                                    analyzeThreadValue[nThreadNo].workThreadValue.shortPathFileValue.nMftRecordNo = analyzeThreadValue[nThreadNo].workThreadValue.nMftRecordNo;
                                    analyzeThreadValue[nThreadNo].workThreadValue.shortPathFileValue.byteFileName = new byte[analyzeThreadValue[nThreadNo].workThreadValue.nFileNameBytes];
                                    if (analyzeThreadValue[nThreadNo].workThreadValue.nFileNameBytes > 0)
                                    {
                                        Array.Copy(byteMftReadBuffer, analyzeThreadValue[nThreadNo].workThreadValue.nFileNamePos, analyzeThreadValue[nThreadNo].workThreadValue.shortPathFileValue.byteFileName, 0, analyzeThreadValue[nThreadNo].workThreadValue.nFileNameBytes);
                                    }
                                    analyzeThreadValue[nThreadNo].workThreadValue.shortPathFileValue.nFileNameBytes = analyzeThreadValue[nThreadNo].workThreadValue.nFileNameBytes;
                                    analyzeThreadValue[nThreadNo].workThreadValue.shortPathFileValue.nFileAttribute = analyzeThreadValue[nThreadNo].workThreadValue.nMftFileAttribute;
                                    // Folders carry the directory bit 16 and a size of 0 here,
                                    // whatever the flags word or a resident 0x80 size said. Files
                                    // keep nFileSize, which is still -1 if no 0x80 attribute set
                                    // it.
                                    if (analyzeThreadValue[nThreadNo].workThreadValue.fileTypeMftRecord == FILE_TYPE.FOLDER)
                                    {
                                        // フォルダのディレクトリ属性を設定
                                        analyzeThreadValue[nThreadNo].workThreadValue.shortPathFileValue.nFileAttribute |= 16;

                                        // ファイルサイズをゼロで設定
                                        analyzeThreadValue[nThreadNo].workThreadValue.shortPathFileValue.nFileSize = 0;
                                    }
                                    else
                                    {
                                        // ファイルサイズをセット
                                        analyzeThreadValue[nThreadNo].workThreadValue.shortPathFileValue.nFileSize = analyzeThreadValue[nThreadNo].workThreadValue.nFileSize;
                                    }
                                    analyzeThreadValue[nThreadNo].workThreadValue.shortPathFileValue.nCreateTime = analyzeThreadValue[nThreadNo].workThreadValue.nCreateTime;
                                    analyzeThreadValue[nThreadNo].workThreadValue.shortPathFileValue.nUpdateTime = analyzeThreadValue[nThreadNo].workThreadValue.nUpdateTime;
                                    if (analyzeThreadValue[nThreadNo].workThreadValue.nFileNameCount <= 1)
                                    {
                                        analyzeThreadValue[nThreadNo].workThreadValue.shortPathFileValue.bMultiFileNameFlag = false;
                                    }
                                    else
                                    {
                                        analyzeThreadValue[nThreadNo].workThreadValue.shortPathFileValue.bMultiFileNameFlag = true;
                                    }
                                    analyzeThreadValue[nThreadNo].listShortPathFile.Add(analyzeThreadValue[nThreadNo].workThreadValue.shortPathFileValue);

                                    if (analyzeThreadValue[nThreadNo].workThreadValue.fileTypeMftRecord == FILE_TYPE.FOLDER)
                                    {
                                        // フォルダ情報リストに格納(Key＝MTFレコード番号)
                                        analyzeThreadValue[nThreadNo].dicFolderInfo.Add(analyzeThreadValue[nThreadNo].workThreadValue.nMftRecordNo, new clsMftDatabase.clsFolderInfoValue());
                                        // The folder's entry holds the parent, the name decoded
                                        // from UTF-16, the attributes with bit 16 forced on, and
                                        // both times. Unlike the long-name path below, no fuzzy
                                        // name bytes are set on it.
                                        analyzeThreadValue[nThreadNo].dicFolderInfo[analyzeThreadValue[nThreadNo].workThreadValue.nMftRecordNo].nParentMftRecordNo =
                                            analyzeThreadValue[nThreadNo].workThreadValue.nParentMftRecordNo;
                                        analyzeThreadValue[nThreadNo].dicFolderInfo[analyzeThreadValue[nThreadNo].workThreadValue.nMftRecordNo].sFolderName =
                                            Encoding.Unicode.GetString(byteMftReadBuffer, analyzeThreadValue[nThreadNo].workThreadValue.nFileNamePos, analyzeThreadValue[nThreadNo].workThreadValue.nFileNameBytes);
                                        analyzeThreadValue[nThreadNo].dicFolderInfo[analyzeThreadValue[nThreadNo].workThreadValue.nMftRecordNo].nFileAttribute = analyzeThreadValue[nThreadNo].workThreadValue.nMftFileAttribute;
                                        analyzeThreadValue[nThreadNo].dicFolderInfo[analyzeThreadValue[nThreadNo].workThreadValue.nMftRecordNo].nFileAttribute |= 16;
                                        analyzeThreadValue[nThreadNo].dicFolderInfo[analyzeThreadValue[nThreadNo].workThreadValue.nMftRecordNo].nCreateTime = analyzeThreadValue[nThreadNo].workThreadValue.nCreateTime;
                                        analyzeThreadValue[nThreadNo].dicFolderInfo[analyzeThreadValue[nThreadNo].workThreadValue.nMftRecordNo].nUpdateTime = analyzeThreadValue[nThreadNo].workThreadValue.nUpdateTime;
                                    }
                                }
                                else
                                {
                                    // あいまい削除を行った文字列を取得
                                    if (Program.mftDatabase.ConvertFuzzyFileName(
                                        byteMftReadBuffer,
                                        analyzeThreadValue[nThreadNo].workThreadValue.nFileNamePos,
                                        analyzeThreadValue[nThreadNo].workThreadValue.nFileNameBytes,
                                        analyzeThreadValue[nThreadNo].workThreadValue.bExtensionFlag,
                                        0,  // 切り捨て読み込み無し
                                        ref analyzeThreadValue[nThreadNo].workThreadValue.byteFuzzyFileName,
                                        ref analyzeThreadValue[nThreadNo].workThreadValue.nFuzzyFileNameBytes,
                                        ref analyzeThreadValue[nThreadNo].workThreadValue.nFuzzyFileTitleBytes,
                                        ref analyzeThreadValue[nThreadNo].workThreadValue.nExtensionBytes,
                                        ref analyzeThreadValue[nThreadNo].workThreadValue.nWorkFuzzyFileName_FuzzyWritePos,
                                        ref analyzeThreadValue[nThreadNo].workThreadValue.nWorkFuzzyFileName_CharCode,
                                        ref analyzeThreadValue[nThreadNo].workThreadValue.nWorkFuzzyFileName_MultiFuzzyCodeBytes,
                                        ref analyzeThreadValue[nThreadNo].workThreadValue.sWorkFuzzyFileName_CheckMultiCode,
                                        ref analyzeThreadValue[nThreadNo].workThreadValue.nWorkFuzzyFileName_CheckCharPos,
                                        ref analyzeThreadValue[nThreadNo].workThreadValue.nWorkFuzzyFileName_SrcPos,
                                        ref analyzeThreadValue[nThreadNo].workThreadValue.nWorkFuzzyFileName_ConvertBytes
                                        ) == false)
                                    {
                                        clsLogger.WriteLog(LogLevel.ERROR, 
                                            "ドライブデータ取得解析スレッド 検索ファイル名取得エラー : " + analyzeThreadValue[nThreadNo].workThreadValue.nMftRecordNo.ToString());
                                        break;
                                    }

                                    // 0バイト時エラー
                                    if (analyzeThreadValue[nThreadNo].workThreadValue.nFuzzyFileNameBytes <= 0)
                                    {
                                        clsLogger.WriteLog(LogLevel.WARNING, 
                                            "ドライブデータ取得解析スレッド 検索ファイル名0バイトエラー : " + analyzeThreadValue[nThreadNo].workThreadValue.nMftRecordNo.ToString());
                                        break;
                                    }

                                    // ファイルタイトルからN-gramインデックスを作成
                                    if (analyzeThreadValue[nThreadNo].workThreadValue.nFuzzyFileTitleBytes > 0)
                                    {
                                        // N-gram keys are built from the title bytes only, never
                                        // from the extension. A title of 1 to 3 bytes becomes a
                                        // single key holding those bytes in little-endian order;
                                        // for example, title bytes 41 00 give key 0x0041. Longer
                                        // titles go through the sliding window below.
                                        if (analyzeThreadValue[nThreadNo].workThreadValue.nFuzzyFileTitleBytes < 4)
                                        {
                                            analyzeThreadValue[nThreadNo].workThreadValue.nFileNameIndexValue = 0;
                                            if (analyzeThreadValue[nThreadNo].workThreadValue.nFuzzyFileTitleBytes >= 1)
                                            {
                                                analyzeThreadValue[nThreadNo].workThreadValue.nFileNameIndexValue = analyzeThreadValue[nThreadNo].workThreadValue.byteFuzzyFileName[0];
                                            }
                                            if (analyzeThreadValue[nThreadNo].workThreadValue.nFuzzyFileTitleBytes >= 2)
                                            {
                                                analyzeThreadValue[nThreadNo].workThreadValue.nFileNameIndexValue += (UInt32)analyzeThreadValue[nThreadNo].workThreadValue.byteFuzzyFileName[1] << 8;
                                            }
                                            if (analyzeThreadValue[nThreadNo].workThreadValue.nFuzzyFileTitleBytes >= 3)
                                            {
                                                analyzeThreadValue[nThreadNo].workThreadValue.nFileNameIndexValue += (UInt32)analyzeThreadValue[nThreadNo].workThreadValue.byteFuzzyFileName[2] << 16;
                                            }

                                            // フォルダとファイルでDictionaryを使い分けを行う
                                            if (analyzeThreadValue[nThreadNo].workThreadValue.fileTypeMftRecord == FILE_TYPE.FOLDER)
                                            {
                                                // フォルダ名インデックスのキーがなかったら登録
                                                if (analyzeThreadValue[nThreadNo].dicFolderNameNgramIndex.ContainsKey(analyzeThreadValue[nThreadNo].workThreadValue.nFileNameIndexValue) == false)
                                                {
                                                    // Folder keys go straight into the per-thread
                                                    // dicFolderNameNgramIndex, where each key maps to a
                                                    // sorted set of record numbers. A folder producing
                                                    // the same key twice is therefore held once under
                                                    // it. File keys are only appended to
                                                    // listFileNameNgramIndex and are handed on when
                                                    // SetFileNameNgramIndex runs for the record.
                                                    analyzeThreadValue[nThreadNo].dicFolderNameNgramIndex.Add(analyzeThreadValue[nThreadNo].workThreadValue.nFileNameIndexValue, new SortedSet<int>());
                                                }

                                                // MFTレコード番号を登録
                                                analyzeThreadValue[nThreadNo].dicFolderNameNgramIndex[analyzeThreadValue[nThreadNo].workThreadValue.nFileNameIndexValue].Add(analyzeThreadValue[nThreadNo].workThreadValue.nMftRecordNo);
                                            }
                                            else
                                            {
                                                // ファイル名インデックスのリストに格納
                                                analyzeThreadValue[nThreadNo].workThreadValue.listFileNameNgramIndex.Add(analyzeThreadValue[nThreadNo].workThreadValue.nFileNameIndexValue);
                                            }
                                        }
                                        else
                                        {
                                            // The window is 4 bytes wide and moves 2 bytes at a
                                            // time while the counter is below the title length
                                            // minus 2. A 6-byte title gives windows at 0 and 2. An
                                            // 8-byte title gives windows at 0, 2 and 4, so three
                                            // keys, each packing bytes i to i+3 little-endian.
                                            analyzeThreadValue[nThreadNo].workThreadValue.nFileNameIndexCounter = 0;
                                            while (analyzeThreadValue[nThreadNo].workThreadValue.nFileNameIndexCounter < analyzeThreadValue[nThreadNo].workThreadValue.nFuzzyFileTitleBytes - 2)
                                            {
                                                analyzeThreadValue[nThreadNo].workThreadValue.nFileNameIndexValue =
                                                    (analyzeThreadValue[nThreadNo].workThreadValue.byteFuzzyFileName[analyzeThreadValue[nThreadNo].workThreadValue.nFileNameIndexCounter]) +
                                                    ((UInt32)analyzeThreadValue[nThreadNo].workThreadValue.byteFuzzyFileName[analyzeThreadValue[nThreadNo].workThreadValue.nFileNameIndexCounter + 1] << 8) +
                                                    ((UInt32)analyzeThreadValue[nThreadNo].workThreadValue.byteFuzzyFileName[analyzeThreadValue[nThreadNo].workThreadValue.nFileNameIndexCounter + 2] << 16) +
                                                    ((UInt32)analyzeThreadValue[nThreadNo].workThreadValue.byteFuzzyFileName[analyzeThreadValue[nThreadNo].workThreadValue.nFileNameIndexCounter + 3] << 24);

                                                // フォルダとファイルでDictionaryを使い分けを行う
                                                if (analyzeThreadValue[nThreadNo].workThreadValue.fileTypeMftRecord == FILE_TYPE.FOLDER)
                                                {
                                                    // フォルダ名インデックスのキーがなかったら登録
                                                    if (analyzeThreadValue[nThreadNo].dicFolderNameNgramIndex.ContainsKey(analyzeThreadValue[nThreadNo].workThreadValue.nFileNameIndexValue) == false)
                                                    {
                                                        analyzeThreadValue[nThreadNo].dicFolderNameNgramIndex.Add(analyzeThreadValue[nThreadNo].workThreadValue.nFileNameIndexValue, new SortedSet<int>());
                                                    }

                                                    // MFTレコード番号を登録
                                                    analyzeThreadValue[nThreadNo].dicFolderNameNgramIndex[analyzeThreadValue[nThreadNo].workThreadValue.nFileNameIndexValue].Add(analyzeThreadValue[nThreadNo].workThreadValue.nMftRecordNo);
                                                }
                                                else
                                                {
                                                    // ファイル名インデックスのリストに格納
                                                    analyzeThreadValue[nThreadNo].workThreadValue.listFileNameNgramIndex.Add(analyzeThreadValue[nThreadNo].workThreadValue.nFileNameIndexValue);
                                                }
                                                analyzeThreadValue[nThreadNo].workThreadValue.nFileNameIndexCounter += 2;
                                            }
                                        }
                                    }
                                    // A folder's dicFolderInfo entry keeps a copy of the fuzzy
                                    // title only (nFuzzyFileTitleBytes bytes), or null when the
                                    // title is empty. The folder also gets a 10-byte entry in
                                    // byteFolderMftRecordNoList.
                                    if (analyzeThreadValue[nThreadNo].workThreadValue.fileTypeMftRecord == FILE_TYPE.FOLDER)
                                    {
                                        // フォルダ情報を格納(Key＝MTFレコード番号)
                                        analyzeThreadValue[nThreadNo].dicFolderInfo.Add(analyzeThreadValue[nThreadNo].workThreadValue.nMftRecordNo, new clsMftDatabase.clsFolderInfoValue());
                                        analyzeThreadValue[nThreadNo].dicFolderInfo[analyzeThreadValue[nThreadNo].workThreadValue.nMftRecordNo].nParentMftRecordNo =
                                            analyzeThreadValue[nThreadNo].workThreadValue.nParentMftRecordNo;
                                        analyzeThreadValue[nThreadNo].dicFolderInfo[analyzeThreadValue[nThreadNo].workThreadValue.nMftRecordNo].sFolderName =
                                            Encoding.Unicode.GetString(byteMftReadBuffer, analyzeThreadValue[nThreadNo].workThreadValue.nFileNamePos, analyzeThreadValue[nThreadNo].workThreadValue.nFileNameBytes);
                                        analyzeThreadValue[nThreadNo].dicFolderInfo[analyzeThreadValue[nThreadNo].workThreadValue.nMftRecordNo].nFileAttribute = analyzeThreadValue[nThreadNo].workThreadValue.nMftFileAttribute;
                                        analyzeThreadValue[nThreadNo].dicFolderInfo[analyzeThreadValue[nThreadNo].workThreadValue.nMftRecordNo].nFileAttribute |= 16;
                                        analyzeThreadValue[nThreadNo].dicFolderInfo[analyzeThreadValue[nThreadNo].workThreadValue.nMftRecordNo].nCreateTime = analyzeThreadValue[nThreadNo].workThreadValue.nCreateTime;
                                        analyzeThreadValue[nThreadNo].dicFolderInfo[analyzeThreadValue[nThreadNo].workThreadValue.nMftRecordNo].nUpdateTime = analyzeThreadValue[nThreadNo].workThreadValue.nUpdateTime;
                                        if (analyzeThreadValue[nThreadNo].workThreadValue.nFuzzyFileTitleBytes <= 0)
                                        {
                                            analyzeThreadValue[nThreadNo].dicFolderInfo[analyzeThreadValue[nThreadNo].workThreadValue.nMftRecordNo].byteFuzzyFileName = null;
                                        }
                                        else
                                        {
                                            analyzeThreadValue[nThreadNo].dicFolderInfo[analyzeThreadValue[nThreadNo].workThreadValue.nMftRecordNo].byteFuzzyFileName = new byte[analyzeThreadValue[nThreadNo].workThreadValue.nFuzzyFileTitleBytes];
                                            Array.Copy(analyzeThreadValue[nThreadNo].workThreadValue.byteFuzzyFileName, 0, analyzeThreadValue[nThreadNo].dicFolderInfo[analyzeThreadValue[nThreadNo].workThreadValue.nMftRecordNo].byteFuzzyFileName, 0, analyzeThreadValue[nThreadNo].workThreadValue.nFuzzyFileTitleBytes);
                                        }
                                        // Each record-number entry is 10 bytes at 10 * count. Byte
                                        // 0 holds the drive ID, bytes 1 to 4 the parent and bytes
                                        // 5 to 8 the record number, both little-endian. For
                                        // example, entry 3 starts at 30, and parent 5 is written
                                        // as 05 00 00 00 at bytes 31 to 34. The array is indexed
                                        // without a size check, so it relies on having room for
                                        // every folder of the slice.
                                        analyzeThreadValue[nThreadNo].byteFolderMftRecordNoList[10 * analyzeThreadValue[nThreadNo].nFolderMftRecordNoListCount] = analyzeThreadValue[nThreadNo].workThreadValue.nDriveID;
                                        analyzeThreadValue[nThreadNo].byteFolderMftRecordNoList[10 * analyzeThreadValue[nThreadNo].nFolderMftRecordNoListCount + 1] = (Byte)(analyzeThreadValue[nThreadNo].workThreadValue.nParentMftRecordNo & 0x000000FF);
                                        analyzeThreadValue[nThreadNo].byteFolderMftRecordNoList[10 * analyzeThreadValue[nThreadNo].nFolderMftRecordNoListCount + 1 + 1] = (Byte)((analyzeThreadValue[nThreadNo].workThreadValue.nParentMftRecordNo & 0x0000FF00) >> 8);
                                        analyzeThreadValue[nThreadNo].byteFolderMftRecordNoList[10 * analyzeThreadValue[nThreadNo].nFolderMftRecordNoListCount + 1 + 2] = (Byte)((analyzeThreadValue[nThreadNo].workThreadValue.nParentMftRecordNo & 0x00FF0000) >> 16);
                                        analyzeThreadValue[nThreadNo].byteFolderMftRecordNoList[10 * analyzeThreadValue[nThreadNo].nFolderMftRecordNoListCount + 1 + 3] = (Byte)((analyzeThreadValue[nThreadNo].workThreadValue.nParentMftRecordNo & 0xFF000000) >> 24);

                                        analyzeThreadValue[nThreadNo].byteFolderMftRecordNoList[10 * analyzeThreadValue[nThreadNo].nFolderMftRecordNoListCount + 5] = (Byte)(analyzeThreadValue[nThreadNo].workThreadValue.nMftRecordNo & 0x000000FF);
                                        analyzeThreadValue[nThreadNo].byteFolderMftRecordNoList[10 * analyzeThreadValue[nThreadNo].nFolderMftRecordNoListCount + 5 + 1] = (Byte)((analyzeThreadValue[nThreadNo].workThreadValue.nMftRecordNo & 0x0000FF00) >> 8);
                                        analyzeThreadValue[nThreadNo].byteFolderMftRecordNoList[10 * analyzeThreadValue[nThreadNo].nFolderMftRecordNoListCount + 5 + 2] = (Byte)((analyzeThreadValue[nThreadNo].workThreadValue.nMftRecordNo & 0x00FF0000) >> 16);
                                        analyzeThreadValue[nThreadNo].byteFolderMftRecordNoList[10 * analyzeThreadValue[nThreadNo].nFolderMftRecordNoListCount + 5 + 3] = (Byte)((analyzeThreadValue[nThreadNo].workThreadValue.nMftRecordNo & 0xFF000000) >> 24);

                                        analyzeThreadValue[nThreadNo].nFolderMftRecordNoListCount++;
                                    }
                                    else if (analyzeThreadValue[nThreadNo].workThreadValue.fileTypeMftRecord == FILE_TYPE.FILE)
                                    {
                                        // A file with one accepted name is written in full to
                                        // byteMftRecordInfoBuf after its position is recorded in
                                        // dicMftRecordInfoPosList. A record number seen again is
                                        // only logged. A file with several names instead gets one
                                        // clsMultiFileInfoValue per name, collected under its
                                        // record number.
                                        if (analyzeThreadValue[nThreadNo].workThreadValue.nFileNameCount <= 1)
                                        {
                                            // 1つのファイルに複数のファイル名がない場合

                                            // ファイル名が1つのファイルのMFTレコード情報位置リストを更新
                                            if (analyzeThreadValue[nThreadNo].dicMftRecordInfoPosList.ContainsKey(analyzeThreadValue[nThreadNo].workThreadValue.nMftRecordNo))
                                            {
                                                clsLogger.WriteLog(LogLevel.WARNING,
                                                    "MFTレコード情報位置リスト登録済エラー : " + analyzeThreadValue[nThreadNo].workThreadValue.nMftRecordNo.ToString());
                                            }
                                            else
                                            {
                                                // The stored position is the buffer length before
                                                // the write, so it points at the start of this
                                                // record's data. If WriteMftRecordBuf returns false,
                                                // the position is removed again. Either way,
                                                // nMftRecordInfoBufBytes then advances by the
                                                // nWriteMftRecordBytes the call reported.
                                                analyzeThreadValue[nThreadNo].dicMftRecordInfoPosList.Add(analyzeThreadValue[nThreadNo].workThreadValue.nMftRecordNo, analyzeThreadValue[nThreadNo].nMftRecordInfoBufBytes);

                                                // ファイルデータのみに対してMFTレコードデータを格納
                                                if (Program.mftDatabase.WriteMftRecordBuf(
                                                    analyzeThreadValue[nThreadNo].workThreadValue.nMftRecordNo,
                                                    analyzeThreadValue[nThreadNo].workThreadValue.nParentMftRecordNo,
                                                    analyzeThreadValue[nThreadNo].workThreadValue.nMftFileAttribute,
                                                    analyzeThreadValue[nThreadNo].workThreadValue.nFileNameBytes,
                                                    analyzeThreadValue[nThreadNo].workThreadValue.nFileNamePos,
                                                    ref byteMftReadBuffer,
                                                    analyzeThreadValue[nThreadNo].workThreadValue.nCreateTime,
                                                    analyzeThreadValue[nThreadNo].workThreadValue.nUpdateTime,
                                                    analyzeThreadValue[nThreadNo].workThreadValue.nFileSize,
                                                    analyzeThreadValue[nThreadNo].workThreadValue.nFuzzyFileNameBytes,
                                                    0,
                                                    analyzeThreadValue[nThreadNo].workThreadValue.byteFuzzyFileName,
                                                    analyzeThreadValue[nThreadNo].workThreadValue.nExtensionBytes,
                                                    analyzeThreadValue[nThreadNo].nMftRecordInfoBufBytes,
                                                    ref analyzeThreadValue[nThreadNo].byteMftRecordInfoBuf,
                                                    ref analyzeThreadValue[nThreadNo].workThreadValue.nWriteMftRecordBytes
                                                    ) == false)
                                                {
                                                    clsLogger.WriteLog(LogLevel.WARNING,
                                                        "MFTレコード情報バッファ書き込みエラー : " + analyzeThreadValue[nThreadNo].workThreadValue.nMftRecordNo.ToString());
                                                    analyzeThreadValue[nThreadNo].dicMftRecordInfoPosList.Remove(analyzeThreadValue[nThreadNo].workThreadValue.nMftRecordNo);

                                                }
                                                analyzeThreadValue[nThreadNo].nMftRecordInfoBufBytes += analyzeThreadValue[nThreadNo].workThreadValue.nWriteMftRecordBytes;

                                                // ファイルのMTFレコード番号リストに登録(ディレクトリレコード番号はスレッド別に個別に作成する)
                                                analyzeThreadValue[nThreadNo].byteFileMftRecordNoList[10 * analyzeThreadValue[nThreadNo].nFileMftRecordNoListCount] = analyzeThreadValue[nThreadNo].workThreadValue.nDriveID;
                                                analyzeThreadValue[nThreadNo].byteFileMftRecordNoList[10 * analyzeThreadValue[nThreadNo].nFileMftRecordNoListCount + 1] = (Byte)(analyzeThreadValue[nThreadNo].workThreadValue.nParentMftRecordNo & 0x000000FF);
                                                analyzeThreadValue[nThreadNo].byteFileMftRecordNoList[10 * analyzeThreadValue[nThreadNo].nFileMftRecordNoListCount + 1 + 1] = (Byte)((analyzeThreadValue[nThreadNo].workThreadValue.nParentMftRecordNo & 0x0000FF00) >> 8);
                                                analyzeThreadValue[nThreadNo].byteFileMftRecordNoList[10 * analyzeThreadValue[nThreadNo].nFileMftRecordNoListCount + 1 + 2] = (Byte)((analyzeThreadValue[nThreadNo].workThreadValue.nParentMftRecordNo & 0x00FF0000) >> 16);
                                                analyzeThreadValue[nThreadNo].byteFileMftRecordNoList[10 * analyzeThreadValue[nThreadNo].nFileMftRecordNoListCount + 1 + 3] = (Byte)((analyzeThreadValue[nThreadNo].workThreadValue.nParentMftRecordNo & 0xFF000000) >> 24);

                                                analyzeThreadValue[nThreadNo].byteFileMftRecordNoList[10 * analyzeThreadValue[nThreadNo].nFileMftRecordNoListCount + 5] = (Byte)(analyzeThreadValue[nThreadNo].workThreadValue.nMftRecordNo & 0x000000FF);
                                                analyzeThreadValue[nThreadNo].byteFileMftRecordNoList[10 * analyzeThreadValue[nThreadNo].nFileMftRecordNoListCount + 5 + 1] = (Byte)((analyzeThreadValue[nThreadNo].workThreadValue.nMftRecordNo & 0x0000FF00) >> 8);
                                                analyzeThreadValue[nThreadNo].byteFileMftRecordNoList[10 * analyzeThreadValue[nThreadNo].nFileMftRecordNoListCount + 5 + 2] = (Byte)((analyzeThreadValue[nThreadNo].workThreadValue.nMftRecordNo & 0x00FF0000) >> 16);
                                                analyzeThreadValue[nThreadNo].byteFileMftRecordNoList[10 * analyzeThreadValue[nThreadNo].nFileMftRecordNoListCount + 5 + 3] = (Byte)((analyzeThreadValue[nThreadNo].workThreadValue.nMftRecordNo & 0xFF000000) >> 24);

                                                // File entries use the same 10-byte layout as the
                                                // folder list and also set byte 9 to 0. The count
                                                // grows only for single-name files whose position
                                                // was newly recorded.
                                                analyzeThreadValue[nThreadNo].byteFileMftRecordNoList[10 * analyzeThreadValue[nThreadNo].nFileMftRecordNoListCount + 9] = 0x00;

                                                analyzeThreadValue[nThreadNo].nFileMftRecordNoListCount++;
                                            }
                                        }
                                        else
                                        {
                                            // 1つのファイルに複数のファイル名がある場合

                                            // 重複ファイル情報リストの生成
                                            if (analyzeThreadValue[nThreadNo].dicMultiFileInfoList.ContainsKey(analyzeThreadValue[nThreadNo].workThreadValue.nMftRecordNo) == false)
                                            {
                                                // The inner dictionary for a record is created on
                                                // its first name. Each entry keeps the decoded
                                                // UTF-16 name and a copy of the whole fuzzy name,
                                                // not just the title.
                                                analyzeThreadValue[nThreadNo].dicMultiFileInfoList.Add(analyzeThreadValue[nThreadNo].workThreadValue.nMftRecordNo, new Dictionary<Byte, clsMftDatabase.clsMultiFileInfoValue>());
                                            }

                                            // 重複ファイル情報をワーク値に格納し、重複ファイルリストに登録
                                            analyzeThreadValue[nThreadNo].workThreadValue.multiFileInfoValue = new clsMftDatabase.clsMultiFileInfoValue();
                                            analyzeThreadValue[nThreadNo].workThreadValue.multiFileInfoValue.nParentMftRecordNo = analyzeThreadValue[nThreadNo].workThreadValue.nParentMftRecordNo;
                                            analyzeThreadValue[nThreadNo].workThreadValue.multiFileInfoValue.nFileAttribute = analyzeThreadValue[nThreadNo].workThreadValue.nMftFileAttribute;
                                            analyzeThreadValue[nThreadNo].workThreadValue.multiFileInfoValue.nCreateTime = analyzeThreadValue[nThreadNo].workThreadValue.nCreateTime;
                                            analyzeThreadValue[nThreadNo].workThreadValue.multiFileInfoValue.nUpdateTime = analyzeThreadValue[nThreadNo].workThreadValue.nUpdateTime;
                                            analyzeThreadValue[nThreadNo].workThreadValue.multiFileInfoValue.nFileSize = analyzeThreadValue[nThreadNo].workThreadValue.nFileSize;
                                            analyzeThreadValue[nThreadNo].workThreadValue.multiFileInfoValue.nExtensionBytes = analyzeThreadValue[nThreadNo].workThreadValue.nExtensionBytes;
                                            analyzeThreadValue[nThreadNo].workThreadValue.multiFileInfoValue.sFileName = Encoding.Unicode.GetString(byteMftReadBuffer, analyzeThreadValue[nThreadNo].workThreadValue.nFileNamePos, analyzeThreadValue[nThreadNo].workThreadValue.nFileNameBytes);
                                            analyzeThreadValue[nThreadNo].workThreadValue.multiFileInfoValue.byteFuzzyFileName = new byte[analyzeThreadValue[nThreadNo].workThreadValue.nFuzzyFileNameBytes];
                                            Array.Copy(analyzeThreadValue[nThreadNo].workThreadValue.byteFuzzyFileName, 0, analyzeThreadValue[nThreadNo].workThreadValue.multiFileInfoValue.byteFuzzyFileName, 0, analyzeThreadValue[nThreadNo].workThreadValue.nFuzzyFileNameBytes);
                                            analyzeThreadValue[nThreadNo].workThreadValue.multiFileInfoValue.nFuzzyFileNameBytes = analyzeThreadValue[nThreadNo].workThreadValue.nFuzzyFileNameBytes;
                                            // The key is the inner dictionary's count before the
                                            // add, so one record's names are numbered 0, 1 and 2
                                            // in the order this loop visits them, starting with
                                            // the last accepted name.
                                            analyzeThreadValue[nThreadNo].dicMultiFileInfoList[analyzeThreadValue[nThreadNo].workThreadValue.nMftRecordNo].Add((Byte)analyzeThreadValue[nThreadNo].dicMultiFileInfoList[analyzeThreadValue[nThreadNo].workThreadValue.nMftRecordNo].Count, analyzeThreadValue[nThreadNo].workThreadValue.multiFileInfoValue);

                                            // あいまい名称の位置がリストになければ先にデフォルト値を登録しておく
                                            if (analyzeThreadValue[nThreadNo].dicFuzzyFileNamePosList.ContainsKey(analyzeThreadValue[nThreadNo].workThreadValue.nMftRecordNo) == false)
                                            {
                                                // The -1 placeholder gives the record a key in
                                                // dicFuzzyFileNamePosList. The fuzzy-buffer step
                                                // below excludes multi-name files, so no buffer
                                                // position is written for them in this method.
                                                analyzeThreadValue[nThreadNo].dicFuzzyFileNamePosList.Add(analyzeThreadValue[nThreadNo].workThreadValue.nMftRecordNo, -1);
                                            }
                                        }

                                        // 拡張子カウント用の情報を除いておく
                                        if (analyzeThreadValue[nThreadNo].workThreadValue.nExtensionBytes > 0)
                                        {
                                            // Consecutive file records with the same extension are
                                            // gathered into a run, and a record that cannot join
                                            // it closes it. The extension bytes start 2 bytes
                                            // after the title in byteFuzzyFileName. Files without
                                            // an extension do not take part and leave the current
                                            // run open.
                                            analyzeThreadValue[nThreadNo].workThreadValue.nExtensionPos = analyzeThreadValue[nThreadNo].workThreadValue.nFuzzyFileTitleBytes + 2;
                                            analyzeThreadValue[nThreadNo].workThreadValue.bExtensionCompare = true;

                                            // 基準値チェック
                                            if (analyzeThreadValue[nThreadNo].workThreadValue.nBaseExtensionMftRecordNo <= 0)
                                            {
                                                // While nBaseExtensionMftRecordNo is 0 or less there
                                                // is no run yet, so this record starts one.
                                                analyzeThreadValue[nThreadNo].workThreadValue.bExtensionCompare = false;
                                            }
                                            else if (analyzeThreadValue[nThreadNo].workThreadValue.nFileNameValueIndex == 0 &&
                                                analyzeThreadValue[nThreadNo].workThreadValue.nBaseExtensionMftRecordNo + analyzeThreadValue[nThreadNo].workThreadValue.nBaseExtensionSeqCount != analyzeThreadValue[nThreadNo].workThreadValue.nMftRecordNo)
                                            {
                                                // For a record's first name, its number must equal
                                                // base plus count. With a run based at 200 and a
                                                // count of 3, record 203 can join while 205 cannot.
                                                // Later names of a multi-name record skip this
                                                // number test.
                                                analyzeThreadValue[nThreadNo].workThreadValue.bExtensionCompare = false;
                                            }
                                            else if (analyzeThreadValue[nThreadNo].workThreadValue.nBaseExtensionStringBytes != analyzeThreadValue[nThreadNo].workThreadValue.nExtensionBytes)
                                            {
                                                // A different extension length ends the run without
                                                // comparing any bytes.
                                                analyzeThreadValue[nThreadNo].workThreadValue.bExtensionCompare = false;
                                            }
                                            else
                                            {
                                                // 拡張子自体の比較
                                                analyzeThreadValue[nThreadNo].workThreadValue.nExtensionComparePos = 0;
                                                // The extension bytes are compared two at a time,
                                                // and the first unequal pair ends the run.
                                                while (analyzeThreadValue[nThreadNo].workThreadValue.nExtensionComparePos < analyzeThreadValue[nThreadNo].workThreadValue.nBaseExtensionStringBytes)
                                                {
                                                    if (analyzeThreadValue[nThreadNo].workThreadValue.byteFuzzyFileName[analyzeThreadValue[nThreadNo].workThreadValue.nExtensionPos + analyzeThreadValue[nThreadNo].workThreadValue.nExtensionComparePos] !=
                                                        analyzeThreadValue[nThreadNo].workThreadValue.byteBaseExtensionString[analyzeThreadValue[nThreadNo].workThreadValue.nExtensionComparePos] ||
                                                        analyzeThreadValue[nThreadNo].workThreadValue.byteFuzzyFileName[analyzeThreadValue[nThreadNo].workThreadValue.nExtensionPos + analyzeThreadValue[nThreadNo].workThreadValue.nExtensionComparePos + 1] !=
                                                        analyzeThreadValue[nThreadNo].workThreadValue.byteBaseExtensionString[analyzeThreadValue[nThreadNo].workThreadValue.nExtensionComparePos + 1])
                                                    {
                                                        analyzeThreadValue[nThreadNo].workThreadValue.bExtensionCompare = false;
                                                        break;
                                                    }
                                                    analyzeThreadValue[nThreadNo].workThreadValue.nExtensionComparePos += 2;
                                                }
                                            }

                                            // 基準値のチェック
                                            if (analyzeThreadValue[nThreadNo].workThreadValue.bExtensionCompare == true)
                                            {
                                                // A matching first name extends the run by one
                                                // record. Matching later names of the same record
                                                // add nothing, because that record was already
                                                // counted.
                                                if (analyzeThreadValue[nThreadNo].workThreadValue.nFileNameValueIndex == 0)
                                                {
                                                    // 1つ目のファイル名データのみ、レコード番号の連番をチェックし加算する
                                                    analyzeThreadValue[nThreadNo].workThreadValue.nBaseExtensionSeqCount++;
                                                }
                                            }
                                            else
                                            {
                                                // 連番にならない時は、前回までをリストに登録して、基準値を更新する

                                                // 拡張子チェックのため基準値が決定する時であること
                                                if (WriteCompressExtensionMftRecordNoBuffer(nThreadNo, ref analyzeThreadValue) == false)
                                                {
                                                    // The closing run is handed over while its base
                                                    // fields, for example base 200 and count 4, are
                                                    // still in place, and only then are they replaced
                                                    // below. A failure is only logged.
                                                    clsLogger.WriteLog(LogLevel.ERROR, "拡張子別MFTレコード番号リスト追加登録エラー");
                                                }

                                                // 作業用基準拡張子文字列バッファが不足していたら増設
                                                if (analyzeThreadValue[nThreadNo].workThreadValue.byteBaseExtensionString.Length < analyzeThreadValue[nThreadNo].workThreadValue.nExtensionBytes)
                                                {
                                                    clsLogger.WriteLog(LogLevel.WARNING, "作業用基準拡張子文字列バッファサイズ更新 : " + analyzeThreadValue[nThreadNo].workThreadValue.nExtensionBytes.ToString());
                                                    // The base buffer is replaced only when this
                                                    // extension is longer than it, and the new one has
                                                    // spare room: 20 extension bytes give 1024 + 40 =
                                                    // 1064 bytes.
                                                    analyzeThreadValue[nThreadNo].workThreadValue.byteBaseExtensionString = new byte[1024 + analyzeThreadValue[nThreadNo].workThreadValue.nExtensionBytes * 2];
                                                }

                                                // 基準値を更新
                                                Array.Copy(analyzeThreadValue[nThreadNo].workThreadValue.byteFuzzyFileName, analyzeThreadValue[nThreadNo].workThreadValue.nExtensionPos, analyzeThreadValue[nThreadNo].workThreadValue.byteBaseExtensionString, 0, analyzeThreadValue[nThreadNo].workThreadValue.nExtensionBytes);
                                                analyzeThreadValue[nThreadNo].workThreadValue.nBaseExtensionStringBytes = analyzeThreadValue[nThreadNo].workThreadValue.nExtensionBytes;
                                                // The new run starts at this record with count 1, so
                                                // the next record that can join must be this number
                                                // plus 1.
                                                analyzeThreadValue[nThreadNo].workThreadValue.nBaseExtensionMftRecordNo = analyzeThreadValue[nThreadNo].workThreadValue.nMftRecordNo;
                                                analyzeThreadValue[nThreadNo].workThreadValue.nBaseExtensionSeqCount = 1;
                                            }
                                        }
                                    }

                                    // あいまい名称の位置を登録、マルチファイルは最後のレコード番号のみ登録する
                                    if (
                                        (analyzeThreadValue[nThreadNo].workThreadValue.fileTypeMftRecord == FILE_TYPE.FOLDER)
                                        ||
                                        (analyzeThreadValue[nThreadNo].workThreadValue.fileTypeMftRecord == FILE_TYPE.FILE && analyzeThreadValue[nThreadNo].workThreadValue.nFileNameCount <= 1)
                                    ){
                                        // Fuzzy names are appended only for folders and
                                        // single-name files. If the record number is already
                                        // present, the first entry stays and the new one is logged
                                        // and dropped.
                                        if (analyzeThreadValue[nThreadNo].dicFuzzyFileNamePosList.ContainsKey(analyzeThreadValue[nThreadNo].workThreadValue.nMftRecordNo))
                                        {
                                            clsLogger.WriteLog(LogLevel.WARNING,
                                                "あいまい検索ファイル名登録 : レコード番号重複発生 : " + analyzeThreadValue[nThreadNo].workThreadValue.nMftRecordNo.ToString());
                                        }
                                        else
                                        {
                                            // 固定長バッファが不足していたら増設
                                            if (analyzeThreadValue[nThreadNo].byteFuzzyFileNameBuf.Length < 4 + analyzeThreadValue[nThreadNo].nFuzzyFileNameBufBytes + analyzeThreadValue[nThreadNo].workThreadValue.nFuzzyFileNameBytes)
                                            {
                                                clsLogger.WriteLog(LogLevel.INFORMATION, 
                                                    "あいまい検索ファイル名バッファ不足時にバッファ拡張 : " + analyzeThreadValue[nThreadNo].nFuzzyFileNameBufBytes.ToString() + "バイト");
                                                // The buffer grows only when the 4-byte length
                                                // prefix plus the name would not fit, and then it
                                                // grows to 1,000,000 bytes beyond what is needed.
                                                Array.Resize(ref analyzeThreadValue[nThreadNo].byteFuzzyFileNameBuf, 1000000 + 4 + analyzeThreadValue[nThreadNo].nFuzzyFileNameBufBytes + analyzeThreadValue[nThreadNo].workThreadValue.nFuzzyFileNameBytes);
                                            }

                                            // Each entry is a 4-byte little-endian length followed
                                            // by the fuzzy bytes, and dicFuzzyFileNamePosList
                                            // holds the entry's start. With 500 bytes used and a
                                            // 20-byte name, the length goes to 500 to 503 and the
                                            // name to 504 to 523. Position 500 is recorded, and
                                            // the used count becomes 524.
                                            analyzeThreadValue[nThreadNo].byteFuzzyFileNameBuf[analyzeThreadValue[nThreadNo].nFuzzyFileNameBufBytes] = (Byte)(analyzeThreadValue[nThreadNo].workThreadValue.nFuzzyFileNameBytes & 0x000000FF);
                                            analyzeThreadValue[nThreadNo].byteFuzzyFileNameBuf[analyzeThreadValue[nThreadNo].nFuzzyFileNameBufBytes + 1] = (Byte)((analyzeThreadValue[nThreadNo].workThreadValue.nFuzzyFileNameBytes & 0x0000FF00) >> 8);
                                            analyzeThreadValue[nThreadNo].byteFuzzyFileNameBuf[analyzeThreadValue[nThreadNo].nFuzzyFileNameBufBytes + 2] = (Byte)((analyzeThreadValue[nThreadNo].workThreadValue.nFuzzyFileNameBytes & 0x00FF0000) >> 16);
                                            analyzeThreadValue[nThreadNo].byteFuzzyFileNameBuf[analyzeThreadValue[nThreadNo].nFuzzyFileNameBufBytes + 3] = (Byte)((analyzeThreadValue[nThreadNo].workThreadValue.nFuzzyFileNameBytes & 0xFF000000) >> 24);
                                            Array.Copy(analyzeThreadValue[nThreadNo].workThreadValue.byteFuzzyFileName, 0, analyzeThreadValue[nThreadNo].byteFuzzyFileNameBuf, analyzeThreadValue[nThreadNo].nFuzzyFileNameBufBytes + 4, analyzeThreadValue[nThreadNo].workThreadValue.nFuzzyFileNameBytes);
                                            analyzeThreadValue[nThreadNo].dicFuzzyFileNamePosList.Add(analyzeThreadValue[nThreadNo].workThreadValue.nMftRecordNo, analyzeThreadValue[nThreadNo].nFuzzyFileNameBufBytes);
                                            analyzeThreadValue[nThreadNo].nFuzzyFileNameBufBytes += 4;
                                            analyzeThreadValue[nThreadNo].nFuzzyFileNameBufBytes += analyzeThreadValue[nThreadNo].workThreadValue.nFuzzyFileNameBytes;
                                        }
                                    }

                                    // あいまい削除名称の先頭8バイトを数値化
                                    analyzeThreadValue[nThreadNo].workThreadValue.nFuzzyFileNameHead = 0;
                                    // The head key packs up to the first 8 fuzzy bytes in 2-byte
                                    // steps, little-endian, so a 5-byte name contributes only its
                                    // first 4 bytes. For example, the bytes 41 00 42 00 give
                                    // 0x00420041.
                                    if (analyzeThreadValue[nThreadNo].workThreadValue.nFuzzyFileNameBytes >= 2)
                                    {
                                        analyzeThreadValue[nThreadNo].workThreadValue.nFuzzyFileNameHead += analyzeThreadValue[nThreadNo].workThreadValue.byteFuzzyFileName[0];
                                        analyzeThreadValue[nThreadNo].workThreadValue.nFuzzyFileNameHead += (ulong)analyzeThreadValue[nThreadNo].workThreadValue.byteFuzzyFileName[1] << 8;
                                    }
                                    if (analyzeThreadValue[nThreadNo].workThreadValue.nFuzzyFileNameBytes >= 4)
                                    {
                                        analyzeThreadValue[nThreadNo].workThreadValue.nFuzzyFileNameHead += (ulong)analyzeThreadValue[nThreadNo].workThreadValue.byteFuzzyFileName[2] << 16;
                                        analyzeThreadValue[nThreadNo].workThreadValue.nFuzzyFileNameHead += (ulong)analyzeThreadValue[nThreadNo].workThreadValue.byteFuzzyFileName[3] << 24;
                                    }
                                    if (analyzeThreadValue[nThreadNo].workThreadValue.nFuzzyFileNameBytes >= 6)
                                    {
                                        analyzeThreadValue[nThreadNo].workThreadValue.nFuzzyFileNameHead += (ulong)analyzeThreadValue[nThreadNo].workThreadValue.byteFuzzyFileName[4] << 32;
                                        analyzeThreadValue[nThreadNo].workThreadValue.nFuzzyFileNameHead += (ulong)analyzeThreadValue[nThreadNo].workThreadValue.byteFuzzyFileName[5] << 40;
                                    }
                                    if (analyzeThreadValue[nThreadNo].workThreadValue.nFuzzyFileNameBytes >= 8)
                                    {
                                        analyzeThreadValue[nThreadNo].workThreadValue.nFuzzyFileNameHead += (ulong)analyzeThreadValue[nThreadNo].workThreadValue.byteFuzzyFileName[6] << 48;
                                        analyzeThreadValue[nThreadNo].workThreadValue.nFuzzyFileNameHead += (ulong)analyzeThreadValue[nThreadNo].workThreadValue.byteFuzzyFileName[7] << 56;
                                    }

                                    // あいまい削除名称の先頭8バイトの出現回数をカウント
                                    if (analyzeThreadValue[nThreadNo].workThreadValue.fileTypeMftRecord == FILE_TYPE.FOLDER)
                                    {
                                        // フォルダのあいまいファイル名回数
                                        if (analyzeThreadValue[nThreadNo].dicFuzzyFolderNameHeadCount.ContainsKey(analyzeThreadValue[nThreadNo].workThreadValue.nFuzzyFileNameHead) == false)
                                        {
                                            // Head keys are counted separately for folders and
                                            // files. The first sighting stores 1, and each later
                                            // one increments it.
                                            analyzeThreadValue[nThreadNo].dicFuzzyFolderNameHeadCount.Add(analyzeThreadValue[nThreadNo].workThreadValue.nFuzzyFileNameHead, 1);
                                        }
                                        else
                                        {
                                            analyzeThreadValue[nThreadNo].dicFuzzyFolderNameHeadCount[analyzeThreadValue[nThreadNo].workThreadValue.nFuzzyFileNameHead]++;
                                        }
                                    }
                                    else if (analyzeThreadValue[nThreadNo].workThreadValue.fileTypeMftRecord == FILE_TYPE.FILE)
                                    {
                                        // ファイルのあいまいファイル名回数
                                        if (analyzeThreadValue[nThreadNo].dicFuzzyFileNameHeadCount.ContainsKey(analyzeThreadValue[nThreadNo].workThreadValue.nFuzzyFileNameHead) == false)
                                        {
                                            analyzeThreadValue[nThreadNo].dicFuzzyFileNameHeadCount.Add(analyzeThreadValue[nThreadNo].workThreadValue.nFuzzyFileNameHead, 1);
                                        }
                                        else
                                        {
                                            analyzeThreadValue[nThreadNo].dicFuzzyFileNameHeadCount[analyzeThreadValue[nThreadNo].workThreadValue.nFuzzyFileNameHead]++;
                                        }
                                    }
                                }
                                analyzeThreadValue[nThreadNo].workThreadValue.nFileNameValueIndex++;
                            }

                            // FILE種別の場合のみN-gramインデックスを作る(FOLDERの場合は直下のファイル数を、ファイルの登録の時に加算するため)
                            if (analyzeThreadValue[nThreadNo].workThreadValue.fileTypeMftRecord == FILE_TYPE.FILE)
                            {
                                // Only FILE records call SetFileNameNgramIndex here, with the keys
                                // gathered in listFileNameNgramIndex. Folder keys were already
                                // written to dicFolderNameNgramIndex above.
                                if (SetFileNameNgramIndex(nThreadNo, ref analyzeThreadValue) == false)
                                {
                                    clsLogger.WriteLog(LogLevel.WARNING, "ファイル名N-gramインデックス格納エラー : " + analyzeThreadValue[nThreadNo].workThreadValue.nMftRecordNo.ToString());
                                }
                            }
                        }

                        // 前回取得のファイル名N-gramインデックスを保持
                        analyzeThreadValue[nThreadNo].workThreadValue.nBeforeMftRecordNo = analyzeThreadValue[nThreadNo].workThreadValue.nMftRecordNo;
                        // These two values feed the run check of the next parsed record. A record
                        // abandoned by a continue or by an exception never gets here, so the
                        // earlier values stay in place.
                        analyzeThreadValue[nThreadNo].workThreadValue.fileTypeBeforeMftRecord = analyzeThreadValue[nThreadNo].workThreadValue.fileTypeMftRecord;
                    }
                    catch (ThreadAbortException)
                    {
                        // A thread abort ends the slice at once with false, without the final
                        // flushes after the loop.
                        clsLogger.WriteLog(LogLevel.WARNING, "MFTレコード読み込み スレッド中断");
                        return false;
                    }
                    catch (Exception ex)
                    {
                        // Any other exception costs only the current record. After logging,
                        // control falls through to the increment below, and parsing resumes at the
                        // next slot. Anything already written for the failed record, such as a
                        // dicFolderInfo entry or a buffer entry, stays as it is.
                        StackTrace objMyStackTrace = new StackTrace();
                        clsLogger.WriteLog(LogLevel.EXCEPTION, "MFTレコード読み込み 例外エラー : " + ex.ToString() + Environment.NewLine + objMyStackTrace.ToString());
                    }

                    // 次のレコードの解析へ
                    analyzeThreadValue[nThreadNo].workThreadValue.nMftRecordPos++;
                }

                // After the last slot, or after the buffer-end break, the open n-gram run is
                // flushed with an empty current list, the same way a broken run is closed inside
                // the loop.
                analyzeThreadValue[nThreadNo].workThreadValue.listFileNameNgramIndex.Clear();
                if (SetFileNameNgramIndex(nThreadNo, ref analyzeThreadValue) == false)
                {
                    clsLogger.WriteLog(LogLevel.WARNING, "ファイル名N-gramインデックス格納（スレッド別後処理）エラー");
                }

                // 前回登録分の拡張子カウント用を登録する
                if (WriteCompressExtensionMftRecordNoBuffer(nThreadNo, ref analyzeThreadValue) == false)
                {
                    // The open extension run is handed over last. Cancellation and abort return
                    // before either of these final calls is made.
                    clsLogger.WriteLog(LogLevel.ERROR, "拡張子別MFTレコード番号リスト追加登録エラー");
                }

                return true;
            }
            catch (ThreadAbortException)
            {
                clsLogger.WriteLog(LogLevel.WARNING, "スレッド中断");
                return false;
            }
            catch (Exception ex)
            {
                // An exception here, for example from the final flushes, returns false. The log
                // entry adds ex.TargetSite and a fresh stack trace of the current thread.
                StackTrace objMyStackTrace = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + Environment.NewLine + objMyStackTrace.ToString());
                return false;
            }
        }
    }
}
