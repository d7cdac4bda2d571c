/*
 * Reads NTFS metadata directly from a volume handle. It opens \\.\X:, queries the volume geometry
 * and the USN journal (creating the journal if absent), finds the runs of the $MFT data from
 * record 0, and fetches single MFT records or raw byte ranges. GetNtfsDriveInfo opens and closes
 * its own handle; the other public methods take a handle from OpenDrive, which the caller releases
 * with CloseHandle. Change tracking has two steps. GetMftUpdateRecordList reads the journal from a
 * StartUsn into a map of record numbers to OR-ed reasons, and GetMftJournalData turns that map
 * into one packed buffer of records fetched through ReadMftRecord.
 */
using common;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace TorriLia
{
    /// <summary>
    /// MFT読み込みクラス（NTFSボリューム読み込み関数）
    /// </summary>
    public partial class clsMft
    {
        #region Win32 API定義

        /// <summary>
        /// Standard Win32 values for CreateFile access, sharing and creation, and the seek origin
        /// for SetFilePointerEx; sharing both read and write lets other handles keep using the
        /// mounted volume while this one reads it.
        /// </summary>
        private const uint GENERIC_READ = 0x80000000;
        private const uint FILE_SHARE_READ_WRITE = 0x00000003;    // FILE_SHARE_READ | FILE_SHARE_WRITE
        private const uint OPEN_EXISTING = 3;
        private const uint FILE_BEGIN = 0;

        /// <summary>
        /// FSCTL_QUERY_USN_JOURNAL: ボリュームにUSNジャーナルが無い
        /// </summary>
        private const int ERROR_JOURNAL_NOT_ACTIVE = 1179;

        /// <summary>
        /// SetLastError = true on these imports is what lets callers read Marshal.GetLastWin32Error
        /// after a failed call.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern IntPtr CreateFile(string lpFileName, uint dwDesiredAccess, uint dwShareMode, IntPtr lpSecurityAttributes,
                                                uint dwCreationDisposition, uint dwFlagsAndAttributes, IntPtr hTemplateFile);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool DeviceIoControl(IntPtr hDevice, uint dwIoControlCode, IntPtr lpInBuffer, int nInBufferSize,
                                                   IntPtr lpOutBuffer, int nOutBufferSize, out int lpBytesReturned, IntPtr lpOverlapped);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool SetFilePointerEx(IntPtr hFile, long liDistanceToMove, out long lpNewFilePointer, uint dwMoveMethod);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool ReadFile(IntPtr hFile, IntPtr lpBuffer, int nNumberOfBytesToRead, out int lpNumberOfBytesRead, IntPtr lpOverlapped);

        /// <summary>
        /// Imported under another name through EntryPoint, so the public CloseHandle wrapper below
        /// can use the Win32 name without a clash.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "CloseHandle", SetLastError = true)]
        private static extern bool Win32CloseHandle(IntPtr hObject);

        #endregion

        #region ドライブオープン・クローズ

        /// <summary>
        /// ドライブオープン（\\.\X: を読み込み用に開く）
        /// </summary>
        /// <param name="sDriveLetter">ドライブレター（先頭1文字を使用）</param>
        /// <returns>ドライブハンドル（失敗時 IntPtr.Zero）</returns>
        public static IntPtr OpenDrive(string sDriveLetter)
        {
            try
            {
                // Only the first non-blank character is used, upper-cased, so "c", "c:" and " c:\"
                // all become \\.\C:; an empty or blank string throws in Substring, and the catch
                // returns IntPtr.Zero.
                string sVolumePath = @"\\.\" + sDriveLetter.Trim().Substring(0, 1).ToUpper() + ":";
                IntPtr hFile = CreateFile(sVolumePath, GENERIC_READ, FILE_SHARE_READ_WRITE, IntPtr.Zero, OPEN_EXISTING, 0, IntPtr.Zero);
                // CreateFile reports failure with INVALID_HANDLE_VALUE (-1); zero is also checked
                // because callers treat IntPtr.Zero as "no handle".
                if (hFile == IntPtr.Zero || hFile == new IntPtr(-1))
                {
                    clsLogger.WriteLog(LogLevel.ERROR, "ドライブオープンエラー : " + sVolumePath + "  エラーコード=" + Marshal.GetLastWin32Error().ToString());
                    return IntPtr.Zero;
                }
                return hFile;
            }
            catch (Exception ex)
            {
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.ToString() + Environment.NewLine + new StackTrace().ToString());
                return IntPtr.Zero;
            }
        }

        /// <summary>
        /// ドライブクローズ
        /// </summary>
        /// <param name="hFile">ドライブハンドル</param>
        /// <returns>処理結果 True=正常終了 False=異常終了</returns>
        public static bool CloseHandle(IntPtr hFile)
        {
            try
            {
                // Returns the Win32 result unchanged; false means the handle was not closed, and
                // nothing is logged in that case.
                return Win32CloseHandle(hFile);
            }
            catch (Exception ex)
            {
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.ToString() + Environment.NewLine + new StackTrace().ToString());
                return false;
            }
        }

        #endregion

        #region NTFSドライブ情報取得

        /// <summary>
        /// NTFSドライブ情報取得
        /// </summary>
        /// <param name="sDriveLetter">ドライブレター</param>
        /// <param name="nDriveMftRecordCount">MFTレコード件数（MftValidDataLength / レコードバイト数）</param>
        /// <param name="nDriveMftSectorBytes">物理セクタバイト数</param>
        /// <param name="nLastUsn">最終USN</param>
        /// <param name="nUsnJournalID">USNジャーナルID</param>
        /// <param name="dicMftRecordList">MFTレコード格納位置リスト（物理セクタ位置, MFTレコード件数）: $MFTの$DATAランの順</param>
        /// <returns>処理結果 True=正常終了 False=異常終了</returns>
        public static unsafe bool GetNtfsDriveInfo(string sDriveLetter, ref int nDriveMftRecordCount, ref int nDriveMftSectorBytes,
                                                   ref long nLastUsn, ref ulong nUsnJournalID, ref SortedDictionary<long, int> dicMftRecordList)
        {
            // Declared outside the try so that the finally block can close the handle on every
            // exit after a successful open.
            IntPtr hFile = IntPtr.Zero;

            try
            {
                // The list is created if null and then cleared on every call, so a failed call
                // leaves it empty or partly filled, never holding an earlier volume's runs.
                if (dicMftRecordList == null)
                {
                    dicMftRecordList = new SortedDictionary<long, int>();
                }
                dicMftRecordList.Clear();

                hFile = OpenDrive(sDriveLetter);
                if (hFile == IntPtr.Zero)
                {
                    return false;
                }

                // ボリューム情報取得
                int nBytes = 0;
                strNtfsVolumeDataBuffer volumeData = new strNtfsVolumeDataBuffer();
                // The struct is a stack local, so its address can be passed without pinning; the
                // size checks reject zero values that would divide by zero below.
                if (DeviceIoControl(hFile, FSCTL_GET_NTFS_VOLUME_DATA, IntPtr.Zero, 0, (IntPtr)(&volumeData), sizeof(strNtfsVolumeDataBuffer), out nBytes, IntPtr.Zero) == false
                    || volumeData.BytesPerFileRecordSegment <= 0 || volumeData.BytesPerSector <= 0)
                {
                    clsLogger.WriteLog(LogLevel.ERROR, "NTFSボリューム情報取得エラー : " + sDriveLetter + "  エラーコード=" + Marshal.GetLastWin32Error().ToString());
                    return false;
                }
                // Example: a MftValidDataLength of 262144 with 1024-byte records gives 256
                // records.
                nDriveMftRecordCount = (int)(volumeData.MftValidDataLength / volumeData.BytesPerFileRecordSegment);
                nDriveMftSectorBytes = volumeData.BytesPerSector;

                // USNジャーナル情報取得（未作成の場合は作成）
                strUsnJournalData usnJournalData = new strUsnJournalData();
                uint nRecordLength = 0;
                int nError = QueryUsnJournal(hFile, ref usnJournalData, ref nRecordLength);
                // Only this error code leads to creating a journal; any other nonzero code from
                // the query fails the call at the check below.
                if (nError == ERROR_JOURNAL_NOT_ACTIVE)
                {
                    clsLogger.WriteLog(LogLevel.INFORMATION, "USNジャーナル作成 : " + sDriveLetter);
                    strCreateUsnJournalData createData = new strCreateUsnJournalData();
                    createData.nMaximumSize = 0x2000000;        // 32MB
                    createData.nAllocationDelta = 0x400000;     // 4MB
                    if (DeviceIoControl(hFile, FSCTL_CREATE_USN_JOURNAL, (IntPtr)(&createData), sizeof(strCreateUsnJournalData), IntPtr.Zero, 0, out nBytes, IntPtr.Zero) == false)
                    {
                        clsLogger.WriteLog(LogLevel.ERROR, "USNジャーナル作成エラー : " + sDriveLetter + "  エラーコード=" + Marshal.GetLastWin32Error().ToString());
                        return false;
                    }
                    // The second query's result goes through the same error check as the first, so
                    // a journal that still cannot be queried fails the call.
                    nError = QueryUsnJournal(hFile, ref usnJournalData, ref nRecordLength);
                }
                if (nError != 0)
                {
                    clsLogger.WriteLog(LogLevel.ERROR, "USNジャーナル情報取得エラー : " + sDriveLetter + "  エラーコード=" + nError.ToString());
                    return false;
                }
                // NextUsn is the USN that the next change will receive, so a later journal read
                // starting here sees only changes made after this call.
                nLastUsn = usnJournalData.NextUsn;
                nUsnJournalID = usnJournalData.UsnJournalID;

                // MFTレコード0($MFT)の$DATA属性ランリストからMFTの格納位置を取得
                byte[] byteRecord = null;
                // Record 0 is read by the same ioctl as any other record, so byteRecord holds the
                // 12-byte output header followed by the record.
                if (ReadMftRecord(hFile, 0, ref byteRecord) == false)
                {
                    clsLogger.WriteLog(LogLevel.ERROR, "$MFTレコード取得エラー : " + sDriveLetter);
                    return false;
                }
                // Offsets inside the record are shifted by the 12-byte header; the ushort at
                // record offset 0x14 is the offset of the first attribute.
                int nPos = 12 + BitConverter.ToUInt16(byteRecord, 12 + 0x14);      // 先頭属性位置
                // Walks the attributes by their length field; a type of 0xFFFFFFFF or a
                // non-positive length ends the walk, and the 16-byte bound keeps the header reads
                // inside the buffer.
                while (nPos + 16 <= byteRecord.Length)
                {
                    uint nType = BitConverter.ToUInt32(byteRecord, nPos);
                    int nLength = BitConverter.ToInt32(byteRecord, nPos + 4);
                    if (nType == 0xFFFFFFFF || nLength <= 0)
                    {
                        break;
                    }
                    // 名前無し・非常駐の$DATA属性
                    if (nType == (uint)MFT_RECORD_ATTRIBUTE.DATA && byteRecord[nPos + 8] == 1 && byteRecord[nPos + 9] == 0)
                    {
                        // Run offsets are in clusters, but the map key is a sector position; for
                        // example, 4096-byte clusters on 512-byte sectors give 8.
                        long nSectorsPerCluster = volumeData.BytesPerCluster / volumeData.BytesPerSector;
                        long nLcn = 0;
                        // Counts down the records still to be placed, so the last run is cut at
                        // MftValidDataLength rather than counting space that is allocated but
                        // unused.
                        int nRemainCount = nDriveMftRecordCount;
                        // The ushort at attribute offset 0x20 locates the run list inside this
                        // attribute.
                        int nRun = nPos + BitConverter.ToUInt16(byteRecord, nPos + 0x20);
                        // Stops at the zero header byte that ends the run list, at the end of the
                        // attribute, or once every valid record has a position.
                        while (nRun < nPos + nLength && byteRecord[nRun] != 0 && nRemainCount > 0)
                        {
                            // Each run header holds, in its low nibble, the byte count of the
                            // cluster length and, in its high nibble, the byte count of the signed
                            // LCN delta; both fields follow in little-endian order.
                            int nLenBytes = byteRecord[nRun] & 0x0F;
                            int nOffBytes = byteRecord[nRun] >> 4;
                            long nClusters = 0;
                            long nOffset = 0;
                            for (int i = 0; i < nLenBytes; i++)
                            {
                                nClusters |= (long)byteRecord[nRun + 1 + i] << (8 * i);
                            }
                            for (int i = 0; i < nOffBytes; i++)
                            {
                                nOffset |= (long)byteRecord[nRun + 1 + nLenBytes + i] << (8 * i);
                            }
                            // The offset is a signed delta from the previous run; when the top bit
                            // of its last byte is set the delta is negative, so a single byte 0xF0
                            // gives 240 - 256 = -16.
                            if (nOffBytes > 0 && (byteRecord[nRun + nLenBytes + nOffBytes] & 0x80) != 0)
                            {
                                nOffset -= 1L << (8 * nOffBytes);      // 符号拡張
                            }
                            nRun += 1 + nLenBytes + nOffBytes;
                            // A run with no offset has no clusters on disk; it is skipped without
                            // moving nLcn or using up the remaining count.
                            if (nOffBytes == 0)
                            {
                                continue;       // スパース
                            }
                            // Example: header 0x31 with length byte 0x20 and offset bytes 00 0C 00
                            // gives 32 clusters at LCN 3072; with 4096-byte clusters, 512-byte
                            // sectors and 1024-byte records, this stores key 24576 with 128
                            // records.
                            nLcn += nOffset;
                            int nCount = (int)Math.Min(nRemainCount, nClusters * volumeData.BytesPerCluster / volumeData.BytesPerFileRecordSegment);
                            dicMftRecordList[nLcn * nSectorsPerCluster] = nCount;
                            nRemainCount -= nCount;
                        }
                        // Only the first unnamed non-resident $DATA attribute is used; its run
                        // list is the whole result.
                        break;
                    }
                    nPos += nLength;
                }

                clsLogger.WriteLog(LogLevel.INFORMATION, "NTFSドライブ情報取得 : " + sDriveLetter + "  MFTレコード件数=" + nDriveMftRecordCount.ToString() + "  MFT格納位置リスト=" + dicMftRecordList.Count.ToString() + "件");
                return true;
            }
            catch (Exception ex)
            {
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.ToString() + Environment.NewLine + new StackTrace().ToString());
                return false;
            }
            finally
            {
                // OpenDrive returns IntPtr.Zero on failure, so nothing is closed when nothing was
                // opened.
                if (hFile != IntPtr.Zero)
                {
                    CloseHandle(hFile);
                }
            }
        }

        #endregion

        #region MFTレコード読み込み

        /// <summary>
        /// MFTレコード読み込み（ボリュームの指定位置からMFTレコードを直接読み込む）
        /// </summary>
        /// <param name="hFile">ドライブハンドル</param>
        /// <param name="nRecordPos">読み込み開始位置（バイト）</param>
        /// <param name="nBufferOffset">バッファ書き込み開始位置</param>
        /// <param name="nReadBytes">読み込みバイト数</param>
        /// <param name="byteMftReadBuffer">読み込みバッファ（不足時は拡張）</param>
        /// <returns>読み込みバイト数（エラー時 -1）</returns>
        public static unsafe int ReadMftRecordBuffer(IntPtr hFile, long nRecordPos, int nBufferOffset, int nReadBytes, ref byte[] byteMftReadBuffer)
        {
            try
            {
                // Array.Resize keeps the existing bytes, so data already placed before
                // nBufferOffset survives when the buffer grows.
                if (byteMftReadBuffer == null || byteMftReadBuffer.Length < nBufferOffset + nReadBytes)
                {
                    Array.Resize(ref byteMftReadBuffer, nBufferOffset + nReadBytes);
                }

                long nNewPos = 0;
                int nRead = 0;
                // nRecordPos is a byte offset, so a sector key from GetNtfsDriveInfo has to be
                // multiplied by the sector size first.
                bool bResult = SetFilePointerEx(hFile, nRecordPos, out nNewPos, FILE_BEGIN);
                if (bResult == true)
                {
                    // The buffer is pinned only while ReadFile runs, and ReadFile writes directly
                    // at p + nBufferOffset.
                    fixed (byte* p = byteMftReadBuffer)
                    {
                        bResult = ReadFile(hFile, (IntPtr)(p + nBufferOffset), nReadBytes, out nRead, IntPtr.Zero);
                    }
                }
                if (bResult == false)
                {
                    clsLogger.WriteLog(LogLevel.ERROR, "MFTレコード読み込みエラー : 読み込み位置=" + nRecordPos.ToString() + "  エラーコード=" + Marshal.GetLastWin32Error().ToString());
                    return -1;
                }
                // ReadFile can report fewer bytes than were asked for, so callers should rely on
                // this count rather than nReadBytes.
                return nRead;
            }
            catch (Exception ex)
            {
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.ToString() + Environment.NewLine + new StackTrace().ToString());
                return -1;
            }
        }

        /// <summary>
        /// MFTレコード1件取得（FSCTL_GET_NTFS_FILE_RECORD）
        /// </summary>
        /// <param name="hFile">ドライブハンドル</param>
        /// <param name="nMftRecordNo">MFTレコード番号</param>
        /// <param name="byteMftRecordBuffer">NTFS_FILE_RECORD_OUTPUT_BUFFER（参照番号8 + レコード長4 + MFTレコード）</param>
        /// <returns>処理結果 True=指定レコード取得 False=エラー／別レコード（未使用レコード）</returns>
        public static unsafe bool ReadMftRecord(IntPtr hFile, int nMftRecordNo, ref byte[] byteMftRecordBuffer)
        {
            try
            {
                // A null or too-small buffer is replaced by a new one sized for the whole output
                // buffer; a buffer that is large enough is reused.
                if (byteMftRecordBuffer == null || byteMftRecordBuffer.Length < NTFS_FILE_RECORD_OUTPUT_LEN)
                {
                    byteMftRecordBuffer = new byte[NTFS_FILE_RECORD_OUTPUT_LEN];
                }

                // The input is a 64-bit file reference; passing the bare record number leaves the
                // sequence part zero.
                long nFileReference = nMftRecordNo;
                int nBytes = 0;
                bool bResult;
                fixed (byte* p = byteMftRecordBuffer)
                {
                    bResult = DeviceIoControl(hFile, FSCTL_GET_NTFS_FILE_RECORD, (IntPtr)(&nFileReference), NTFS_FILE_RECORD_INPUT_LEN,
                                              (IntPtr)p, NTFS_FILE_RECORD_OUTPUT_LEN, out nBytes, IntPtr.Zero);
                }
                // Only an ioctl failure is logged; a record that comes back as a different number
                // returns false without a log entry.
                if (bResult == false)
                {
                    clsLogger.WriteLog(LogLevel.WARNING, "MFTレコード取得エラー : MFTレコード番号=" + nMftRecordNo.ToString() + "  エラーコード=" + Marshal.GetLastWin32Error().ToString());
                    return false;
                }

                // 未使用レコードの場合はNTFSが直前の使用中レコードを返す
                return (BitConverter.ToInt64(byteMftRecordBuffer, 0) & 0x0000FFFFFFFFFFFF) == nMftRecordNo;
            }
            catch (Exception ex)
            {
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.ToString() + Environment.NewLine + new StackTrace().ToString());
                return false;
            }
        }

        #endregion

        #region USNジャーナル

        /// <summary>
        /// USNジャーナル情報取得（FSCTL_QUERY_USN_JOURNAL）
        /// </summary>
        /// <returns>Win32エラーコード（0=正常）</returns>
        private static unsafe int QueryUsnJournal(IntPtr hFile, ref strUsnJournalData usnJournalData, ref uint nRecordLength)
        {
            int nBytes = 0;
            // usnJournalData is a ref that may point into the heap, so it is pinned while the
            // kernel writes into it.
            fixed (strUsnJournalData* p = &usnJournalData)
            {
                if (DeviceIoControl(hFile, FSCTL_QUERY_USN_JOURNAL, IntPtr.Zero, 0, (IntPtr)p, sizeof(strUsnJournalData), out nBytes, IntPtr.Zero) == true)
                {
                    // nRecordLength is set only on success; on failure it keeps the caller's
                    // value.
                    nRecordLength = (uint)nBytes;
                    return 0;
                }
            }
            // Read right after the failed call, before any other P/Invoke can replace the last
            // error.
            return Marshal.GetLastWin32Error();
        }

        /// <summary>
        /// 最新USN取得
        /// </summary>
        /// <param name="hFile">ドライブハンドル</param>
        /// <param name="usnJournalData">USN_JOURNAL_DATA</param>
        /// <param name="nRecordLength">取得バイト数</param>
        /// <param name="nLastUsn">最終USN（NextUsn）</param>
        /// <param name="nUsnJournalID">USNジャーナルID</param>
        /// <returns>処理結果 True=正常終了 False=異常終了</returns>
        public static bool GetNowUsn(IntPtr hFile, ref strUsnJournalData usnJournalData, ref uint nRecordLength, out long nLastUsn, out ulong nUsnJournalID)
        {
            // The outputs are zeroed first, so every failure path returns 0 for both.
            nLastUsn = 0;
            nUsnJournalID = 0;
            try
            {
                // Unlike GetNtfsDriveInfo, this does not create an inactive journal; that case is
                // reported as an error.
                int nError = QueryUsnJournal(hFile, ref usnJournalData, ref nRecordLength);
                if (nError != 0)
                {
                    clsLogger.WriteLog(LogLevel.ERROR, "USNジャーナル情報取得エラー : エラーコード=" + nError.ToString());
                    return false;
                }
                nLastUsn = usnJournalData.NextUsn;
                nUsnJournalID = usnJournalData.UsnJournalID;
                return true;
            }
            catch (Exception ex)
            {
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.ToString() + Environment.NewLine + new StackTrace().ToString());
                return false;
            }
        }

        /// <summary>
        /// MFT更新レコード番号リスト取得（FSCTL_READ_USN_JOURNAL をレコードが無くなるまで繰り返す）
        /// </summary>
        /// <param name="hFile">ドライブハンドル</param>
        /// <param name="pReadUsnJournal">READ_USN_JOURNAL_DATA（StartUsnは読み込みに合わせて進める）</param>
        /// <param name="nReadUsnJournalBytes">READ_USN_JOURNAL_DATAバイト数</param>
        /// <param name="readUsnJournalDataOutput">出力バッファ</param>
        /// <param name="dicMftRecordList">MFTレコード番号, 更新理由(USN_REASONの論理和)</param>
        /// <returns>処理結果 True=正常終了 False=異常終了</returns>
        public static unsafe bool GetMftUpdateRecordList(IntPtr hFile, IntPtr pReadUsnJournal, int nReadUsnJournalBytes,
                                                         ref strReadUsnJournalDataOutput readUsnJournalDataOutput, ref Dictionary<int, uint> dicMftRecordList)
        {
            try
            {
                // An existing dictionary is not cleared, so reasons are OR-ed onto entries left by
                // earlier calls.
                if (dicMftRecordList == null)
                {
                    dicMftRecordList = new Dictionary<int, uint>();
                }

                // Pins the fixed-size byte buffer inside the caller's struct for the whole read
                // loop, because each ioctl writes into it.
                fixed (byte* pOut = &readUsnJournalDataOutput.byteBuf.FixedElementField)
                {
                    while (true)
                    {
                        int nBytes = 0;
                        // pReadUsnJournal must stay valid for the whole call; its first 8 bytes
                        // are read as the StartUsn and are overwritten as reading moves forward.
                        if (DeviceIoControl(hFile, FSCTL_READ_USN_JOURNAL, pReadUsnJournal, nReadUsnJournalBytes,
                                            (IntPtr)pOut, READ_USN_JOURNAL_DATA_OUTPUT_LEN, out nBytes, IntPtr.Zero) == false)
                        {
                            clsLogger.WriteLog(LogLevel.ERROR, "USNジャーナル読み込みエラー : エラーコード=" + Marshal.GetLastWin32Error().ToString());
                            return false;
                        }

                        // 先頭8バイトは次回読み込み開始USN、以降USN_RECORDの並び
                        long nNextUsn = *(long*)pOut;
                        int nPos = 8;
                        // A record's fixed part, up to FILENAMEOFFSET, must lie inside the
                        // returned bytes before any of its fields are read.
                        while (nPos + (int)USN_RECORD.FILENAMEOFFSET <= nBytes)
                        {
                            strUsnRecord* pRecord = (strUsnRecord*)(pOut + nPos);
                            // A zero length would never move nPos forward, so it ends this batch.
                            if (pRecord->RecordLength == 0)
                            {
                                break;
                            }
                            // The low 48 bits of the file reference are the record number; the
                            // upper sequence bits are dropped, so all uses of one record slot
                            // merge into a single entry.
                            int nRecordNo = (int)(pRecord->FileReferenceNumber & 0x0000FFFFFFFFFFFF);
                            uint nReason = 0;
                            // Reasons from several journal entries for one record are OR-ed
                            // together: entries with reasons A and then B leave A | B, and
                            // TryGetValue gives 0 for a new record.
                            dicMftRecordList.TryGetValue(nRecordNo, out nReason);
                            dicMftRecordList[nRecordNo] = nReason | pRecord->Reason;
                            nPos += (int)pRecord->RecordLength;
                        }

                        // レコード無し（次回USNのみ）または進まない場合は終了
                        if (nBytes <= 8 || nNextUsn <= Marshal.ReadInt64(pReadUsnJournal))
                        {
                            break;
                        }
                        // Moving StartUsn forward before the next ioctl makes each pass read the
                        // following batch instead of the same one again.
                        Marshal.WriteInt64(pReadUsnJournal, nNextUsn);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.ToString() + Environment.NewLine + new StackTrace().ToString());
                return false;
            }
        }

        /// <summary>
        /// 更新MFTジャーナルデータ作成
        /// 1件毎に レコード番号(4) + 更新理由(4) + データバイト数(4) + NTFS_FILE_RECORD_OUTPUT_BUFFER（取得できない削除レコードは0バイト）
        /// </summary>
        /// <param name="hFile">ドライブハンドル</param>
        /// <param name="dicMftRecordList">MFTレコード番号, 更新理由</param>
        /// <param name="byteReadUsnJournal">作成データ</param>
        /// <returns>作成データバイト数（エラー時 -1）</returns>
        public static int GetMftJournalData(IntPtr hFile, Dictionary<int, uint> dicMftRecordList, ref byte[] byteReadUsnJournal)
        {
            try
            {
                // Sized for the worst case, in which every record is readable; the return value,
                // not the array length, tells how much is filled. For example, three records with
                // one unreadable fill 2 × (12 + NTFS_FILE_RECORD_OUTPUT_LEN) + 12 bytes.
                byteReadUsnJournal = new byte[dicMftRecordList.Count * (12 + NTFS_FILE_RECORD_OUTPUT_LEN)];
                // Shared across iterations; ReadMftRecord allocates it on the first call and
                // reuses it afterwards.
                byte[] byteRecord = null;
                int nWriteBytes = 0;
                // Entries come out in Dictionary enumeration order, which is not sorted by record
                // number.
                foreach (KeyValuePair<int, uint> item in dicMftRecordList)
                {
                    int nRecordBytes = 0;
                    // A false result covers both an ioctl error and a slot that NTFS reports as
                    // another record; in either case the entry keeps a data length of zero.
                    if (ReadMftRecord(hFile, item.Key, ref byteRecord) == true)
                    {
                        nRecordBytes = NTFS_FILE_RECORD_OUTPUT_LEN;
                        Array.Copy(byteRecord, 0, byteReadUsnJournal, nWriteBytes + 12, nRecordBytes);
                    }
                    // The header goes at nWriteBytes and the body, when there is one, at
                    // nWriteBytes + 12, so each entry's data length field tells how big it is.
                    clsByteControl.IntToByte(ref byteReadUsnJournal, nWriteBytes, item.Key);
                    clsByteControl.UIntToByte(ref byteReadUsnJournal, nWriteBytes + 4, item.Value);
                    clsByteControl.IntToByte(ref byteReadUsnJournal, nWriteBytes + 8, nRecordBytes);
                    // Moving ahead by 12 plus the body length packs the entries back to back, so a
                    // reader has to step through them using each data length field.
                    nWriteBytes += 12 + nRecordBytes;
                }
                return nWriteBytes;
            }
            catch (Exception ex)
            {
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.ToString() + Environment.NewLine + new StackTrace().ToString());
                return -1;
            }
        }

        #endregion
    }
}
