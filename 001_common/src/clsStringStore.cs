/*
 * Keeps a de-duplicated store of encrypted strings in fixed-size sector files and hands back a
 * long key for each string. InitStore must run first: it scans the folder for data files whose
 * header carries the given unique key, loads every stored string into hash tables for duplicate
 * checks, and makes sure each sector size class has a file open for new values. AddValue resolves
 * each input to an existing key or allocates new sectors, keeping new values only in per-file
 * pending caches until FlushDataFile appends them to disk and updates the headers. GetString and
 * the two searches read values back by checking a two-level read cache, then the pending caches,
 * then the files. A key is the file index shifted left 20 bits plus the sector index inside that
 * file.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace common
{
    /// <summary>
    /// Key example: file index 3 and sector 5 give (3 &lt;&lt; 20) + 5 = 3145733; masking with
    /// MAX_SECTOR_COUNT recovers 5, and shifting right by DATA_FILE_BIT_SHIFT recovers 3.
    /// </summary>
    public class clsStringStore
    {
        //データファイルの最大セクタ数は1,048,575セクタまで
        private const int MAX_SECTOR_COUNT = 1048575;
        //64bit値の上位bitは、データファイルの格納セクタインデックスまでの20bit右シフト値
        private const int DATA_FILE_BIT_SHIFT = 20;

        // 登録文字列キーに、これ以下の値が入力された場合は無効値扱い
        private const int IGNORE_STRING_KEY = -1;

        //登録は各データファイルが最大セクタ数に達するまではファイルの切り替えが発生しないので、
        //登録ファイルの最大ファイルインデックスを常時保持しておいて、
        //データファイル名に格納してあるインデックスからではなく、この変数に設定してあるインデックス値から
        //ファイル名を採番することで、並列登録環境においても、ファイル名は昇順採番を保証できる

        //ファイル名の数値列は７桁
        private const int DATA_FILE_NUMBER_COLUMN = (7 + 1);

        //データファイルの拡張子名称
        private const string DATA_FILE_EXT = ".dat";

        //登録フラグ値
        private const byte REGIST_FLAG_ON = 0;
        /// <summary>
        /// Any flag value other than REGIST_FLAG_OFF is read back as open for registration, so a
        /// zeroed flag field means open.
        /// </summary>
        private const byte REGIST_FLAG_OFF = 1;

        //セクタ種類
        private const byte SINGLE_SECTOR = 0;
        /// <summary>
        /// A value too long for one 255-byte sector spans a START sector, any MIDDLE sectors and
        /// one END sector, at consecutive sector indexes in the same file.
        /// </summary>
        private const byte MULTI_SECTOR_START = 1;
        private const byte MULTI_SECTOR_MIDDLE = 2;
        /// <summary>
        /// GetSectorString decodes only SINGLE and START records; MIDDLE and END records are read
        /// only as continuations of a START record.
        /// </summary>
        private const byte MULTI_SECTOR_END = 3;

        //データファイル先頭はメタデータヘッダ部としているため、以降のデータ部ではヘッダ部のオフセットを考慮する必要がある

        //データファイル ヘッダ部のメタデータ格納位置
        //ユニークキー
        private const int DATA_FILE_POS_UNIQUE_KEY = 0;
        /// <summary>
        /// These header fields sit inside the first DATA_FILE_SECTOR_OFFSET bytes;
        /// CreateNewDataFile zero-fills that whole area before writing them.
        /// </summary>
        private const int DATA_FILE_LEN_UNIQUE_KEY = 8;
        //データファイルインデックス番号
        private const int DATA_FILE_POS_INDEX = 8;
        /// <summary>
        /// Read back with ReadInt16 by ReadDataFileInfo.
        /// </summary>
        private const int DATA_FILE_LEN_INDEX = 2;
        //セクタバイト数種類
        private const int DATA_FILE_POS_SECTOR_BYTE = 10;
        /// <summary>
        /// ConvertSectorByteType matches the single byte read at this position against the enum
        /// values.
        /// </summary>
        private const int DATA_FILE_LEN_SECTOR_BYTE = 2;
        //データファイル内保持数
        private const int DATA_FILE_POS_DATA_COUNT = 12;
        /// <summary>
        /// Holds the number of sectors on disk, not the number of strings; FlushDataFile reads it
        /// to find where to append and rewrites it after each write.
        /// </summary>
        private const int DATA_FILE_LEN_DATA_COUNT = 4;
        //登録ファイル管理フラグ 0x00(0)：登録可 0x01(1)：登録不可
        private const int DATA_FILE_POS_REGIST_FLAG = 16;
        private const int DATA_FILE_LEN_REGIST_FLAG = 2;

        //データファイル部のセクタオフセットバイト数
        //ヘッダ部の長さは256バイト以下なので、256バイトを使用
        private const int DATA_FILE_SECTOR_OFFSET = 256;

        //データファイル部 セクタ位置毎のメタデータ格納位置
        //セクタバイト数
        private const int DATA_FILE_SECTOR_POS_SIZE = 0;
        /// <summary>
        /// Each sector record is DATA_FILE_SECTOR_POS_DATA metadata bytes followed by the sector's
        /// data bytes, so record n starts at 256 + (8 + sector size) * n; with 16-byte sectors
        /// record 3 starts at 256 + 24 * 3 = 328.
        /// </summary>
        private const int DATA_FILE_SECTOR_LEN_SIZE = 2;
        //文字列長
        private const int DATA_FILE_SECTOR_POS_LENGTH = 2;
        /// <summary>
        /// Length in characters of the original string, written into every sector of a value;
        /// SearchStringAllParts uses it to skip values shorter than the search text.
        /// </summary>
        private const int DATA_FILE_SECTOR_LEN_LENGTH = 4;
        //複数セクタ時の登録情報
        private const int DATA_FILE_SECTOR_POS_MULTI = 6;
        /// <summary>
        /// Holds SINGLE_SECTOR or one of the MULTI_SECTOR_* values.
        /// </summary>
        private const int DATA_FILE_SECTOR_LEN_MULTI = 2;
        //データ格納位置
        private const int DATA_FILE_SECTOR_POS_DATA = 8;
        //複数セクタの先頭セクタに格納される暗号化文字列長までのオフセット値
        private const int DATA_FILE_SECTOR_POS_VALUE_SIZE = 8;
        /// <summary>
        /// Only in a START record: the total encrypted length as a 4-byte int at offset 8, so that
        /// record's data begins at offset 12 and carries 4 fewer bytes. GetSectorInfo and
        /// GetSectorString derive the sector count from this length.
        /// </summary>
        private const int DATA_FILE_SECTOR_LEN_VALUE_SIZE = 4;
        private const int DATA_FILE_SECTOR_POS_MULTI_DATA = 12;

        //セクタ別バイト数種類
        private enum SECTOR_BYTE_TYPE
        {
            /// <summary>
            /// The class of a value is the smallest of these sizes that holds its encrypted bytes;
            /// see GetSectorByteType.
            /// </summary>
            BYTE_4 = 4,
            BYTE_8 = 8,
            BYTE_16 = 16,
            BYTE_32 = 32,
            BYTE_64 = 64,
            BYTE_128 = 128,
            /// <summary>
            /// Largest class; values over 255 encrypted bytes also go here and span several
            /// sectors.
            /// </summary>
            BYTE_255 = 255,
            /// <summary>
            /// Returned for an empty encrypted value or an unknown header byte; InitStore creates
            /// no file for it, so AddValue rejects a value of this class.
            /// </summary>
            BYTE_UNKNOWN = 0
        };

        //クラス
        private clsCryptString cryptStringObject;

        /// <summary>
        /// Assigned only at the end of a successful InitStore; AddValue uses it with sDataFileTitle
        /// when it must create a replacement for a full file.
        /// </summary>
        private string sDataFileFolder = "";
        private string sDataFileTitle = "";
        private string sCryptKey = "";
        /// <summary>
        /// Highest file index known; a new file is requested at this value plus one, and the value
        /// then becomes the index the new file reports. Stays -1 until InitStore finds or creates a
        /// file.
        /// </summary>
        private int nMaxDataFileIndex = -1;

        /// <summary>
        /// Header key that marks a file as part of this store; written into every new file and
        /// compared when existing files are read.
        /// </summary>
        private long nSettingUniqueKey;
        /// <summary>
        /// Every accepted data file by its index, full ones included; reads map a key's upper bits
        /// to an entry here. Each entry also holds that file's pending, unflushed values.
        /// </summary>
        private SortedDictionary<int, clsDataFileInfo> dataFileInfoList = new SortedDictionary<int, clsDataFileInfo>();
        /// <summary>
        /// For each sector class, the index of the one file that currently takes new values.
        /// InitStore fills every class but BYTE_UNKNOWN, and AddValue replaces an entry when its
        /// file fills.
        /// </summary>
        private SortedDictionary<SECTOR_BYTE_TYPE, int> dictionaryRegistDataFile = new SortedDictionary<SECTOR_BYTE_TYPE, int>();
        /// <summary>
        /// Hash code to key for hash codes held by exactly one stored string. A hit is only a
        /// candidate: the stored string has to be read and compared.
        /// </summary>
        private Dictionary<int, long> dictionaryStringHashList = new Dictionary<int, long>();
        /// <summary>
        /// For hash codes shared by several stored strings: hash code to a map of exact string to
        /// key. A hash code that is here has been removed from dictionaryStringHashList.
        /// </summary>
        private Dictionary<int, Dictionary<string, long>> dictionaryMultiHashList = new Dictionary<int, Dictionary<string, long>>();

        //値情報キャッシュ
        private Dictionary<long, string> dicCacheFirst = new Dictionary<long, string>();
        /// <summary>
        /// dicCacheFirst takes a value on its first read from disk, and a second read of the same
        /// key moves it here. Each dictionary is emptied completely when it reaches its limit, see
        /// RegistValueCache.
        /// </summary>
        private Dictionary<long, string> dicCacheSecond = new Dictionary<long, string>();
        /// <summary>
        /// Running total of encrypted bytes added by AddValue since InitStore; FlushDataFile does
        /// not reset it.
        /// </summary>
        private long nCacheSize;

        /// <summary>
        /// Cleared at the start of SearchStringAllParts and checked after every sector; setting it
        /// while the scan runs stops it, and the keys found so far are returned.
        /// </summary>
        public bool bSearchAbort = false;

        // キャッシュ最大保持数 各キャッシュは最大保持数に達すると全てクリアする
        private const int CACHE_FIRST_MAX_COUNT = 10000;
        /// <summary>
        /// Limits for dicCacheFirst and dicCacheSecond; reaching one clears that whole dictionary
        /// rather than dropping single entries.
        /// </summary>
        private const int CACHE_SECOND_MAX_COUNT = 100000;

        //■関数
        //コンストラクタ
        public clsStringStore()
        {
        }

        //デストラクタ
        ~clsStringStore()
        {
        }

        // ストア初期化
        public bool InitStore(  long nUniqueKey,
                                string sSaveFolder,
                                string sSaveDataFileTitle,
                                string sSaveCryptKey)
        {
            // Returns false when the folder or title is empty, the folder cannot be made, or an
            // exception escapes; on true the store is ready for AddValue and reads.
            // dataFileInfoList and dictionaryRegistDataFile are not emptied here, so entries from
            // an earlier call are kept.
            try
            {
                //パラメータチェック
                if (string.IsNullOrEmpty(sSaveFolder))
                {
                    clsLogger.WriteLog(LogLevel.ERROR, "エラー : 保存フォルダ未指定");
                    return false;
                }
                if (string.IsNullOrEmpty(sSaveDataFileTitle))
                {
                    clsLogger.WriteLog(LogLevel.ERROR, "エラー : データファイルタイトル未指定");
                    return false;
                }

                //暗号化キーは未指定でも処理続行
                if (string.IsNullOrEmpty(sSaveDataFileTitle))
                {
                    sCryptKey = "";
                }
                else
                {
                    sCryptKey = sSaveCryptKey;
                }

                //保存フォルダが無い場合は作る
                if (!Directory.Exists(sSaveFolder))
                {
                    Directory.CreateDirectory(sSaveFolder);
                    if (!Directory.Exists(sSaveFolder))
                    {
                        clsLogger.WriteLog(LogLevel.ERROR, "エラー : 保存フォルダ作成失敗");
                        return false;
                    }
                }

                // Built from the key passed in; every value is encrypted and decrypted through
                // this object.
                cryptStringObject = new clsCryptString(sSaveCryptKey);

                // The hash tables start empty and are filled again from the files by
                // ReadDataFileInfo below.
                dictionaryStringHashList = new Dictionary<int, long>();
                dictionaryMultiHashList = new Dictionary<int, Dictionary<string, long>>();

                clsLogger.WriteLog(LogLevel.LOG, "設定データユニークキー : " + nUniqueKey.ToString());

                //データファイルが存在する場合は、全て読み込んで一意登録チェックを可能とする
                string sSerchPath = sSaveDataFileTitle + new string('?', (DATA_FILE_NUMBER_COLUMN)) + DATA_FILE_EXT;
                // One '?' wildcard per position of the file number limits the match to names built
                // from the title, a number and the extension.
                string[] sExistFileList = Directory.GetFiles(sSaveFolder, sSerchPath);

                // Each file is read in turn; a file that throws here is logged and skipped, and
                // the scan continues. ReadDataFileInfo returns null for files it rejects, and
                // those are skipped too.
                for (int i = 0; i < sExistFileList.Length; i++)
                {
                    try
                    {
                        // Besides the description, ReadDataFileInfo puts every string of the file
                        // into the hash tables, so strings stored in earlier runs are found as
                        // duplicates.
                        clsDataFileInfo fileInfo = ReadDataFileInfo(nUniqueKey, sExistFileList[i]);
                        if (fileInfo != null)
                        {
                            clsLogger.WriteLog(LogLevel.LOG, "バイト別登録ファイル情報  既存ファイル:" + fileInfo.sPath);

                            if (!dataFileInfoList.ContainsKey(fileInfo.nDataFileIndex))
                            {
                                dataFileInfoList.Add(fileInfo.nDataFileIndex, fileInfo);
                            }
                            // A file still open for registration becomes its class's current file;
                            // if several are open for one class, the first one read wins.
                            if ((fileInfo.bRegist == true) && (!dictionaryRegistDataFile.ContainsKey(fileInfo.sectorByteType)))
                            {
                                dictionaryRegistDataFile.Add(fileInfo.sectorByteType, fileInfo.nDataFileIndex);
                            }

                        }
                    }
                    catch (Exception e)
                    {
                        System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();
                        clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + st.ToString());
                    }
                }

                // Taken from the loaded files so new file numbers continue above the highest one;
                // with no files it stays -1, so the first new file is requested at index 0.
                nMaxDataFileIndex = -1;
                foreach (int nIndex in dataFileInfoList.Keys)
                {
                    if (nIndex > nMaxDataFileIndex)
                    {
                        nMaxDataFileIndex = nIndex;
                    }
                }

                clsLogger.WriteLog(LogLevel.LOG, "最大データファイルインデックス : " + nMaxDataFileIndex.ToString());

                // Each real class without an open file gets a new one here, at the next index.
                // With an empty folder seven files are requested, one for each size from 4 to 255
                // bytes.
                foreach (SECTOR_BYTE_TYPE sectorByteType in Enum.GetValues(typeof(SECTOR_BYTE_TYPE)))
                {
                    if (sectorByteType != SECTOR_BYTE_TYPE.BYTE_UNKNOWN)
                    {
                        if (!dictionaryRegistDataFile.ContainsKey(sectorByteType))
                        {
                            clsLogger.WriteLog(LogLevel.LOG, "バイト別登録ファイル情報 新規作成 : " + ((int)sectorByteType).ToString() + "byte");
                            //新規に対象バイト数の登録ファイルを作成
                            clsDataFileInfo fileInfo = CreateNewDataFile(nUniqueKey, sSaveFolder, sSaveDataFileTitle, sectorByteType, (nMaxDataFileIndex + 1));
                            // A failed creation is only skipped; that class then has no open file,
                            // and AddValue returns null for any value that needs it.
                            if (fileInfo != null)
                            {
                                clsLogger.WriteLog(LogLevel.LOG, "バイト別登録ファイル情報 新規ファイル : " + fileInfo.sPath);
                                // Tracking each new file here gives the next class's file the next
                                // number.
                                nMaxDataFileIndex = fileInfo.nDataFileIndex;
                                if (!dataFileInfoList.ContainsKey(fileInfo.nDataFileIndex))
                                {
                                    dataFileInfoList.Add(fileInfo.nDataFileIndex, fileInfo);
                                }

                                if (!dictionaryRegistDataFile.ContainsKey(sectorByteType))
                                {
                                    dictionaryRegistDataFile.Add(sectorByteType, fileInfo.nDataFileIndex);
                                }
                            }
                        }
                    }

                }

                //パスとタイトルの条件は全ての必須条件のため、クラス内部変数に保存
                sDataFileFolder = sSaveFolder;
                sDataFileTitle = sSaveDataFileTitle;

                nSettingUniqueKey = nUniqueKey;

                nCacheSize = 0;

                return true;
            }
            catch (Exception e)
            {
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + st.ToString());
                return false;
            }
        }

        // 新規作成データファイルの情報を返する
        private clsDataFileInfo CreateNewDataFile(long nUniqueKey,
                                                string sSaveFolder,
                                                string sSaveDataFileTitle,
                                                SECTOR_BYTE_TYPE sectorByteType,
                                                int nDataFileIndex)
        {
            // Writes only the header of a new file through clsSequenceFile.OpenFile and returns
            // its in-memory description with no sectors and an empty pending cache, or null on any
            // exception. The in-memory index is the one OpenFile reports, while the header
            // receives nDataFileIndex as passed.
            try
            {
                string sNewDataFilePath;
                int nDataFileIndexRes;

                using (FileStream fs = clsSequenceFile.OpenFile(sSaveFolder,
                                                                sSaveDataFileTitle,
                                                                DATA_FILE_EXT,
                                                                DATA_FILE_NUMBER_COLUMN,
                                                                0,
                                                                out sNewDataFilePath,
                                                                out nDataFileIndexRes))
                {
                    using (BinaryWriter bw = new BinaryWriter(fs))
                    {
                        bw.Seek(0, SeekOrigin.Begin);
                        // Zero-fills the whole header area first so the data area starts at
                        // DATA_FILE_SECTOR_OFFSET and unused header bytes read as zero.
                        bw.Write(new byte[(DATA_FILE_SECTOR_OFFSET)]);

                        bw.Seek(DATA_FILE_POS_UNIQUE_KEY, SeekOrigin.Begin);
                        bw.Write(BitConverter.GetBytes(nUniqueKey));

                        bw.Seek(DATA_FILE_POS_INDEX, SeekOrigin.Begin);
                        bw.Write(BitConverter.GetBytes(nDataFileIndex));

                        bw.Seek(DATA_FILE_POS_SECTOR_BYTE, SeekOrigin.Begin);
                        // The class size is written as a 16-bit value; ReadDataFileInfo reads one
                        // byte back at this position.
                        bw.Write(BitConverter.GetBytes((short)((byte)sectorByteType)));

                        bw.Seek(DATA_FILE_POS_DATA_COUNT, SeekOrigin.Begin);
                        bw.Write(BitConverter.GetBytes((int)0));

                        bw.Seek(DATA_FILE_POS_REGIST_FLAG, SeekOrigin.Begin);
                        bw.Write(BitConverter.GetBytes((short)REGIST_FLAG_ON));
                    }
                }

                return new clsDataFileInfo()
                {
                    sectorByteType = sectorByteType,
                    nRegistSectorCount = 0,
                    bRegist = true,
                    sPath = sNewDataFilePath,
                    nDataFileIndex = nDataFileIndexRes,
                    valueCacheList = new SortedDictionary<long, clsValueCache>()
                };
            }
            catch (Exception e)
            {
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + st.ToString());
                return null;
            }
        }

        // データファイルの情報を読み込み返する
        private clsDataFileInfo ReadDataFileInfo(long nUniqueKey, string sDataFilePath)
        {
            // Opens the file exclusively, checks its header and returns its description, or null
            // when the file is shorter than the header, carries another unique key, has an unknown
            // class, or throws. As a side effect every string stored in it is added to the
            // duplicate-check hash tables.
            try
            {
                clsDataFileInfo fileInfo = new clsDataFileInfo();

                using (FileStream fs = new FileStream(sDataFilePath, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                {
                    if (fs.Length < (DATA_FILE_SECTOR_OFFSET))
                    {
                        clsLogger.WriteLog(LogLevel.LOG, "ヘッダファイルサイズ以下のため、読み込み対象外 : " + sDataFilePath);
                        return null;
                    }

                    using (BinaryReader br = new BinaryReader(fs))
                    {
                        //ユニークキーチェック
                        br.BaseStream.Seek(DATA_FILE_POS_UNIQUE_KEY, SeekOrigin.Begin);
                        long nUniqueKeyRes = br.ReadInt64();
                        // Files in the folder whose header carries another unique key are left
                        // out, even when their names match the title.
                        if (nUniqueKey != nUniqueKeyRes)
                        {
                            clsLogger.WriteLog(LogLevel.LOG, "既存ファイル ユニークキー : " + nUniqueKeyRes.ToString());
                            clsLogger.WriteLog(LogLevel.LOG, "ユニークキー不一致のため、取得可能データファイル以外 : " + sDataFilePath);
                            return null;
                        }

                        //設定情報取得
                        br.BaseStream.Seek(DATA_FILE_POS_INDEX, SeekOrigin.Begin);
                        fileInfo.nDataFileIndex = br.ReadInt16();

                        br.BaseStream.Seek(DATA_FILE_POS_SECTOR_BYTE, SeekOrigin.Begin);
                        fileInfo.sectorByteType = ConvertSectorByteType(br.ReadByte());
                        if (fileInfo.sectorByteType == SECTOR_BYTE_TYPE.BYTE_UNKNOWN)
                        {
                            clsLogger.WriteLog(LogLevel.ERROR, "セクタバイト数種類 未対応エラー");
                            return null;
                        }

                        br.BaseStream.Seek(DATA_FILE_POS_DATA_COUNT, SeekOrigin.Begin);
                        fileInfo.nRegistSectorCount = br.ReadInt32();

                        fileInfo.sPath = sDataFilePath;

                        //登録フラグを取得する(0：登録可、1：登録不可)
                        br.BaseStream.Seek((DATA_FILE_POS_REGIST_FLAG), SeekOrigin.Begin);
                        // Only REGIST_FLAG_OFF closes a file; any other value leaves it open.
                        if (br.ReadInt16() == REGIST_FLAG_OFF)
                        {
                            fileInfo.bRegist = false;
                        }
                        else
                        {
                            fileInfo.bRegist = true;
                        }

                        fileInfo.valueCacheList = new SortedDictionary<long, clsValueCache>();

                        // Key of sector 0 in this file; sector i has key nBaseKey + i.
                        long nBaseKey = ((long)fileInfo.nDataFileIndex << DATA_FILE_BIT_SHIFT);
                        int nSectorCount = 0;

                        //既存ファイル上の全文字列を既存値チェック用のハッシュに保存
                        for (int i = 0; i < fileInfo.nRegistSectorCount; i++)
                        {
                            // The loop walks sector indexes up to the header's sector count;
                            // GetSectorValue also reports how many sectors the value at i covers,
                            // and the skip below jumps over the rest. Example: a value starting at
                            // sector 10 that spans 3 sectors moves i to 12, so the next round
                            // reads sector 13.
                            string sValue = GetSectorValue(br, i, (int)fileInfo.sectorByteType, out nSectorCount);
                            // An empty result, for example from a read that threw, adds nothing to
                            // the hash tables.
                            if (!string.IsNullOrEmpty(sValue))
                            {
                                // An earlier string with the same hash in this file is read through
                                // this reader, since the file is not listed yet and is held open.
                                int nHashCode = sValue.GetHashCode();
                                // Only a single-hash entry from this same file with a different
                                // key is split here; entries from earlier files are split by
                                // AddStringHashList, which reads them through GetString because
                                // those files are already listed.
                                if ((!dictionaryMultiHashList.ContainsKey(nHashCode)) && (dictionaryStringHashList.ContainsKey(nHashCode))
                                    && ((dictionaryStringHashList[nHashCode] >> DATA_FILE_BIT_SHIFT) == fileInfo.nDataFileIndex)
                                    && (dictionaryStringHashList[nHashCode] != (nBaseKey + i)))
                                {
                                    long nOldKey = dictionaryStringHashList[nHashCode];
                                    int nOldSectorCount = 0;
                                    // The low 20 bits of the old key give its sector index in this
                                    // file.
                                    string sOldValue = GetSectorValue(br, (int)(nOldKey & MAX_SECTOR_COUNT), (int)fileInfo.sectorByteType, out nOldSectorCount);
                                    Dictionary<string, long> dicHash = new Dictionary<string, long>();
                                    dicHash.Add(sOldValue, nOldKey);
                                    dictionaryMultiHashList.Add(nHashCode, dicHash);
                                    // The hash code now lives only in the multi table, so
                                    // AddStringHashList below adds the current string next to the
                                    // old one.
                                    dictionaryStringHashList.Remove(nHashCode);
                                }
                                AddStringHashList(sValue, (nBaseKey + i));
                            }
                            if (nSectorCount >= 2)
                            {
                                i += (nSectorCount - 1);
                            }
                        }
                    }
                }
                return fileInfo;
            }
            catch (Exception e)
            {
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + st.ToString());
                return null;
            }
        }

        // 文字列はストアに追加して通番のキーを返す(既存登録値の場合は既存の通番を返す)
        public long[] AddValue(string[] sAddStringList)
        {
            // Returns one key per input position, in input order, or null if any input cannot be
            // resolved, a needed file cannot be made, or an exception escapes. Repeated inputs in
            // one call get the same key. New values are only placed in pending caches and hash
            // tables; FlushDataFile has to run later to put them on disk.
            try
            {
                //入力すべき文字列の中から既存上の値のみを引いた文字列
                Dictionary<string, clsRegistKey> dicAddNewString = new Dictionary<string, clsRegistKey>();

                // 既存値判定が必要か判断し、必要な場合のみ、ファイルに書き込まれた値を直接読み込みて、存在チェックを実行
                // これにより、登録処理は、全て登録バッファ上での書き込みのみで可能となる

                Dictionary<long, string> dicCheckList = new Dictionary<long, string>();

                // First pass: for each distinct input decides whether it is already stored, new,
                // or must be compared with the stored string at its candidate key.
                for (int i = 0; i < sAddStringList.Length; i++)
                {
                    // Inputs already decided are skipped; an input waiting on the check list is
                    // not yet in dicAddNewString, so a repeat of it reaches the check-list test
                    // below and finds itself there, adding nothing.
                    if (!dicAddNewString.ContainsKey(sAddStringList[i]))
                    {
                        int nHashCode = sAddStringList[i].GetHashCode();

                        bool bCheckFlag = false;

                        // The hash code is shared by several stored strings, so the exact-string
                        // map decides without reading a file: absent means new.
                        if ((dictionaryMultiHashList.ContainsKey(nHashCode)) && (!dictionaryMultiHashList[nHashCode].ContainsKey(sAddStringList[i])))
                        {
                            if (!dicAddNewString.ContainsKey(sAddStringList[i]))
                            {
                                clsRegistKey addKey = new clsRegistKey();
                                addKey.nStringKey = IGNORE_STRING_KEY;
                                addKey.bRegist = true;
                                dicAddNewString.Add(sAddStringList[i], addKey);
                            }
                            bCheckFlag = true;
                        }
                        else if (dictionaryMultiHashList.ContainsKey(nHashCode))
                        {
                            // Present in the exact-string map, so its stored key is reused and
                            // nothing is registered.
                            clsRegistKey addKey = new clsRegistKey();
                            addKey.nStringKey = dictionaryMultiHashList[nHashCode][sAddStringList[i]];
                            addKey.bRegist = false;
                            dicAddNewString.Add(sAddStringList[i], addKey);
                            bCheckFlag = true;
                        }

                        // Not settled by the multi table: a single-hash hit still needs the stored
                        // string compared; with no hit at all the string is new.
                        if (!bCheckFlag)
                        {
                            //対象ハッシュが存在する場合は、存在チェック必要
                            if (dictionaryStringHashList.ContainsKey(nHashCode))
                            {
                                // Strings with the same hash share one candidate key; the first of
                                // them is put on the check list and the others are searched directly.
                                if (!dicCheckList.ContainsKey(dictionaryStringHashList[nHashCode]))
                                {
                                    // Candidate key to input; all such keys are read together by
                                    // one GetValue call after this loop.
                                    dicCheckList.Add(dictionaryStringHashList[nHashCode], sAddStringList[i]);
                                }
                                else if (!dicCheckList[dictionaryStringHashList[nHashCode]].Equals(sAddStringList[i]))
                                {
                                    // SearchString reads the candidate key's stored string itself;
                                    // a match reuses that key, otherwise the input is marked new.
                                    long nExistKey = SearchString(sAddStringList[i]);
                                    clsRegistKey addKey = new clsRegistKey();
                                    addKey.nStringKey = (nExistKey >= 0) ? nExistKey : IGNORE_STRING_KEY;
                                    addKey.bRegist = (nExistKey < 0);
                                    dicAddNewString.Add(sAddStringList[i], addKey);
                                }
                            }
                            else if (!dicAddNewString.ContainsKey(sAddStringList[i]))
                            {
                                // No stored string has this hash code, so the input is new without
                                // any file read.
                                clsRegistKey addKey = new clsRegistKey();
                                addKey.nStringKey = IGNORE_STRING_KEY;
                                addKey.bRegist = true;
                                dicAddNewString.Add(sAddStringList[i], addKey);
                            }
                        }
                    }
                }

                //存在チェックが必要なキー達を存在チェック
                if (dicCheckList.Count > 0)
                {
                    // Candidate keys are copied into an array for GetValue, which sorts them and
                    // opens each file once per run of keys.
                    long[] nCheckList = new long[dicCheckList.Count];
                    int nCheckCount = 0;
                    foreach (long nKey in dicCheckList.Keys)
                    {
                        nCheckList[nCheckCount] = nKey;
                        nCheckCount++;
                    }

                    //存在チェック！
                    Dictionary<long, string> dicExistValueList = GetValue(nCheckList);
                    // If GetValue fails it returns null and these inputs stay undecided, so the
                    // second pass logs an error and the whole call returns null.
                    if (dicExistValueList != null)
                    {
                        // 存在チェックの結果、存在しているキーは既存値として登録済みフラグをオフに設定
                        foreach (long nKey in dicCheckList.Keys)
                        {
                            bool bExistFlag = false;
                            if (dicExistValueList.ContainsKey(nKey))
                            {
                                // The stored string must equal the input exactly; a different
                                // string sharing the hash code leaves the input marked new.
                                if (dicCheckList[nKey].Equals(dicExistValueList[nKey]))
                                {
                                    if (!dicAddNewString.ContainsKey(dicCheckList[nKey]))
                                    {
                                        clsRegistKey addKey = new clsRegistKey();
                                        addKey.nStringKey = nKey;
                                        addKey.bRegist = false;
                                        dicAddNewString.Add(dicCheckList[nKey], addKey);
                                    }
                                    bExistFlag = true;
                                }
                            }
                            // A key that GetValue did not return, or whose stored string differs,
                            // makes the input new.
                            if ((!bExistFlag) && (!dicAddNewString.ContainsKey(dicCheckList[nKey])))
                            {
                                clsRegistKey addKey = new clsRegistKey();
                                addKey.nStringKey = IGNORE_STRING_KEY;
                                addKey.bRegist = true;
                                dicAddNewString.Add(dicCheckList[nKey], addKey);
                            }
                        }
                    }
                    nCheckList = null;
                }

                //即時登録出力用の最終登録キー
                long[] nResultKeyList = new long[sAddStringList.Length];

                // Inputs newly registered in this call, to their keys, so a repeat in the same
                // call reuses the key instead of allocating sectors again. Example: with "x" new,
                // inputs {"x", "y", "x"} give positions 0 and 2 the key allocated at position 0.
                Dictionary<string, long> dicDayDuplication = new Dictionary<string, long>();

                //登録処理
                for (int i = 0; i < sAddStringList.Length; i++)
                {
                    // Second pass: fills the result array in input order.
                    if (!dicAddNewString.ContainsKey(sAddStringList[i]))
                    {
                        clsLogger.WriteLog(LogLevel.ERROR, "登録異常発生 : " + sAddStringList[i]);
                        return null;
                    }
                    else
                    {
                        //既存登録値
                        if (!dicAddNewString[sAddStringList[i]].bRegist)
                        {
                            nResultKeyList[i] = dicAddNewString[sAddStringList[i]].nStringKey;
                            clsLogger.WriteLog(LogLevel.LOG, "登録済文字列 0x" + string.Format("{0,0:X}", dicAddNewString[sAddStringList[i]].nStringKey) + " : " + sAddStringList[i]);
                        }
                        //既存値不明または新規登録値
                        else
                        {
                            if (dicDayDuplication.ContainsKey(sAddStringList[i]))
                            {
                                nResultKeyList[i] = dicDayDuplication[sAddStringList[i]];

                                clsLogger.WriteLog(LogLevel.LOG, "登録済文字列 0x" + string.Format("{0,0:X}", dicAddNewString[sAddStringList[i]].nStringKey) + " : " + sAddStringList[i]);
                            }
                            else
                            {
                                long nNewStringKey = IGNORE_STRING_KEY;
                                clsValueCache addValueCache = new clsValueCache();
                                addValueCache.sValue = sAddStringList[i];
                                // The encrypted bytes are what gets stored, and their length, not
                                // the text length, picks the sector class.
                                addValueCache.byteCrypt = cryptStringObject.EncryptString(sAddStringList[i]);

                                //登録セクタバイト数
                                SECTOR_BYTE_TYPE sectorByteType = GetSectorByteType(addValueCache.byteCrypt);

                                // BYTE_UNKNOWN, from an empty encrypted value, or a class whose
                                // file could not be created has no entry, and the whole call
                                // returns null.
                                if (!dictionaryRegistDataFile.ContainsKey(sectorByteType))
                                {
                                    clsLogger.WriteLog(LogLevel.ERROR, "不正なセクタバイト数種類 : " + sectorByteType.ToString());
                                    return null;
                                }
                                int nUseDataFileIndex = dictionaryRegistDataFile[sectorByteType];

                                //書き込みセクタ数計算
                                int nWriteSectorCount = 1;
                                // Only the 255-byte class spans sectors; every smaller class uses
                                // one sector per value.
                                if ((sectorByteType == SECTOR_BYTE_TYPE.BYTE_255) && (addValueCache.byteCrypt.Length > (int)SECTOR_BYTE_TYPE.BYTE_255))
                                {
                                    // The start sector holds 4 bytes less, so those are counted too.
                                    // Example: 600 encrypted bytes give (600 + 3) / 255 + 1 = 3 sectors.
                                    nWriteSectorCount = ((addValueCache.byteCrypt.Length + DATA_FILE_SECTOR_LEN_VALUE_SIZE - 1) / (int)SECTOR_BYTE_TYPE.BYTE_255) + 1;
                                    clsLogger.WriteLog(LogLevel.LOG, "暗号化文字列長さ : " + addValueCache.byteCrypt.Length.ToString()
                                                                                    + "  書き込みセクタ数 : " + nWriteSectorCount.ToString());
                                }

                                // A file holds at most MAX_SECTOR_COUNT sectors so every sector
                                // index fits in the key's low 20 bits. Example: with 1,048,574
                                // sectors used, a 3-sector value needs 1,048,577 > 1,048,575 and
                                // goes to a new file.
                                if ((dataFileInfoList[nUseDataFileIndex].nRegistSectorCount + nWriteSectorCount) > MAX_SECTOR_COUNT)
                                {
                                    //使用中の登録ファイルを登録不可に
                                    dataFileInfoList[nUseDataFileIndex].bRegist = false;

                                    //最大セクターサイズを超える登録がくる場合は、登録ファイルを新規切替え
                                    clsDataFileInfo fileInfo = CreateNewDataFile(nSettingUniqueKey, sDataFileFolder, sDataFileTitle, sectorByteType, (nMaxDataFileIndex + 1));
                                    //ファイル作成取得失敗の場合は、エラー判定(登録処理失敗)して抜ける
                                    if (fileInfo == null)
                                    {
                                        clsLogger.WriteLog(LogLevel.ERROR, "次データファイル作成エラー");
                                        return null;
                                    }

                                    clsLogger.WriteLog(LogLevel.LOG, "バイト別登録ファイル情報 新規ファイル : " + fileInfo.sPath);
                                    // Keeps later new files numbered above this one.
                                    nMaxDataFileIndex = fileInfo.nDataFileIndex;
                                    if (!dataFileInfoList.ContainsKey(fileInfo.nDataFileIndex))
                                    {
                                        dataFileInfoList.Add(fileInfo.nDataFileIndex, fileInfo);
                                    }

                                    // The full file stays in dataFileInfoList for reads; only new
                                    // values go to the replacement. FlushDataFile writes the
                                    // closed flag when it next writes the full file.
                                    dictionaryRegistDataFile[sectorByteType] = fileInfo.nDataFileIndex;
                                    nUseDataFileIndex = fileInfo.nDataFileIndex;
                                }

                                //結果キーを計算して保存
                                nNewStringKey = (((long)nUseDataFileIndex << DATA_FILE_BIT_SHIFT) + dataFileInfoList[nUseDataFileIndex].nRegistSectorCount);

                                //キャッシュに反映
                                if (!dataFileInfoList[nUseDataFileIndex].valueCacheList.ContainsKey(nNewStringKey))
                                {
                                    // The value waits here, under its first sector's key (file
                                    // index shifted 20 bits plus the first free sector), until
                                    // FlushDataFile writes it; GetValue checks this pending cache
                                    // before the file.
                                    dataFileInfoList[nUseDataFileIndex].valueCacheList.Add(nNewStringKey, addValueCache);
                                }
                                //次の新規登録キー開始位置
                                dataFileInfoList[nUseDataFileIndex].nRegistSectorCount += nWriteSectorCount;

                                //キャッシュサイズ加算
                                nCacheSize += addValueCache.byteCrypt.Length;

                                //既存チェック用のハッシュリストに保存
                                AddStringHashList(sAddStringList[i], nNewStringKey);
                                // The hash entry added just above lets later calls find this value
                                // before it is flushed, since GetValue also reads pending values.
                                nResultKeyList[i] = nNewStringKey;
                                if (!dicDayDuplication.ContainsKey(sAddStringList[i]))
                                {
                                    dicDayDuplication.Add(sAddStringList[i], nNewStringKey);
                                }
                                clsLogger.WriteLog(LogLevel.LOG, "新規文字列 0x" + string.Format("{0,0:X}", nNewStringKey) + " : " + sAddStringList[i]);

                            }
                        }
                    }
                }

                dicDayDuplication = null;

                return nResultKeyList;
            }
            catch (Exception e)
            {
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + st.ToString());
                return null;
            }
        }

        // データファイルから、バイナリ検索で取得した値情報を返す
        private Dictionary<long, string> GetValue(long[] nStringKeyList)
        {
            // Looks up each key and returns key to string for those found; keys not found are left
            // out, and an exception gives null. Keys are sorted so those of one file come together
            // and the file is opened once per run. Values read from disk go into the two-level
            // read cache; pending values do not.
            try
            {
                Dictionary<long, string> resValueList = new Dictionary<long, string>();

                List<long> nSortList = new List<long>();
                for (int i = 0; i < nStringKeyList.Length; i++)
                {
                    nSortList.Add(nStringKeyList[i]);
                }
                nSortList.Sort();

                // nLastKey skips repeats of a key just resolved; nDataFileIndex remembers which
                // file fs is open on.
                long nLastKey = -1;
                long nDataFileIndex = -1;

                FileStream fs = null;
                BinaryReader br = null;

                int nSectorCount = 0;
                foreach (long nKey in nSortList)
                {
                    if (nKey != nLastKey)
                    {
                        // The upper bits of the key select the file.
                        int nDataFileIndexRes = (int)(nKey >> DATA_FILE_BIT_SHIFT);

                        // GetValueCache signals a miss with an empty string, so a cached empty
                        // value is looked up again below.
                        string sRes = GetValueCache(nKey);
                        if (!"".Equals(sRes))
                        {
                            if (!resValueList.ContainsKey(nKey))
                            {
                                resValueList.Add(nKey, sRes);
                            }
                        }
                        else if ((dataFileInfoList.ContainsKey(nDataFileIndexRes))
                                && (dataFileInfoList[nDataFileIndexRes].valueCacheList.ContainsKey(nKey)))
                        {
                            if (!resValueList.ContainsKey(nKey))
                            {
                                resValueList.Add(nKey, dataFileInfoList[nDataFileIndexRes].valueCacheList[nKey].sValue);
                            }
                            nLastKey = nKey;
                        }
                        else
                        {
                            // A file is opened only when the key's file differs from the open one;
                            // the previous reader and stream are closed first.
                            if ((nDataFileIndexRes != nDataFileIndex) || (fs == null))
                            {
                                if (br != null)
                                {
                                    br.Close();
                                }
                                if (fs != null)
                                {
                                    fs.Close();
                                }
                                // A key whose file index is not in dataFileInfoList throws here,
                                // and the whole call returns null.
                                fs = new FileStream(dataFileInfoList[nDataFileIndexRes].sPath, FileMode.Open, FileAccess.Read);
                                br = new BinaryReader(fs);
                                nDataFileIndex = nDataFileIndexRes;
                            }
                            // The low 20 bits give the sector index; the record size comes from
                            // the file's class.
                            string sValueRes = GetSectorValue(br, (int)(nKey & MAX_SECTOR_COUNT), (int)dataFileInfoList[nDataFileIndexRes].sectorByteType, out nSectorCount);
                            // An empty result, such as a key pointing at a MIDDLE or END record,
                            // is left out of the result.
                            if (!string.IsNullOrEmpty(sValueRes))
                            {
                                RegistValueCache(nKey, sValueRes);
                                if (!resValueList.ContainsKey(nKey))
                                {
                                    resValueList.Add(nKey, sValueRes);
                                }
                                nLastKey = nKey;
                            }
                        }
                    }
                }
                if (br != null)
                {
                    br.Close();
                }
                if (fs != null)
                {
                    fs.Close();
                }

                return resValueList;
            }
            catch (Exception e)
            {
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + st.ToString());
                return null;
            }
        }

        // 引数のキー列の文字列は連結して返します
        public string GetString(long[] nStringKeyList)
        {
            // Concatenates the values of the keys in the given order; keys that cannot be found
            // add nothing, and a failed lookup gives an empty string. Example: keys {k1, k2, k1}
            // with values "ab" and "c" give "abcab".
            try
            {
                string sRes = "";

                Dictionary<long, string> dicValueList = GetValue(nStringKeyList);

                if (dicValueList != null)
                {
                    for (int i = 0; i < nStringKeyList.Length; i++)
                    {
                        if (dicValueList.ContainsKey(nStringKeyList[i]))
                        {
                            sRes += dicValueList[nStringKeyList[i]];
                        }
                    }
                    dicValueList.Clear();
                }

                return sRes;
            }
            catch (Exception e)
            {
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + st.ToString());
                return "";
            }

        }

        // データファイルのストアフラッシュ処理
        public bool FlushDataFile()
        {
            // Appends every pending value to its file, then rewrites the header's sector count
            // and, for a file closed to new values, its flag. Returns false if an exception
            // escapes; files written before it keep what was written. Files with nothing pending
            // are not opened.
            try
            {
                clsLogger.WriteLog(LogLevel.LOG, "データファイル書き込み 開始");
                SortedDictionary<long, clsValueCache> sortedValueCacheList = new SortedDictionary<long, clsValueCache>();
                foreach (int nDataFileIndex in dataFileInfoList.Keys)
                {
                    clsLogger.WriteLog(LogLevel.LOG, "データファイル : " + dataFileInfoList[nDataFileIndex].sPath + "書き込み  キャッシュ件数=" + dataFileInfoList[nDataFileIndex].valueCacheList.Count.ToString());
                    if (dataFileInfoList[nDataFileIndex].valueCacheList.Count > 0)
                    {
                        //ファイルのデータ登録件数取得
                        int nDataCount = 0;
                        using (FileStream fs = new FileStream(dataFileInfoList[nDataFileIndex].sPath, FileMode.Open, FileAccess.Read, FileShare.None))
                        {
                            using (BinaryReader br = new BinaryReader(fs))
                            {
                                br.BaseStream.Seek((DATA_FILE_POS_DATA_COUNT), SeekOrigin.Begin);
                                // The sector count on disk tells where the written sectors end, so
                                // new records are appended right after them.
                                nDataCount = br.ReadInt32();
                                clsLogger.WriteLog(LogLevel.LOG, "データファイル内保持数 : " + nDataCount.ToString());
                            }
                        }

                        using (FileStream fs = new FileStream(dataFileInfoList[nDataFileIndex].sPath, FileMode.Open, FileAccess.Write))
                        {
                            using (BinaryWriter bw = new BinaryWriter(fs))
                            {
                                // Record stride is 8 metadata bytes plus the class size; with
                                // 32-byte sectors and 100 sectors on disk, writing starts at 256 +
                                // 40 * 100 = 4256.
                                int nSectorByteType = (int)dataFileInfoList[nDataFileIndex].sectorByteType;

                                //セクタオフセットの位置に移動
                                bw.Seek((int)(DATA_FILE_SECTOR_OFFSET + ((nSectorByteType + DATA_FILE_SECTOR_POS_DATA) * nDataCount)), SeekOrigin.Begin);

                                // The pending list is taken over here and the file's entry gets a
                                // fresh empty list below, so values added after that point wait
                                // for the next flush.
                                sortedValueCacheList = dataFileInfoList[nDataFileIndex].valueCacheList;

                                int nBackCacheCount = dataFileInfoList[nDataFileIndex].valueCacheList.Count;

                                // If the count taken just above no longer matches, this file is
                                // skipped and its values stay pending.
                                if (nBackCacheCount != dataFileInfoList[nDataFileIndex].valueCacheList.Count)
                                {
                                    clsLogger.WriteLog(LogLevel.WARNING, "値キャッシュのコピー中に追加発生。ファイル書き込みを中止 : " + dataFileInfoList[nDataFileIndex].sPath + "  コピー前=" + nBackCacheCount.ToString()
                                                                        + " コピー後=" + dataFileInfoList[nDataFileIndex].valueCacheList.Count.ToString());
                                    continue;
                                }
                                dataFileInfoList[nDataFileIndex].valueCacheList = new SortedDictionary<long, clsValueCache>();

                                // Records are gathered in this buffer and written in blocks; its
                                // size reuses MAX_SECTOR_COUNT as a byte count.
                                byte[] bDataBlock = new byte[MAX_SECTOR_COUNT];
                                int nWriteOffset = 0;

                                short nWroteBytes = 0;
                                // Records are written back to back in ascending key order, so the
                                // sector a value lands in matches its key only while keys were
                                // handed out consecutively from the sector count on disk.
                                foreach (long nKey in sortedValueCacheList.Keys)
                                {
                                    int nCacheKey = (int)nKey;
                                    // An empty encrypted value is logged and no record is written
                                    // for it.
                                    if (sortedValueCacheList[nCacheKey].byteCrypt.Length == 0)
                                    {
                                        clsLogger.WriteLog(LogLevel.ERROR, "0バイトの文字列が登録");
                                    }
                                    else
                                    {
                                        // マルチセクタ対応フラグ 0:単一セクタ 1:複数セクタ開始位置 2:複数セクタ途中位置 3:複数セクタ終了位置
                                        int nWriteSectorCount = 1;

                                        short nMultiSectorFlag = SINGLE_SECTOR;
                                        int nOffset = 0;

                                        // Only the 255-byte class can span sectors; the count
                                        // formula is the one AddValue used to allocate.
                                        if (dataFileInfoList[nDataFileIndex].sectorByteType == SECTOR_BYTE_TYPE.BYTE_255)
                                        {
                                            if (sortedValueCacheList[nCacheKey].byteCrypt.Length > nSectorByteType)
                                            {
                                                nWriteSectorCount = ((sortedValueCacheList[nCacheKey].byteCrypt.Length + DATA_FILE_SECTOR_LEN_VALUE_SIZE - 1) / nSectorByteType) + 1;
                                            }
                                            clsLogger.WriteLog(LogLevel.LOG, "セクタバイト数=255バイト時の登録セクタ数 : " + nWriteSectorCount.ToString());
                                        }

                                        for (int j = 0; j < nWriteSectorCount; j++)
                                        {
                                            // One-sector value: the whole encrypted array goes
                                            // into one record and the flag stays SINGLE_SECTOR.
                                            if (nWriteSectorCount <= 1)
                                            {
                                                nWroteBytes = (short)sortedValueCacheList[nCacheKey].byteCrypt.Length;
                                            }
                                            else
                                            {
                                                // Multi-sector value: while more than a sector's
                                                // worth remains, the first piece is START with 4
                                                // bytes fewer and later pieces are MIDDLE at full
                                                // size; the last piece is END. Example: 600 bytes
                                                // give 251 (START), 255 (MIDDLE) and 94 (END).
                                                if ((sortedValueCacheList[nCacheKey].byteCrypt.Length - nOffset) > nSectorByteType)
                                                {
                                                    if (j == 0)
                                                    {
                                                        nMultiSectorFlag = MULTI_SECTOR_START;
                                                        nWroteBytes = (short)(nSectorByteType - DATA_FILE_SECTOR_LEN_VALUE_SIZE);
                                                    }
                                                    else
                                                    {
                                                        nMultiSectorFlag = MULTI_SECTOR_MIDDLE;
                                                        nWroteBytes = (short)nSectorByteType;
                                                    }
                                                }
                                                else
                                                {
                                                    nWroteBytes = (short)(sortedValueCacheList[nCacheKey].byteCrypt.Length - nOffset);
                                                    nMultiSectorFlag = MULTI_SECTOR_END;
                                                }
                                            }

                                            // メタデータのストア
                                            // セクタバイト数
                                            BitConverter.GetBytes(nWroteBytes).CopyTo(bDataBlock, (nWriteOffset + DATA_FILE_SECTOR_POS_SIZE));
                                            //文字列長
                                            BitConverter.GetBytes(sortedValueCacheList[nCacheKey].sValue.Length).CopyTo(bDataBlock, (nWriteOffset + DATA_FILE_SECTOR_POS_LENGTH));
                                            //マルチセクタ付加情報
                                            BitConverter.GetBytes(nMultiSectorFlag).CopyTo(bDataBlock, (nWriteOffset + DATA_FILE_SECTOR_POS_MULTI));
                                            //データ情報のストア
                                            if (nMultiSectorFlag == MULTI_SECTOR_START)
                                            {
                                                //開始セクタに限り、回復不能にならないように、元の長さを格納
                                                BitConverter.GetBytes(sortedValueCacheList[nCacheKey].byteCrypt.Length).CopyTo(bDataBlock, (nWriteOffset + DATA_FILE_SECTOR_POS_VALUE_SIZE));

                                                // 複数分割格納の開始位置セクタは、元の長さを格納する4byte分だけ、セクタのデータ領域をシフトして格納
                                                Array.Copy(sortedValueCacheList[nCacheKey].byteCrypt, nOffset, bDataBlock
                                                        , (nWriteOffset + DATA_FILE_SECTOR_POS_MULTI_DATA), nWroteBytes);
                                            }
                                            else
                                            {
                                                //文字列データ
                                                Array.Copy(sortedValueCacheList[nCacheKey].byteCrypt, nOffset, bDataBlock
                                                        , (nWriteOffset + DATA_FILE_SECTOR_POS_VALUE_SIZE), nWroteBytes);
                                            }
                                            // The offset advances by a full record every time, so
                                            // unused data bytes of a sector stay zero from the
                                            // freshly allocated buffer.
                                            nWriteOffset += ((int)DATA_FILE_SECTOR_POS_VALUE_SIZE + nSectorByteType);
                                            nOffset += nWroteBytes;

                                            // The block is written when the next record would not
                                            // fit, and a new zeroed buffer is started.
                                            if ((nWriteOffset + (DATA_FILE_SECTOR_POS_VALUE_SIZE + nSectorByteType)) > bDataBlock.Length)
                                            {
                                                bw.Write(bDataBlock, 0, nWriteOffset);
                                                bDataBlock = new byte[MAX_SECTOR_COUNT];
                                                nWriteOffset = 0;
                                            }
                                        }
                                    }
                                }
                                // Writes the last, partly filled block.
                                if (nWriteOffset > 0)
                                {
                                    bw.Write(bDataBlock, 0, nWriteOffset);
                                }

                                //データ件数書き込み
                                bw.Seek(DATA_FILE_POS_DATA_COUNT, SeekOrigin.Begin);
                                // The header count becomes the in-memory sector count, which
                                // covers all sectors just written.
                                bw.Write(BitConverter.GetBytes(dataFileInfoList[nDataFileIndex].nRegistSectorCount));

                                //新規登録不可の場合は、書き込みで管理コード上書き
                                if (!dataFileInfoList[nDataFileIndex].bRegist)
                                {
                                    // Only a closed file gets its flag rewritten; an open file
                                    // keeps the flag set at creation.
                                    bw.Seek((DATA_FILE_POS_REGIST_FLAG), SeekOrigin.Begin);
                                    bw.Write(BitConverter.GetBytes((short)REGIST_FLAG_OFF)); //登録不可(1)を上書き
                                }
                            }
                        }
                        clsLogger.WriteLog(LogLevel.LOG, "データファイル : " + dataFileInfoList[nDataFileIndex].sPath + "書き込み終了");
                    }
                }
                clsLogger.WriteLog(LogLevel.LOG, "データファイル書き込み 終了");
                return true;
            }
            catch (Exception e)
            {
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + st.ToString());
                return false;
            }
        }

        // データファイル上に存在する、完全一致値のキーを返します
        public long SearchString(string sSearchString)
        {
            // Returns the key of a stored or pending string equal to the input, or -1. Only the
            // hash tables and, for a single-hash hit, one stored value are consulted; files are
            // not scanned.
            try
            {
                int nHashCode = sSearchString.GetHashCode();
                if (dictionaryMultiHashList.ContainsKey(nHashCode))
                {
                    if (dictionaryMultiHashList[nHashCode].ContainsKey(sSearchString))
                    {
                        return dictionaryMultiHashList[nHashCode][sSearchString];
                    }
                    // The hash code is shared but this exact string is not among the stored ones,
                    // so it is not in the store.
                    return -1;
                }
                else if (dictionaryStringHashList.ContainsKey(nHashCode))
                {
                    // The candidate key's value is read and compared because a different string
                    // can share the hash code.
                    string sRes = GetString(new long[] { dictionaryStringHashList[nHashCode] });
                    if (sRes.Equals(sSearchString))
                    {
                        return dictionaryStringHashList[nHashCode];
                    }
                    return -1;
                }
                return -1;
            }
            catch (Exception e)
            {
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + st.ToString());
                return -1;
            }
        }

        // 文字列の一部が一致しているキーを返します
        // 全セクタを走査するので重い処理です
        public long[] SearchStringAllParts(string sSearchString)
        {
            // Returns the keys of every stored or pending value that contains the input as a
            // substring, in file then sector order, by reading each sector of the eligible files.
            // An exception gives an empty array, and an abort returns what was found so far.
            try
            {
                List<long> nSearchKeyList = new List<long>();
                short nDataBytes = 0;
                int nStringLength = 0;
                short nMultiSectorFlag = 0;
                int nSectorCount = 0;

                // 暗号化で文字列が伸びてしまうので、検索する値そのものと、暗号化された文字列タイプでは、検索条件が絞れない
                // また、途中検索した場合は、文字列長さが元に戻らないので、検索する場合は、暗号化した後の文字列タイプを計算した上で
                // 途中検索をかける
                int nUseSectorByteType = cryptStringObject.EncryptString(sSearchString).Length;

                bSearchAbort = false;
                foreach (int nDataFileIndex in dataFileInfoList.Keys)
                {
                    // Only files whose class is at least the search text's encrypted length,
                    // capped at 255, are scanned. Example: an encrypted length of 20 scans the 32,
                    // 64, 128 and 255 classes and skips 4, 8 and 16.
                    if ((int)dataFileInfoList[nDataFileIndex].sectorByteType >= Math.Min(nUseSectorByteType, (int)SECTOR_BYTE_TYPE.BYTE_255))
                    {
                        using (FileStream fs = new FileStream(dataFileInfoList[nDataFileIndex].sPath, FileMode.Open, FileAccess.Read))
                        {
                            using (BinaryReader br = new BinaryReader(fs))
                            {
                                for (int nDataFileSectorCount = 0; nDataFileSectorCount < dataFileInfoList[nDataFileIndex].nRegistSectorCount; nDataFileSectorCount++)
                                {
                                    // Key of this sector, built the same way as in AddValue.
                                    long nUseKey = ((long)nDataFileIndex << DATA_FILE_BIT_SHIFT) + nDataFileSectorCount;
                                    string sValue = "";
                                    // A value from the read cache or the pending cache is used
                                    // before the file is touched.
                                    sValue = GetValueCache(nUseKey);
                                    if ((string.IsNullOrEmpty(sValue)) && (dataFileInfoList.ContainsKey(nDataFileIndex))
                                        && (dataFileInfoList[nDataFileIndex].valueCacheList.ContainsKey(nUseKey)))
                                    {
                                        sValue = dataFileInfoList[nDataFileIndex].valueCacheList[nUseKey].sValue;
                                    }
                                    // The file is read only when no cached value was found;
                                    // GetSectorInfo gives the record's flag, original text length
                                    // and how many sectors it covers.
                                    if ((string.IsNullOrEmpty(sValue)) 
                                        && (GetSectorInfo(br, nDataFileSectorCount, (int)dataFileInfoList[nDataFileIndex].sectorByteType
                                                        , out nDataBytes, out nStringLength, out nMultiSectorFlag, out nSectorCount)))
                                    {
                                        //文字列長さはセクタ跨ぐ場合でも元の長さになるため、SINGLE_SECTORもしくは、MULTI_SECTOR_STARTの時のみ、判定文字列未満を比較対象から除外
                                        if ((nMultiSectorFlag == SINGLE_SECTOR) || (nMultiSectorFlag == MULTI_SECTOR_START))
                                        {
                                            // A value with fewer characters than the search text
                                            // cannot contain it, so it is not decrypted.
                                            if (nStringLength >= sSearchString.Length)
                                            {
                                                sValue = GetSectorString(br, nDataFileSectorCount, (int)dataFileInfoList[nDataFileIndex].sectorByteType, nDataBytes, nMultiSectorFlag);
                                            }
                                        }
                                        // Jumps over the rest of a multi-sector value;
                                        // continuation sectors visited after a cache hit report a
                                        // MIDDLE or END flag and yield no text.
                                        if (nSectorCount >= 2)
                                        {
                                            nDataFileSectorCount += (nSectorCount - 1);
                                        }
                                    }
                                    if (!string.IsNullOrEmpty(sValue))
                                    {
                                        //文字列が見つかれば、文字列に検索文字列が含まれるか判定
                                        if (sValue.IndexOf(sSearchString) >= 0)
                                        {
                                            // A key is listed once even if its value is seen
                                            // twice.
                                            if (!nSearchKeyList.Contains(nUseKey))
                                            {
                                                nSearchKeyList.Add(nUseKey);
                                            }
                                        }
                                    }
                                    if (bSearchAbort)
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    if (bSearchAbort)
                    {
                        break;
                    }
                }

                long[] nResultList = new long[nSearchKeyList.Count];
                for (int i = 0; i < nSearchKeyList.Count; i++)
                {
                    nResultList[i] = nSearchKeyList[i];
                }
                return nResultList;
            }
            catch (Exception e)
            {
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + st.ToString());
                return (new long[] { });
            }
        }

        //値情報取得(値情報キャッシュ取得)
        private string GetValueCache(long nStringKey)
        {
            // Returns the cached value for the key, or an empty string on a miss or an exception.
            // A hit in dicCacheFirst moves the entry to dicCacheSecond, so a second read marks it
            // as frequently used.
            try
            {
                if (dicCacheSecond.ContainsKey(nStringKey))
                {
                    return dicCacheSecond[nStringKey];
                }
                    
                if (dicCacheFirst.ContainsKey(nStringKey))
                {
                    if (!dicCacheSecond.ContainsKey(nStringKey))
                    {
                        dicCacheSecond.Add(nStringKey, dicCacheFirst[nStringKey]);
                    }
                    if (dicCacheFirst.ContainsKey(nStringKey))
                    {
                        dicCacheFirst.Remove(nStringKey);
                    }

                    return dicCacheSecond[nStringKey];
                }
                return "";
            }
            catch (Exception e)
            {
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + st.ToString());
                return "";
            }
        }

        //値情報登録(値情報キャッシュ登録)
        private bool RegistValueCache(long nStringKey, string sValue)
        {
            // Records a value just read from disk. A key already in dicCacheSecond is left alone,
            // a key in dicCacheFirst moves to dicCacheSecond, and any other key goes into
            // dicCacheFirst. Returns false only on an exception.
            try
            {
                //第2に格納済みの場合は何もしない
                if (dicCacheSecond.ContainsKey(nStringKey))
                {
                    return true;
                }

                //第1に格納されていた場合は、第2に移動する
                if (dicCacheFirst.ContainsKey(nStringKey))
                {
                    // Reaching CACHE_SECOND_MAX_COUNT clears every frequently used entry at once
                    // before the promoted one is added.
                    if (dicCacheSecond.Count >= CACHE_SECOND_MAX_COUNT)
                    {
                        clsLogger.WriteLog(LogLevel.LOG, "第2キャッシュが最大保持数に到達した場合は全てクリア");
                        dicCacheSecond.Clear();
                    }
                    if (!dicCacheSecond.ContainsKey(nStringKey))
                    {
                        dicCacheSecond.Add(nStringKey, dicCacheFirst[nStringKey]);
                    }
                    if (dicCacheFirst.ContainsKey(nStringKey))
                    {
                        dicCacheFirst.Remove(nStringKey);
                    }
                    return true;
                }

                // Same rule for the first cache: at CACHE_FIRST_MAX_COUNT entries it is emptied
                // before the new key is added.
                if (dicCacheFirst.Count >= CACHE_FIRST_MAX_COUNT)
                {
                    clsLogger.WriteLog(LogLevel.LOG, "第1キャッシュが最大保持数に到達した場合は全てクリア");
                    dicCacheFirst.Clear();
                }
                if (!dicCacheFirst.ContainsKey(nStringKey))
                {
                    dicCacheFirst.Add(nStringKey, sValue);
                }

                return true;
            }
            catch (Exception e)
            {
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + st.ToString());
                return false;
            }
        }

        // ハッシュテーブルへの値登録
        private bool AddStringHashList(string sValue, long nStringKey)
        {
            // Adds a string and its key to the duplicate-check tables; returns false only on an
            // exception. A hash code held by one string sits in dictionaryStringHashList; when
            // another key arrives with the same hash code, both strings move into
            // dictionaryMultiHashList under exact-string keys.
            try
            {
                int nHashCode = sValue.GetHashCode();
                if (dictionaryMultiHashList.ContainsKey(nHashCode))
                {
                    // A string already in the multi table keeps its first key.
                    if (dictionaryMultiHashList[nHashCode].ContainsKey(sValue))
                    {
                        //既存登録時は何もしない
                        return true;
                    }
                    else
                    {
                        if (!dictionaryMultiHashList[nHashCode].ContainsKey(sValue))
                        {
                            dictionaryMultiHashList[nHashCode].Add(sValue, nStringKey);
                        }
                        return true;
                    }
                }
                else
                {
                    if (!dictionaryStringHashList.ContainsKey(nHashCode))
                    {
                        if (!dictionaryStringHashList.ContainsKey(nHashCode))
                        {
                            dictionaryStringHashList.Add(nHashCode, nStringKey);
                        }
                        return true;
                    }
                    else
                    {
                        // The same hash code with the same key is the same entry added again, so
                        // nothing changes.
                        if (dictionaryStringHashList[nHashCode] != nStringKey)
                        {
                            //ハッシュコードが衝突して複数入ることになった場合は、マルチハッシュに登録値作ってそちらに移動
                            Dictionary<string, long> dicHash = new Dictionary<string, long>();
                            dicHash.Add(sValue, nStringKey);
                            if (!dictionaryMultiHashList.ContainsKey(nHashCode))
                            {
                                dictionaryMultiHashList.Add(nHashCode, dicHash);
                            }

                            long nOldKey = dictionaryStringHashList[nHashCode];
                            // The old entry's string is not kept in memory, so it is read back by
                            // key; this needs the old key's file to be in dataFileInfoList, or the
                            // value to be pending or cached.
                            string sOldValue = GetString(new long[] { nOldKey });
                            if (!dictionaryMultiHashList[nHashCode].ContainsKey(sOldValue))
                            {
                                dictionaryMultiHashList[nHashCode].Add(sOldValue, nOldKey);
                            }

                            if (dictionaryStringHashList.ContainsKey(nHashCode))
                            {
                                dictionaryStringHashList.Remove(nHashCode);
                            }

                        }
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + st.ToString());
                return false;
            }
        }


        //■Utility
        private string GetSectorValue(BinaryReader br, int nDataFileSectorCount, int nSectorSize, out int nSectorCount)
        {
            // Reads the value starting at the given sector: metadata first, then the decrypted
            // text. nSectorCount reports the sectors covered (1 for SINGLE, derived from the
            // stored length for START, 0 for MIDDLE or END), and the text is empty for MIDDLE or
            // END records or on failure.
            nSectorCount = 0;

            try
            {
                string sRes = "";
                short nDataBytes = 0;
                int nStringLength = 0;
                short nMultiSectorFlag = 0;

                if (GetSectorInfo(br, nDataFileSectorCount, nSectorSize, out nDataBytes, out nStringLength, out nMultiSectorFlag, out nSectorCount))
                {
                    sRes = GetSectorString(br, nDataFileSectorCount, nSectorSize, nDataBytes, nMultiSectorFlag);
                }
                return sRes; 
            }
            catch (Exception e)
            {
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + st.ToString());
                return "";
            }
        }

        private bool GetSectorInfo(BinaryReader br, int nDataFileSectorCount, int nSectorSize, out short nDataBytes, out int nStringLength, out short nMultiSectorFlag, out int nSectorCount)
        {
            nSectorCount = 0;
            nDataBytes = 0;
            nStringLength = 0;
            nMultiSectorFlag = 0;

            // Reads the metadata of one record, which begins at DATA_FILE_SECTOR_OFFSET + (8 +
            // nSectorSize) * index. Returns false only if a read throws, for example past the end
            // of the file.
            try
            {
                br.BaseStream.Seek(
                    (DATA_FILE_SECTOR_OFFSET + ((DATA_FILE_SECTOR_POS_DATA + nSectorSize) * nDataFileSectorCount) + DATA_FILE_SECTOR_POS_SIZE), 
                    SeekOrigin.Begin);
                nDataBytes = br.ReadInt16();

                br.BaseStream.Seek(
                    (DATA_FILE_SECTOR_OFFSET + ((DATA_FILE_SECTOR_POS_DATA + nSectorSize) * nDataFileSectorCount) + DATA_FILE_SECTOR_POS_LENGTH), 
                    SeekOrigin.Begin);
                nStringLength = br.ReadInt32();

                br.BaseStream.Seek(
                    (DATA_FILE_SECTOR_OFFSET + ((DATA_FILE_SECTOR_POS_DATA + nSectorSize) * nDataFileSectorCount) + DATA_FILE_SECTOR_POS_MULTI), 
                    SeekOrigin.Begin);
                nMultiSectorFlag = br.ReadInt16();

                //1セクタのみの場合は、使用セクタは1
                if (nMultiSectorFlag == SINGLE_SECTOR)
                {
                    nSectorCount = 1;
                }
                //開始位置セクタの場合は、暗号化文字列長から計算
                else if (nMultiSectorFlag == MULTI_SECTOR_START)
                {
                    br.BaseStream.Seek(
                            (DATA_FILE_SECTOR_OFFSET + ((DATA_FILE_SECTOR_POS_DATA + nSectorSize) * nDataFileSectorCount) + DATA_FILE_SECTOR_POS_VALUE_SIZE),
                            SeekOrigin.Begin);
                    int nCryptStringLength = br.ReadInt32();

                    // Same formula as AddValue: a START record storing 600 gives (603 / 255) + 1 =
                    // 3 sectors.
                    nSectorCount = ((nCryptStringLength + DATA_FILE_SECTOR_LEN_VALUE_SIZE - 1) / nSectorSize) + 1;
                }
                // MIDDLE and END records leave nSectorCount at 0, which callers treat as no jump.
                return true;
            }
            catch (Exception e)
            {
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + st.ToString());
                return false;
            }
        }

        private string GetSectorString(BinaryReader br, int nDataFileSectorCount, int nSectorSize, short nDataBytes, short nMultiSectorFlag)
        {
            // Decrypts the value starting at this sector. A SINGLE_SECTOR record is decrypted from
            // its data area; a START record's pieces are gathered from it and the following
            // records into one array of the stored encrypted length, then decrypted. MIDDLE and
            // END records give an empty string.
            try
            {
                string sRes = "";
                if (nMultiSectorFlag == SINGLE_SECTOR)
                {
                    br.BaseStream.Seek(
                        (DATA_FILE_SECTOR_OFFSET + ((DATA_FILE_SECTOR_POS_DATA + nSectorSize) * nDataFileSectorCount) + DATA_FILE_SECTOR_POS_VALUE_SIZE),
                        SeekOrigin.Begin);
                    sRes = cryptStringObject.DecryptBytes(br.ReadBytes(nDataBytes));
                }
                else if (nMultiSectorFlag == MULTI_SECTOR_START)
                {
                    br.BaseStream.Seek(
                        (DATA_FILE_SECTOR_OFFSET + ((DATA_FILE_SECTOR_POS_DATA + nSectorSize) * nDataFileSectorCount) + DATA_FILE_SECTOR_POS_VALUE_SIZE),
                        SeekOrigin.Begin);

                    int nCryptStringLength = br.ReadInt32();
                    int nSectorCount = ((nCryptStringLength + DATA_FILE_SECTOR_LEN_VALUE_SIZE - 1) / nSectorSize) + 1;

                    int nGathedLength = 0;

                    byte[] bCryptStringList = new byte[nCryptStringLength];

                    //開始位置の分に限り格納情報がシフトしているので、オフセットをずらして読み取り処理
                    br.BaseStream.Seek(
                        (DATA_FILE_SECTOR_OFFSET + ((DATA_FILE_SECTOR_POS_DATA + nSectorSize) * nDataFileSectorCount + DATA_FILE_SECTOR_POS_MULTI_DATA)),
                        SeekOrigin.Begin);
                    // The first piece sits 4 bytes further in, after the stored total length.
                    Array.Copy(br.ReadBytes(nDataBytes), 0, bCryptStringList, 0, (int)nDataBytes);
                    nGathedLength = (int)nDataBytes;

                    // Each following record's own size field tells how many of its bytes belong to
                    // the value.
                    for (int i = 1; i < nSectorCount; i++)
                    {
                        br.BaseStream.Seek(
                            (DATA_FILE_SECTOR_OFFSET + ((DATA_FILE_SECTOR_POS_DATA + nSectorSize) * (nDataFileSectorCount + i)) + DATA_FILE_SECTOR_POS_SIZE),
                            SeekOrigin.Begin);

                        nDataBytes = br.ReadInt16();

                        br.BaseStream.Seek(
                                (DATA_FILE_SECTOR_OFFSET + ((DATA_FILE_SECTOR_POS_DATA + nSectorSize) * (nDataFileSectorCount + i)) + DATA_FILE_SECTOR_POS_VALUE_SIZE),
                                SeekOrigin.Begin);
                        Array.Copy(br.ReadBytes(nDataBytes), 0, bCryptStringList, nGathedLength, (int)nDataBytes);
                        nGathedLength += (int)nDataBytes;

                    }

                    sRes = cryptStringObject.DecryptBytes(bCryptStringList);

                    bCryptStringList = null;
                }
                return sRes;
            }
            catch (Exception e)
            {
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + st.ToString());
                return "";
            }
        }

        private SECTOR_BYTE_TYPE ConvertSectorByteType(byte byteSectorByte)
        {
            // Maps the class byte from a file header to the enum; any byte not equal to one of the
            // seven sizes gives BYTE_UNKNOWN, which makes ReadDataFileInfo reject the file.
            try
            {
                switch (byteSectorByte)
                {
                    case (byte)SECTOR_BYTE_TYPE.BYTE_4:
                        return SECTOR_BYTE_TYPE.BYTE_4;
                    case (byte)SECTOR_BYTE_TYPE.BYTE_8:
                        return SECTOR_BYTE_TYPE.BYTE_8;
                    case (byte)SECTOR_BYTE_TYPE.BYTE_16:
                        return SECTOR_BYTE_TYPE.BYTE_16;
                    case (byte)SECTOR_BYTE_TYPE.BYTE_32:
                        return SECTOR_BYTE_TYPE.BYTE_32;
                    case (byte)SECTOR_BYTE_TYPE.BYTE_64:
                        return SECTOR_BYTE_TYPE.BYTE_64;
                    case (byte)SECTOR_BYTE_TYPE.BYTE_128:
                        return SECTOR_BYTE_TYPE.BYTE_128;
                    case (byte)SECTOR_BYTE_TYPE.BYTE_255:
                        return SECTOR_BYTE_TYPE.BYTE_255;
                    default:
                        return SECTOR_BYTE_TYPE.BYTE_UNKNOWN;
                }
            }
            catch (Exception e)
            {
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + st.ToString());
                return SECTOR_BYTE_TYPE.BYTE_UNKNOWN;
            }
        }

        private SECTOR_BYTE_TYPE GetSectorByteType(byte[] byteValue)
        {
            // Picks the smallest class that holds the encrypted length, with everything above 128
            // in BYTE_255. Example: 20 bytes give BYTE_32, 129 give BYTE_255, and 600 also give
            // BYTE_255, which AddValue then spreads over several sectors.
            try
            {
                int nLen = byteValue.Length;
                // 0以下はエラー扱い
                if (nLen <= 0)
                {
                    return SECTOR_BYTE_TYPE.BYTE_UNKNOWN;
                }
                else if (nLen <= (int)SECTOR_BYTE_TYPE.BYTE_4)
                {
                    return SECTOR_BYTE_TYPE.BYTE_4;
                }
                else if (nLen <= (int)SECTOR_BYTE_TYPE.BYTE_8)
                {
                    return SECTOR_BYTE_TYPE.BYTE_8;
                }
                else if (nLen <= (int)SECTOR_BYTE_TYPE.BYTE_16)
                {
                    return SECTOR_BYTE_TYPE.BYTE_16;
                }
                else if (nLen <= (int)SECTOR_BYTE_TYPE.BYTE_32)
                {
                    return SECTOR_BYTE_TYPE.BYTE_32;
                }
                else if (nLen <= (int)SECTOR_BYTE_TYPE.BYTE_64)
                {
                    return SECTOR_BYTE_TYPE.BYTE_64;
                }
                else if (nLen <= (int)SECTOR_BYTE_TYPE.BYTE_128)
                {
                    return SECTOR_BYTE_TYPE.BYTE_128;
                }
                else
                {
                    return SECTOR_BYTE_TYPE.BYTE_255;
                }
            }
            catch (Exception e)
            {
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + e.TargetSite.ToString() + " : " + e.ToString() + Environment.NewLine + st.ToString());
                return SECTOR_BYTE_TYPE.BYTE_UNKNOWN;
            }

        }

        /// <summary>
        /// In-memory state of one data file: its class, sectors used, whether it takes new values,
        /// path, index, and values waiting to be flushed.
        /// </summary>
        private class clsDataFileInfo
        {
            public SECTOR_BYTE_TYPE sectorByteType;
            /// <summary>
            /// Sectors allocated so far, pending ones included; the next new value starts at this
            /// sector index.
            /// </summary>
            public int nRegistSectorCount;
            /// <summary>
            /// False once the file is full or its header says closed; AddValue only writes into
            /// files listed in dictionaryRegistDataFile.
            /// </summary>
            public bool bRegist;
            public string sPath = "";
            public int nDataFileIndex = -1;

            /// <summary>
            /// Pending values by full key, sorted so FlushDataFile writes them in sector order.
            /// </summary>
            public SortedDictionary<long, clsValueCache> valueCacheList = new SortedDictionary<long, clsValueCache>();
        }

        /// <summary>
        /// A pending value: the original text, used for reads and the length field, and the
        /// encrypted bytes that are written to disk.
        /// </summary>
        private class clsValueCache
        {
            public byte[] byteCrypt;
            public string sValue = "";
        }

        /// <summary>
        /// The decision AddValue makes for one distinct input.
        /// </summary>
        private class clsRegistKey
        {
            /// <summary>
            /// The existing key when bRegist is false; IGNORE_STRING_KEY while the value still
            /// needs new sectors.
            /// </summary>
            public long nStringKey;
            /// <summary>
            /// True when the input is new, or its stored candidate turned out different, and it
            /// needs registering.
            /// </summary>
            public bool bRegist;
        }
    }
}
