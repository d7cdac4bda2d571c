/*
 * Builds a lookup table that maps each UTF-16 code unit to a one-byte search index, so that
 * characters treated as equal for search share one index. Such characters include half-width and
 * full-width forms, hiragana and katakana, and kanji and circled numerals. It then turns file
 * names into index sequences for fast matching. RegistSearchDictionary fills byteConvertTable and
 * multiCharIndex from group lists, and the constructor calls it with the built-in groups, so the
 * other methods read a table that is already filled. GetSearchFileNameIndex walks a UTF-16LE name,
 * emits one index per character and sorts the entry positions by index. It then calls
 * GetFileTitleLen and GetNoFuzzyCharCodeList, which both depend on that sorted order.
 * GetWildCardCharPos finds '*' and '?' in a search string and uses the same table to step over
 * surrogate pairs.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace TorriLia
{
    public class clsFuzzySearchDictionary
    {
        /// <summary>
        /// Maps a UTF-16 code unit (low byte plus high byte shifted left 8) to a search index. The
        /// value is 0 for none, 1 up to the group count for fuzzy groups, and the indices above
        /// that up to 253 for other code units. It is 254 for surrogate halves and 255 where
        /// multiCharIndex must decide. Each RegistSearchDictionary call rebuilds it.
        /// </summary>
        private byte[] byteConvertTable;

        #region 検索高速化関係

        //SearchIndex としては 1～253を使用する。初期値には0を、サロゲートペアには254を、多文字連結には255を指定する。
        //SearchIndex のINDEX については 0～253の値を使用する
        private const byte SEARCH_INDEX_INIT = 0;
        private const byte SEARCH_INDEX_START = 1;
        /// <summary>
        /// Caps the number of groups kept and is the top of the range handed out to code units
        /// outside any group. GetNoFuzzyCharCodeList also uses it to leave 254 and 255 out.
        /// </summary>
        private const byte SEARCH_INDEX_END = 253;
        /// <summary>
        /// Same value as SURROGATE_PAIR_INDEX but held in a field; GetWildCardCharPos compares
        /// against it and GetnSurrogatePairIndex returns it.
        /// </summary>
        private byte nSurrogatePairIndex = 254;
        private const byte SURROGATE_PAIR_INDEX = 254;
        /// <summary>
        /// Marks a code unit whose index depends on the characters after it, or that more than one
        /// group claims; the real index then comes from multiCharIndex.GetConvertIndex.
        /// </summary>
        private const byte EXTEND_INDEX = 255;

        /// <summary>
        /// UTF-16LE byte pairs of '.', '*' and '?', compared byte by byte against name and search
        /// buffers; the constructor replaces these two-byte placeholders.
        /// </summary>
        private byte[] byteUnicodePeriod = new byte[2];
        private byte[] byteUnicodeWildCardMulti = new byte[2];
        private byte[] byteUnicodeWildCardSingle = new byte[2];
        private const string PERIOD_CHAR = ".";

        //ファジー検索辞書 最大件数 ( SEARCH_INDEX_END - SEARCH_INDEX_START + 1 )
        private int nFuzzySearchGroupListCount = 0;
        /// <summary>
        /// Holds, for each first code unit, every member string and group index behind a table
        /// value of 255; GetSearchFileNameIndex asks it for the index of the text at a given
        /// character position.
        /// </summary>
        private common.clsMultiCharIndex multiCharIndex = new common.clsMultiCharIndex();
        /// <summary>
        /// The value 32 serves twice. It is the byte length of the index-use bitmap (32 × 8 = 256
        /// bits, one per possible index). It is also the record-type bit 0x20 that
        /// GetSearchFileNameIndex sets or clears, which is the same bit as RECORD_TYPE_MULTI_CHAR.
        /// </summary>
        protected const int RECORD_FILELIST_INDEX_FLAG_LEN = 32;
        /// <summary>
        /// Bit flags combined in a record-type byte; within this class only the folder bit is read,
        /// in GetFileTitleLen.
        /// </summary>
        protected const byte RECORD_TYPE_NONE = 0;
        protected const byte RECORD_TYPE_FOLDER = 1;
        protected const byte RECORD_TYPE_FILE = 2;
        protected const byte RECORD_TYPE_HARDLINK = 4;
        protected const byte RECORD_TYPE_COMPRESS = 8;
        protected const byte RECORD_TYPE_NAMEOVER = 0x10;
        protected const byte RECORD_TYPE_MULTI_CHAR = 0x20;
        protected const byte RECORD_TYPE_FILENAME_INFO = 0x40;

        //検索INDEX位置の初期値テンプレート (0～255)
        private byte[] gbyteNameCodeTemplate = new byte[256];
        #endregion 検索高速化関係

        #region ファジー文字リスト
        /// <summary>
        /// Default equivalence groups. Each inner array is one group, and its position in the outer
        /// array plus one becomes the index shared by all its members. Only a member's first UTF-16
        /// code unit is the table key. Members longer than one code unit, such as 'ｶﾞ' or '･･･',
        /// are resolved through multiCharIndex, and so is any code unit claimed by two groups.
        /// </summary>
        protected string[][] initFuzzySearchGroupList = {
                // 半角と全角 9.1.77 
                new string[] { "0", "０", "〇" },
                new string[] { "1", "１", "一", "壱", "Ⅰ", "ⅰ", "①" },
                new string[] { "2", "２", "二", "弐", "Ⅱ", "ⅱ", "②" },
                new string[] { "3", "３", "三", "参", "Ⅲ", "ⅲ", "③" },
                new string[] { "4", "４", "四", "Ⅳ", "ⅳ", "④" },
                new string[] { "5", "５", "五", "Ⅴ", "ⅴ", "⑤" },
                new string[] { "6", "６", "六", "Ⅵ", "ⅵ", "⑥" },
                new string[] { "7", "７", "七", "Ⅶ", "ⅶ", "⑦" },
                new string[] { "8", "８", "八", "Ⅷ", "ⅷ", "⑧" },
                new string[] { "9", "９", "九", "Ⅸ", "ⅸ", "⑨" },
                new string[] { "A", "a", "Ａ", "ａ" },
                new string[] { "B", "b", "Ｂ", "ｂ" },
                new string[] { "C", "c", "Ｃ", "ｃ" },
                new string[] { "D", "d", "Ｄ", "ｄ" },
                new string[] { "E", "e", "Ｅ", "ｅ" },
                new string[] { "F", "f", "Ｆ", "ｆ" },
                new string[] { "G", "g", "Ｇ", "ｇ" },
                new string[] { "H", "h", "Ｈ", "ｈ" },
                new string[] { "I", "i", "Ｉ", "ｉ" },
                new string[] { "J", "j", "Ｊ", "ｊ" },
                new string[] { "K", "k", "Ｋ", "ｋ" },
                new string[] { "L", "l", "Ｌ", "ｌ" },
                new string[] { "M", "m", "Ｍ", "ｍ" },
                new string[] { "N", "n", "Ｎ", "ｎ" },
                new string[] { "O", "o", "Ｏ", "ｏ" },
                new string[] { "P", "p", "Ｐ", "ｐ" },
                new string[] { "Q", "q", "Ｑ", "ｑ" },
                new string[] { "R", "r", "Ｒ", "ｒ" },
                new string[] { "S", "s", "Ｓ", "ｓ" },
                new string[] { "T", "t", "Ｔ", "ｔ" },
                new string[] { "U", "u", "Ｕ", "ｕ" },
                new string[] { "V", "v", "Ｖ", "ｖ" },
                new string[] { "W", "w", "Ｗ", "ｗ" },
                new string[] { "X", "x", "Ｘ", "ｘ" },
                new string[] { "Y", "y", "Ｙ", "ｙ" },
                new string[] { "Z", "z", "Ｚ", "ｚ" },
                new string[] { "あ", "ア", "ｱ", "ぁ", "ァ" },
                new string[] { "い", "イ", "ｲ", "ぃ", "ィ" },
                new string[] { "う", "ウ", "ｳ", "ぅ", "ゥ" },
                new string[] { "え", "エ", "ｴ", "ぇ", "ェ" },
                new string[] { "お", "オ", "ｵ", "ぉ", "ォ" },
                new string[] { "か", "カ", "ｶ"},
                new string[] { "き", "キ", "ｷ"},
                new string[] { "く", "ク", "ｸ"},
                new string[] { "け", "ケ", "ｹ"},
                new string[] { "こ", "コ", "ｺ"},
                new string[] { "さ", "サ", "ｻ"},
                new string[] { "し", "シ", "ｼ"},
                new string[] { "す", "ス", "ｽ"},
                new string[] { "せ", "セ", "ｾ"},
                new string[] { "そ", "ソ", "ｿ"},
                new string[] { "た", "タ", "ﾀ"},
                new string[] { "ち", "チ", "ﾁ"},
                new string[] { "つ", "ツ", "ﾂ", "っ", "ｯ" },
                new string[] { "て", "テ", "ﾃ"},
                new string[] { "と", "ト", "ﾄ"},
                new string[] { "な", "ナ", "ﾅ"},
                new string[] { "に", "ニ", "ﾆ"},
                new string[] { "ぬ", "ヌ", "ﾇ"},
                new string[] { "ね", "ネ", "ﾈ"},
                new string[] { "の", "ノ", "ﾉ"},
                new string[] { "は", "ハ", "ﾊ"},
                new string[] { "ひ", "ヒ", "ﾋ"},
                new string[] { "ふ", "フ", "ﾌ"},
                new string[] { "へ", "ヘ", "ﾍ"},
                new string[] { "ほ", "ホ", "ﾎ"},
                new string[] { "ま", "マ", "ﾏ"},
                new string[] { "み", "ミ", "ﾐ"},
                new string[] { "む", "ム", "ﾑ"},
                new string[] { "め", "メ", "ﾒ"},
                new string[] { "も", "モ", "ﾓ"},
                new string[] { "や", "ヤ", "ﾔ", "ゃ", "ｬ" },
                new string[] { "ゆ", "ユ", "ﾕ", "ゅ", "ｭ" },
                new string[] { "よ", "ヨ", "ﾖ", "ょ", "ｮ" },
                new string[] { "ら", "ラ", "ﾗ"},
                new string[] { "り", "リ", "ﾘ"},
                new string[] { "る", "ル", "ﾙ"},
                new string[] { "れ", "レ", "ﾚ"},
                new string[] { "ろ", "ロ", "ﾛ"},
                new string[] { "わ", "ワ", "ﾜ", "ゎ", "ヮ" },
                new string[] { "を", "ヲ", "ｦ"},
                new string[] { "ん", "ン", "ﾝ"},
                new string[] { "が", "ガ", "ｶﾞ"},
                new string[] { "ぎ", "ギ", "ｷﾞ"},
                new string[] { "ぐ", "グ", "ｸﾞ"},
                new string[] { "げ", "ゲ", "ｹﾞ"},
                new string[] { "ご", "ゴ", "ｺﾞ"},
                new string[] { "ざ", "ザ", "ｻﾞ"},
                new string[] { "じ", "ジ", "ｼﾞ"},
                new string[] { "ず", "ズ", "ｽﾞ"},
                new string[] { "ぜ", "ゼ", "ｾﾞ"},
                new string[] { "ぞ", "ゾ", "ｿﾞ"},
                new string[] { "だ", "ダ", "ﾀﾞ"},
                new string[] { "ぢ", "ヂ", "ﾁﾞ"},
                new string[] { "づ", "ヅ", "ﾂﾞ"},
                new string[] { "で", "デ", "ﾃﾞ"},
                new string[] { "ど", "ド", "ﾄﾞ"},
                new string[] { "ば", "ヴァ", "う゛ぁ", "バ", "ﾊﾞ", "ｳﾞｧ", "ワ゛", "ﾜﾞ" },
                new string[] { "び", "ビ", "ﾋﾞ", "う゛ぃ", "ヴィ", "ｳﾞｨ" },
                new string[] { "ぶ", "ブ", "ﾌﾞ", "う゛", "ヴ", "ｳﾞ" },
                new string[] { "べ", "ベ", "ﾍﾞ", "う゛ぇ", "ヴェ", "ｳﾞｪ" },
                new string[] { "ぼ", "ボ", "ﾎﾞ", "う゛ぉ", "ヴォ", "ｳﾞｫ" },
                new string[] { "ぱ", "パ", "ﾊﾟ"},
                new string[] { "ぴ", "ピ", "ﾋﾟ"},
                new string[] { "ぷ", "プ", "ﾌﾟ"},
                new string[] { "ぺ", "ペ", "ﾍﾟ"},
                new string[] { "ぽ", "ポ", "ﾎﾟ"},

                new string[] { " ", "　" },
                new string[] { "!", "！" },
                new string[] { "\"", "”" },
                new string[] { "#", "＃" },
                new string[] { "$", "＄" },
                new string[] { "%", "％" },
                new string[] { "&", "＆" },
                new string[] { "'", "’" },
                new string[] { "(", "（" },
                new string[] { ")", "）" },
                new string[] { "*", "＊", "×" },
                new string[] { "+", "＋" },
                new string[] { ",", "，", "、" },
                new string[] { "-", "－", "～", "ー", "ｰ", "~", "―" },
                new string[] { ".", "．", "。" },
                new string[] { "/", "／", "÷" },
                new string[] { ":", "：" },
                new string[] { ";", "；" },
                new string[] { "<", "＜" },
                new string[] { "=", "＝" },
                new string[] { ">", "＞" },
                new string[] { "?", "？" },
                new string[] { "@", "＠" },
                new string[] { "[", "［" },
                new string[] { "]", "］" },
                new string[] { "\\", "¥", "￥", "＼" },
                new string[] { "^", "＾" },
                new string[] { "_", "＿" },
                new string[] { "`", "‘" },
                new string[] { "{", "｛" },
                new string[] { "|", "｜" },
                new string[] { "}", "｝" },
                new string[] { "｢", "「" },
                new string[] { "｣", "」" },
                new string[] { "･", "・" },
                new string[] { "…", "‥", "･･･", "・・・" },
                new string[] { "●", "○", "◎" },
                new string[] { "▲", "△", "▽", "▼", "⊿" },
                new string[] { "□", "■", "◇", "◆" }
            };

        #endregion ファジー文字リスト

        #region 初期化・終了処理

        //コンストラクタ
        public clsFuzzySearchDictionary()
        {
            // The identity template and the wildcard and period byte pairs are set up before the
            // default groups are registered. Any exception is only logged and not rethrown, so the
            // caller is not told of a failed setup.
            try
            {

                //検索INDEX位置の初期値テンプレートを作成する。
                for (int i = 0; i < gbyteNameCodeTemplate.Length; i++)
                {
                    // The template holds 0, 1, …, 255 so that GetSearchFileNameIndex can seed its
                    // position array with one Array.Copy before sorting.
                    gbyteNameCodeTemplate[i] = (byte)i;
                }

                // Encoding.Unicode is UTF-16 little-endian, so '.' gives 0x2E 0x00; the length
                // check falls back to that same pair written out.
                byteUnicodePeriod = Encoding.Unicode.GetBytes(PERIOD_CHAR);
                if (byteUnicodePeriod.Length != 2)
                {
                    byteUnicodePeriod = new byte[2] { 0x2E, 0x00 };
                }
                byteUnicodeWildCardMulti = Encoding.Unicode.GetBytes("*");
                if (byteUnicodeWildCardMulti.Length != 2)
                {
                    byteUnicodeWildCardMulti = new byte[2] { 0x2A, 0x00 };
                }
                byteUnicodeWildCardSingle = Encoding.Unicode.GetBytes("?");
                if (byteUnicodeWildCardSingle.Length != 2)
                {
                    byteUnicodeWildCardSingle = new byte[2] { 0x3F, 0x00 };
                }

                // Registers the built-in groups so the table is usable as soon as the constructor
                // returns.
                RegistSearchDictionary(initFuzzySearchGroupList);

            }
            catch (Exception ex)
            {
                StackTrace st = new StackTrace();
                common.clsLogger.WriteLog(common.LogLevel.ERROR, "例外エラー : " + ex.TargetSite + " : " + ex.ToString() + Environment.NewLine + st.ToString() );
            }
        }

        //デストラクタ
        ~clsFuzzySearchDictionary()
        {
            // Replaces the arrays with empty ones and drops the multi-character index; errors here
            // are only logged.
            try
            {
                byteConvertTable = new byte[0];
                gbyteNameCodeTemplate = new byte[0];
                multiCharIndex = null;
                
                return;
            }
            catch (Exception ex)
            {
                StackTrace st = new StackTrace();
                common.clsLogger.WriteLog(common.LogLevel.ERROR, "例外エラー : " + ex.TargetSite + " : " + ex.ToString() + Environment.NewLine + st.ToString());
            }
        }
        #endregion 初期化・終了処理

        #region 検索用辞書登録処理

        /// <summary>
        /// Rebuilds the conversion table from a list of equivalence groups and returns true, or
        /// false after logging if anything throws. Group k (counting from 1) gets index k, and at
        /// most 253 groups are kept. Code units in no group receive the leftover indices in a
        /// repeating cycle, and surrogate halves get 254. Code units that need context or are
        /// claimed twice get 255, with their details stored in multiCharIndex.
        /// </summary>
        public bool RegistSearchDictionary(string[][] sFuzzySearchGroupList)
        {
            try
            {
                // A fresh all-zero table of 65535 entries indexed by code unit value; the previous
                // table contents are discarded here.
                byteConvertTable = Enumerable.Repeat<byte>(0, 65535).ToArray<byte>();
                // Remembers the first member string registered for each code unit. If a later
                // group claims the same code unit, the earlier string can then be moved into
                // multiCharIndex with its original index.
                Dictionary<ushort, string> assignSearchIndexDictionary = new Dictionary<ushort, string>();

                // More than 253 groups would need indices that collide with 254 and 255, so extra
                // groups are dropped. The resize acts on the parameter's reference, so the
                // caller's array keeps its length.
                if (sFuzzySearchGroupList.Length > SEARCH_INDEX_END)
                {
                    Array.Resize(ref sFuzzySearchGroupList, SEARCH_INDEX_END);
                }

                //規定値の登録
                nFuzzySearchGroupListCount = sFuzzySearchGroupList.Length;

                //未使用の Index を文字コードへ順に割り当てる
                if (nFuzzySearchGroupListCount < SEARCH_INDEX_END)
                {
                    // Leftover indices run from the group count plus one up to 253. With 3 groups,
                    // nAssignStart is 4 and nCount is 250. Code unit 0x21 gets 4, 0x22 gets 5 and
                    // 0x21+249 gets 253, then 0x21+250 starts again at 4.
                    int nAssignStart = nFuzzySearchGroupListCount + 1;
                    int nCount = SEARCH_INDEX_END - nAssignStart + 1;

                    // Fills from 0x21 upward in blocks of nCount, and the inner loop finishes its
                    // block even past 0xA87F. Code units below 0x21 and above the filled range
                    // stay 0 unless a group claims them.
                    for (int i = 0x21; i < 0xa87f; i += nCount)
                    {
                        for (int j = 0; j < nCount; j++)
                        {
                            byteConvertTable[i + j] = (byte)(nAssignStart + j);
                        }
                    }
                }

                //Unicode サロゲートペア開始「0xd800」～終了「0xdfff」
                for (int i = 0xd800; i < 0xdfff; i++)
                {
                    // Each code unit from 0xD800 up to but not including 0xDFFF is set to 254, so
                    // a name scan treats it as the start of a two-unit character.
                    byteConvertTable[i] = SURROGATE_PAIR_INDEX;
                }

                // Group index of the current group; it starts at 1 because 0 means no index.
                int nCounter = 1;
                foreach (string[] sFuzzySearchGroup in sFuzzySearchGroupList)
                {
                    foreach (string sMemberChar in sFuzzySearchGroup)
                    {
                        if (!string.IsNullOrEmpty(sMemberChar))
                        {
                            //SearchIndex
                            byte[] byteCharBuffer = Encoding.Unicode.GetBytes(sMemberChar);
                            // The key is the member's first UTF-16 code unit, built little-endian;
                            // for a multi-unit member like 'ｶﾞ' only 'ｶ' is keyed.
                            ushort nCharCode = (ushort)(byteCharBuffer[0] + (byteCharBuffer[1] << 8));

                            // A slot is free when it is still 0 or only holds a leftover cycle
                            // index (above the group count and below 254). Group indices, 254 and
                            // 255 take the else path.
                            if (byteConvertTable[nCharCode] == 0 || (byteConvertTable[nCharCode] > sFuzzySearchGroupList.Length && byteConvertTable[nCharCode] < SURROGATE_PAIR_INDEX))
                            {
                                // A single code unit maps straight to the group index. A longer
                                // string cannot be decided from its first unit alone, so it is
                                // recorded in multiCharIndex and the slot is marked 255.
                                if (byteCharBuffer.Length == 2)
                                {
                                    byteConvertTable[nCharCode] = (byte)nCounter;
                                }
                                else if (byteCharBuffer.Length > 2)
                                {
                                    //2Byteを超える文字は多文字置き換えリストにて使用する
                                    multiCharIndex.AddExtendChar(nCharCode, sMemberChar, (byte)nCounter);
                                    byteConvertTable[nCharCode] = EXTEND_INDEX;
                                }

                                // Recorded whichever branch ran, so the else path below can look
                                // up the first claimant of this code unit.
                                assignSearchIndexDictionary.Add(nCharCode, sMemberChar);
                                continue;
                            }
                            else
                            {
                                // 255が設定済みの場合は、拡張リストに登録済みのため、追加だけで良い
                                if (byteConvertTable[nCharCode] != EXTEND_INDEX)
                                {
                                    // On the first collision for this code unit, the earlier
                                    // claimant still has a plain index, so it is copied into
                                    // multiCharIndex with that index before the slot becomes 255.
                                    // For example, 'ｶ' first gets the か group index. Then 'ｶﾞ'
                                    // from the が group collides, so both 'ｶ' and 'ｶﾞ' end up in
                                    // multiCharIndex and the slot holds 255.
                                    multiCharIndex.AddExtendChar(nCharCode, assignSearchIndexDictionary[nCharCode], byteConvertTable[nCharCode]);
                                }

                                // Adds this member under its own group index; when the slot was
                                // already 255, only this step runs.
                                multiCharIndex.AddExtendChar(nCharCode, sMemberChar, (byte)nCounter);
                                byteConvertTable[nCharCode] = EXTEND_INDEX;
                            }
                        }
                    }

                    nCounter++;
                    // Stops before a group index could reach 255; with the list already capped at
                    // 253 groups, the counter ends at 254 at most.
                    if (nCounter >= EXTEND_INDEX)
                    {
                        break;
                    }
                }

                if (assignSearchIndexDictionary != null)
                {
                    assignSearchIndexDictionary.Clear();
                    assignSearchIndexDictionary = null;
                }

                return true;
            }
            catch (Exception ex)
            {
                StackTrace st = new StackTrace();
                common.clsLogger.WriteLog(common.LogLevel.ERROR, "例外エラー : " + ex.TargetSite + " : " + ex.ToString() + Environment.NewLine + st.ToString());
                return false;
            }
        }


        /// <summary>
        /// Converts a UTF-16LE file name (nFileNameByteSize bytes from nFileNameOffset, expected to
        /// be even) into one search index per character. It returns that count, or -1 after logging
        /// an exception. Caller-owned ref arrays are grown when too small and reused otherwise. On
        /// return, byteCharPos gives each entry's starting code-unit position and
        /// byteSearchIndexPos lists entry numbers sorted by index. byteSearchIndexUseFlag marks
        /// which indices occur, and nFileTitleLen and the non-fuzzy code list are filled from these
        /// results.
        /// </summary>
        public int GetSearchFileNameIndex(byte[] byteFileName, int nFileNameOffset, int nFileNameByteSize, ref byte byteRecordType
            , ref byte[] byteCharPos, ref int nCharPosSize
            , ref byte[] byteSearchFileNameIndex, ref byte[] byteSearchIndexPos, ref int nSearchIndexPosSize, ref byte[] byteSearchIndexUseFlag
            , ref int nFileTitleLen, ref ushort[] nNoFuzzyCharCodeList, ref int nNoFuzzyCharCodeListCount)
        {

            try
            {
                // nSearchIndexCounter counts entries, not code units, since a surrogate pair or a
                // multi-unit match yields one entry. sBuffer stays empty until a 255 slot first
                // needs the decoded name.
                int nSearchIndexCounter = 0;
                int nCharSize = 0;
                int nSearchIndexNo = -1;
                bool bExtendFlag = false;
                string sBuffer = "";

                //ファイル名占有文字位置格納用外部配列サイズ
                if (byteCharPos.Length < nFileNameByteSize / 2)
                {
                    // Ensures room for one position per code unit; the byte size plus 10 exceeds
                    // the size/2 code units the name holds.
                    Array.Resize(ref byteCharPos, nFileNameByteSize + 10);
                }
                nCharPosSize = 0;

                // Advances by 2 bytes per code unit consumed. byteCharPos records i/2, the
                // code-unit position where the entry starts, stored as a byte.
                for ( int i = 0; i < nFileNameByteSize; )
                {
                    //塗潰し情報の生成
                    byteCharPos[nCharPosSize] = (byte)( i /2 );
                    nCharPosSize++;

                    //検索インデックス
                    nSearchIndexNo = byteConvertTable[(byteFileName[nFileNameOffset + i + 1] << 8) + byteFileName[nFileNameOffset + i]];
                    nCharSize = 1;
                    // A '*' or '?' in the name is forced to index 0, even though both belong to
                    // groups in the default list, so wildcards never count as indexed characters.
                    if ((byteFileName[nFileNameOffset + i] == byteUnicodeWildCardMulti[0] && byteFileName[nFileNameOffset + i + 1] == byteUnicodeWildCardMulti[1])
                        || (byteFileName[nFileNameOffset + i] == byteUnicodeWildCardSingle[0] && byteFileName[nFileNameOffset + i + 1] == byteUnicodeWildCardSingle[1]))
                    {
                        // * と ? は登録 INDEX 扱いから逸脱させる。
                        nSearchIndexNo = 0;
                    }
                    // Index 254 stays as the entry's value, and the next code unit is swallowed as
                    // the second half of the pair.
                    if (nSearchIndexNo == SURROGATE_PAIR_INDEX)
                    {
                        //サロゲートペアは2文字分として扱う
                        nCharSize = 2;
                        bExtendFlag = true;
                    }
                    else if (nSearchIndexNo == EXTEND_INDEX)
                    {
                        //拡張検索インデックス
                        if (string.IsNullOrEmpty(sBuffer))
                        {
                            // Decodes the whole name once, at the first 255 slot, and reuses the
                            // string for later ones.
                            sBuffer = Encoding.Unicode.GetString(byteFileName, nFileNameOffset, nFileNameByteSize);
                        }
                        // Passes the code unit, the decoded name and the character position. The
                        // call returns the index to use and sets nCharSize to the number of code
                        // units matched, which the step below skips over.
                        nSearchIndexNo = multiCharIndex.GetConvertIndex((ushort)((byteFileName[nFileNameOffset + i + 1] << 8) + byteFileName[nFileNameOffset + i]), sBuffer, i / 2, ref nCharSize);
                        bExtendFlag = true;
                    }
                    
                    // Grows the output by 10 entries at a time when the caller's array is full.
                    if (byteSearchFileNameIndex.Length <= nSearchIndexCounter)
                    {
                        Array.Resize(ref byteSearchFileNameIndex, nSearchIndexCounter + 10);
                    }
                    // Zero and negative results are stored as 0, meaning no index for this
                    // character.
                    if (nSearchIndexNo > 0)
                    {
                        byteSearchFileNameIndex[nSearchIndexCounter] = (byte)nSearchIndexNo;
                    }
                    else
                    {
                        byteSearchFileNameIndex[nSearchIndexCounter] = 0;
                    }

                    // For example, nCharSize 3 moves i by 4 here and by 2 more below, 6 bytes in
                    // all, past three code units.
                    if (nCharSize > 1)
                    {
                        i += ((nCharSize - 1) * 2);
                    }
                    i += 2;

                    nSearchIndexCounter++;
                }

                //拡張インデックス・サロゲートペアを含む場合はフラグを立てる
                if (bExtendFlag)
                {
                    // Bit 0x20 is set when a surrogate pair or a 255 slot occurred, so the entry
                    // count may differ from the code-unit count. Clearing it with 0xDF leaves the
                    // other bits alone.
                    byteRecordType |= RECORD_FILELIST_INDEX_FLAG_LEN;
                }
                else
                {
                    byteRecordType &= 0xDF;
                }

                //SearchIndex番号の位置管理
                if (nSearchIndexCounter == 1)
                {
                    // A single entry needs no sort: its position list is just entry 0, and its
                    // index is kept even if it is 0.
                    nSearchIndexPosSize = nSearchIndexCounter;
                    if (byteSearchIndexPos.Length == 0)
                    {
                        Array.Resize(ref byteSearchIndexPos, 10);
                    }
                    byteSearchIndexPos[0] = 0x00;
                }
                else if (nSearchIndexCounter >= 2)
                {
                    //検索INDEX番号の位置を、検索INDEX番号順にコムソートする

                    if (byteSearchIndexPos.Length < nSearchIndexCounter)
                    {
                        // Grows to the entry count plus 10, then seeds positions 0 to count-1 from
                        // the identity template.
                        int newSize = nSearchIndexCounter + 10;
                        Array.Resize(ref byteSearchIndexPos, newSize);
                    }
                    Array.Copy(gbyteNameCodeTemplate, byteSearchIndexPos, nSearchIndexCounter);
                    nSearchIndexPosSize = nSearchIndexCounter;

                    // Comb sort over entry numbers, keyed by their index. The gap starts at
                    // count*10/13 rounded down and shrinks by the same factor. For 5 entries the
                    // gaps are 3, 2 and 1, then 1 repeats until a pass makes no swap.
                    int moju_n = (int)Math.Floor(nSearchIndexCounter * 1.0 * 10 / 13);
                    bool 前後置換 = false;

                    while (true)
                    {
                        //9、10は11に置き換え
                        if (moju_n == 9 || moju_n == 10)
                        {
                            // Gaps 9 and 10 become 11, the Combsort11 rule that avoids slow shrink
                            // sequences.
                            moju_n = 11;
                        }
                        int k = 0;
                        for (int i = 0; i + moju_n < nSearchIndexCounter; i++)
                        {
                            前後置換 = false;
                            // The lower index goes first; entries of equal index are only ordered
                            // further when the index is at or above the group count.
                            if (byteSearchFileNameIndex[byteSearchIndexPos[i]] > byteSearchFileNameIndex[byteSearchIndexPos[i + moju_n]])
                            {
                                前後置換 = true;
                            }
                            else if (byteSearchFileNameIndex[byteSearchIndexPos[i]] == byteSearchFileNameIndex[byteSearchIndexPos[i + moju_n]] 
                                && byteSearchFileNameIndex[byteSearchIndexPos[i]] >= nFuzzySearchGroupListCount)
                            {
                                //基本検索INDEXではなくCHAR拡張領域の場合
                                int nChar1 = (int)(byteFileName[nFileNameOffset + byteCharPos[byteSearchIndexPos[i ]] * 2 + 1] << 8) + byteFileName[nFileNameOffset + byteCharPos[byteSearchIndexPos[i]] * 2];
                                int nChar2 = (int)(byteFileName[nFileNameOffset + byteCharPos[byteSearchIndexPos[i+ moju_n]] * 2 + 1] << 8) + byteFileName[nFileNameOffset + byteCharPos[byteSearchIndexPos[i + moju_n]] * 2];

                                // For those equal indices, the code units at each entry's start
                                // are compared, so equal characters land next to each other.
                                // GetNoFuzzyCharCodeList relies on that to drop duplicates by
                                // comparing neighbours. Equal indices below the group count stay
                                // in no particular order.
                                if (nChar1 > nChar2)
                                {
                                    前後置換 = true;
                                }
                            }

                            if (前後置換)
                            {
                                // Swaps entry numbers only; byteSearchFileNameIndex itself keeps
                                // the name's character order.
                                byte bitBuffer = byteSearchIndexPos[i];
                                byteSearchIndexPos[i] = byteSearchIndexPos[i + moju_n];
                                byteSearchIndexPos[i + moju_n] = bitBuffer;
                                k++;
                            }
                        }
                        // At gap 1 the pass repeats until it makes no swap, which means the list
                        // is sorted.
                        if (moju_n == 1)
                        {
                            //間隔 1 で交換がなければソート完了
                            if (k == 0)
                            {
                                break;
                            }
                            continue;
                        }

                        moju_n = (int)Math.Floor(moju_n * 1.0 * 10 / 13);
                    }

                    //Indexが 0 の文字は配列の先頭に並んでいるはずなので、0 の文字が含まれない配列にする
                    if (byteSearchFileNameIndex[byteSearchIndexPos[0]] == 0)
                    {
                        // The shift runs over the sorted count only. The size becomes the count
                        // minus ii, or 0 when every entry is 0.
                        nSearchIndexPosSize = 0;
                        for (int ii = 1; ii < nSearchIndexCounter; ii++)
                        {
                            if (byteSearchFileNameIndex[byteSearchIndexPos[ii]] != 0)
                            {
                                int d = 0;
                                for (int e = ii; e < nSearchIndexCounter; e++)
                                {
                                    byteSearchIndexPos[d] = byteSearchIndexPos[e];
                                    d += 1;
                                }
                                nSearchIndexPosSize = nSearchIndexCounter - ii;
                                break;
                            }
                        }
                        
                    }

                }

                //検索INDEX使用フラグ配列
                if (byteSearchIndexUseFlag.Length != RECORD_FILELIST_INDEX_FLAG_LEN)
                {
                    // Replaced with a fresh zeroed 32-byte array when the length differs;
                    // otherwise the caller's array is used as it is.
                    byteSearchIndexUseFlag = new byte[RECORD_FILELIST_INDEX_FLAG_LEN];
                }
                for (int i = 0; i < nSearchIndexCounter; i++)
                {
                    if (byteSearchFileNameIndex[i] != 0)
                    {
                        // Each nonzero index is passed to SetIndexFlag with true against the
                        // 32-byte array, which has one bit for each of the 256 index values.
                        common.clsBitFlag.SetIndexFlag(byteSearchFileNameIndex[i], true, ref byteSearchIndexUseFlag);
                    }
                }

                //拡張情報
                if (nFileNameByteSize >= 3)
                {
                    // Names of at least 3 bytes go to GetFileTitleLen, which needs the sorted
                    // positions built above; shorter ones just use their code-unit count.
                    nFileTitleLen = GetFileTitleLen(byteRecordType, byteFileName, nFileNameOffset, nFileNameByteSize
                        , byteSearchFileNameIndex, nSearchIndexCounter
                        , byteSearchIndexPos, nSearchIndexPosSize
                        , byteCharPos, nCharPosSize);
                }
                else
                {
                    //文字数には満たないので、文字数をセットする
                    nFileTitleLen = nFileNameByteSize / 2;
                }

                // 非ファジー文字リスト
                GetNoFuzzyCharCodeList(byteFileName, nFileNameOffset
                    , byteCharPos, nCharPosSize
                    , byteSearchFileNameIndex, nSearchIndexCounter
                    , byteSearchIndexPos, nSearchIndexPosSize
                    , ref nNoFuzzyCharCodeList, ref nNoFuzzyCharCodeListCount);


                // Returns the entry count, which can be smaller than the name's code-unit count.
                return nSearchIndexCounter;

            }
            catch (Exception ex)
            {
                StackTrace st = new StackTrace();
                common.clsLogger.WriteLog(common.LogLevel.ERROR, "例外エラー : " + ex.TargetSite + " : " + ex.ToString() + Environment.NewLine + st.ToString());
                return -1;
            }
        }

        /// <summary>
        /// Collects the distinct code units of entries whose index is a leftover cycle index (at or
        /// above the group count and at most 253). Such an index is shared by many unrelated code
        /// units, so the index alone does not identify the character. Returns true, or false after
        /// logging.
        /// </summary>
        public bool GetNoFuzzyCharCodeList(byte[] byteFileName, int nFileNameOffset
            , byte[] byteCharPos, int nCharPosSize
            , byte[] byteSearchFileNameIndex, int nSearchFileNameIndexLen
            , byte[] byteSearchIndexPos, int nSearchIndexPosSize
            , ref ushort[] nNoFuzzyCharCodeList, ref int nNoFuzzyCharCodeListCount)
        {
            try
            {
                nNoFuzzyCharCodeListCount = 0;
                if (nNoFuzzyCharCodeList.Length < nSearchFileNameIndexLen)
                {
                    // Grows to (old length + entry count + 100) × 2; for example, an old length of
                    // 0 and 20 entries gives 240 slots.
                    int nNewSize = (nNoFuzzyCharCodeList.Length + nSearchFileNameIndexLen + 100) * 2;
                    Array.Resize(ref nNoFuzzyCharCodeList, nNewSize);
                }
                int nCharCode = 0;
                // With sorted positions, leftover-index entries sit at the end of the list, so the
                // walk goes backwards and stops at the first group index.
                if (nSearchIndexPosSize > 0)
                {
                    // IndexPos はソートがなされている前提

                    //重複対策 コードが並ぶ事を前提
                    int nLastCharCode = 0;
                    int nCurrentCharCode = 0;
                    for (int i = nSearchIndexPosSize - 1; i >= 0; i--)
                    {
                        if (byteSearchFileNameIndex[byteSearchIndexPos[i]] < nFuzzySearchGroupListCount)
                        {
                            //ファジー検索インデックスに達したので終了
                            break;
                        }
                        else if (byteSearchFileNameIndex[byteSearchIndexPos[i]] <= SEARCH_INDEX_END)
                        {
                            // Indices 254 and 255 fail the check above and are skipped without
                            // ending the walk. The code unit is read at the entry's starting
                            // position.
                            nCharCode = (int)(byteFileName[nFileNameOffset + byteCharPos[byteSearchIndexPos[i]] * 2 + 1] << 8) + byteFileName[nFileNameOffset + byteCharPos[byteSearchIndexPos[i]] * 2];
                          
                            nCurrentCharCode = nCharCode;

                            // Each code unit has one table index, and equal indices are sorted by
                            // code unit, so duplicates are adjacent and a comparison with the
                            // previous one removes them. The result comes out in descending index
                            // order.
                            if (nCurrentCharCode != nLastCharCode)
                            {
                                nNoFuzzyCharCodeList[nNoFuzzyCharCodeListCount] = (ushort)nCharCode;
                                nNoFuzzyCharCodeListCount++;
                            }
                            nLastCharCode = nCurrentCharCode;
                        }
                    }
                }
                else
                {
                    // Without sorted positions, the entries are scanned in name order and
                    // List.Contains removes duplicates, keeping first-seen order.
                    List<ushort> nFuzzyCharCodeBufferList = new List<ushort>();
                    int nCharCodeBuffer = 0;
                    for (int i = 0; i < nSearchFileNameIndexLen; i++)
                    {
                        if ((byteSearchFileNameIndex[i] >= nFuzzySearchGroupListCount) && byteSearchFileNameIndex[i] <= SEARCH_INDEX_END)
                        {
                            //コードの重複除去
                            nCharCodeBuffer = (int)(byteFileName[nFileNameOffset + byteCharPos[i] * 2 + 1] << 8) + byteFileName[nFileNameOffset + byteCharPos[i] * 2];
                            if (!nFuzzyCharCodeBufferList.Contains((ushort)nCharCodeBuffer))
                            {
                                nFuzzyCharCodeBufferList.Add((ushort)nCharCodeBuffer);
                            }
                        }
                    }

                    int j = 0;
                    foreach (ushort nDetectCode in nFuzzyCharCodeBufferList)
                    {
                        nNoFuzzyCharCodeList[j] = nDetectCode;
                        j++;
                    }

                    nNoFuzzyCharCodeListCount = nFuzzyCharCodeBufferList.Count();
                    nFuzzyCharCodeBufferList.Clear();
                }

                return true;
            }
            catch (Exception ex)
            {
                StackTrace st = new StackTrace();
                common.clsLogger.WriteLog(common.LogLevel.ERROR, "例外エラー : " + ex.TargetSite + " : " + ex.ToString() + Environment.NewLine + st.ToString());
                return false;
            }
        }



        /// <summary>
        /// Returns the table index of the UTF-16LE code unit at nOffset in byteConvertChar, or 0
        /// after logging if the read throws.
        /// </summary>
        public byte GetSearchFileNameIndexCode(int nOffset, byte[] byteConvertChar)
        {
            try
            {
                return byteConvertTable[(byteConvertChar[nOffset] + (byteConvertChar[nOffset + 1] << 8))];
            }
            catch (Exception ex)
            {
                StackTrace st = new StackTrace();
                common.clsLogger.WriteLog(common.LogLevel.ERROR, "例外エラー : " + ex.TargetSite + " : " + ex.ToString() + Environment.NewLine + st.ToString());
                return 0;
            }
        }

        public byte GetPeriodSearchFileNameIndexCode()
        {
            try
            {
                // In the default groups, this index is shared by '.', '．' and '。'; GetFileTitleLen
                // searches the sorted entries for it.
                return byteConvertTable[byteUnicodePeriod[0] + (byteUnicodePeriod[1] << 8)];
            }
            catch (Exception ex)
            {
                StackTrace st = new StackTrace();
                common.clsLogger.WriteLog(common.LogLevel.ERROR, "例外エラー : " + ex.TargetSite + " : " + ex.ToString() + Environment.NewLine + st.ToString());
                return 0;
            }
        }

        /// <summary>
        /// Returns the number of characters before the last real '.' in the name, capped at 255, or
        /// the full character count when there is none. Folders skip the search and use the
        /// code-unit count, keeping only its low 8 bits. It requires byteSearchIndexPos to be
        /// sorted by index, as GetSearchFileNameIndex leaves it. For 'a.b.txt', '.' sits at
        /// positions 1 and 3, and the later one wins, giving 3.
        /// </summary>
        private byte GetFileTitleLen(
            byte byteRecordType,
            byte[] byteFileName, int nFileNameOffset, int nFileNameByteSize
            , byte[] byteSearchFileNameIndex, int nSearchFileNameIndexLen
            , byte[] byteSearchIndexPos, int nSearchIndexPosLen
            , byte[] byteCharPos, int nCharPosSize)
        {
            try
            {
                if (nFileNameByteSize <= 0)
                {
                    return 0;
                }
                if ((byteRecordType & RECORD_TYPE_FOLDER) == RECORD_TYPE_FOLDER)
                {
                    return (byte)((nFileNameByteSize / 2) & 0xFF);
                }

                int nFilenameLen = -1;

                byte bySearchIndexCodePeriod = GetPeriodSearchFileNameIndexCode();
                int nTriHalfLen = -1;

                //ソート済みの検索INDEXから . を二分探索する
                int half_low = 0;
                int half_hi = nSearchIndexPosLen - 1;
                int half = 0;
                int nLastPeriodPos = 0;

                int nLastExtendPeriodPos = nSearchIndexPosLen - 1;
                // Binary search on index value over the sorted positions; a hit can land anywhere
                // inside the run of entries that share the period index.
                while (half_low <= half_hi)
                {
                    half = half_low + (half_hi - half_low) / 2;
                    if (byteSearchFileNameIndex[byteSearchIndexPos[half]] == bySearchIndexCodePeriod)
                    {
                        //まず. の一致位置を特定
                        //その先頭
                        for (; half > 0; half--)
                        {
                              
                            // Walks left to the first entry of that run.
                            if (byteSearchFileNameIndex[byteSearchIndexPos[half - 1]] != bySearchIndexCodePeriod)
                            {
                                break;
                            }
                        }

                        nLastPeriodPos = half;

                        //末尾
                        for (; half < nSearchIndexPosLen- 1; half++)
                        {

                            // Walks right to the last entry of the run.
                            if (byteSearchFileNameIndex[byteSearchIndexPos[half + 1]] != bySearchIndexCodePeriod)
                            {
                                break;
                            }

                        }

                        nLastExtendPeriodPos = half;

                        //同じINDEXの文字のうち、実際の . でファイル名上最後にあるものを拡張子の区切りとする
                        int nLastPeriodBytePosition = -1;
                        // The run also holds '．' and '。', and entries with a group index are not
                        // ordered among themselves. So every member is checked for the exact '.'
                        // bytes, and the one with the greatest entry number, which is the last in
                        // the name, is kept.
                        for (; nLastPeriodPos <= nLastExtendPeriodPos; nLastPeriodPos++)
                        {
                            //byteUnicodePeriod
                            if (byteFileName[nFileNameOffset + byteCharPos[byteSearchIndexPos[nLastPeriodPos]] * 2] == byteUnicodePeriod[0]
                                && byteFileName[nFileNameOffset + byteCharPos[byteSearchIndexPos[nLastPeriodPos]] * 2+1] == byteUnicodePeriod[1])
                            {
                                if(nLastPeriodBytePosition == -1)
                                {
                                    nLastPeriodBytePosition = nLastPeriodPos ;
                                } 
                                else if (byteSearchIndexPos[nLastPeriodBytePosition] < byteSearchIndexPos[nLastPeriodPos])
                                {
                                    nLastPeriodBytePosition = nLastPeriodPos;
                                }
                            }
                        }

                        //これで拡張子はないと判定
                        if(nLastPeriodBytePosition == -1)
                        {
                            nTriHalfLen = -1;
                            break;
                        }

                        // The character position of that '.' equals the number of characters
                        // before it.
                        nTriHalfLen = byteCharPos[byteSearchIndexPos[nLastPeriodBytePosition]];
                        break;

                    }
                    else if (byteSearchFileNameIndex[byteSearchIndexPos[half]] < bySearchIndexCodePeriod)
                    {
                        half_low = half + 1;
                    }
                    else
                    {
                        half_hi = half - 1;
                    }
                }

                // When no real '.' was found, or there was no period run at all, the whole name
                // counts as the title.
                if (nTriHalfLen < 0)
                {
                    nTriHalfLen = nFileNameByteSize / 2;   //. の位置がなかったので文字数をのせておく
                }

                //ファイルタイトル長
                if (nTriHalfLen > 0xFF)
                {
                    //255 文字を超える場合
                    nFilenameLen = 0xFF;
                }
                else
                {
                    // Values above 255 were already set to 255 above, since the result is one
                    // byte.
                    nFilenameLen = (byte)nTriHalfLen;
                }
               
                return (byte)nFilenameLen;

            }
            catch (Exception ex)
            {
                StackTrace st = new StackTrace();
                common.clsLogger.WriteLog(common.LogLevel.ERROR, "例外エラー : " + ex.TargetSite + " : " + ex.ToString() + Environment.NewLine + st.ToString());
                return 0;
            }

        }
        #endregion 検索用辞書登録処理

        #region 検索条件キャッシュ処理

        /// <summary>
        /// Number of groups registered: indices 1 up to this value are group indices, and larger
        /// ones up to 253 are leftover cycle indices.
        /// </summary>
        public int GetFuzzyIndexCount()
        {
            return nFuzzySearchGroupListCount;
        }

        public int GetnSurrogatePairIndex()
        {
            return nSurrogatePairIndex;
        }

        #endregion 検索条件キャッシュ処理


        #region ワイルドカード条件処理

        //ワイルドカードの文字位置を特定
        public int GetWildCardCharPos(byte[] byteSearchString, ref SortedDictionary<int, WILD_CARD_TYPE> dictionaryWildCardCharPos)
        {
            // Replaces the caller's dictionary with a new one holding the character position of
            // every '*' (MULTI) and '?' (SINGLE) in the UTF-16LE search string. It returns the
            // position of the first other character, or -1 if there is none or an exception was
            // logged. For example, '*a?' gives {0: MULTI, 2: SINGLE} and returns 1.
            try
            {
                int nSearchKeyWorkStartPos = -1;
                dictionaryWildCardCharPos = new SortedDictionary<int, WILD_CARD_TYPE>();

                int nCharCounter = 0;

                // Steps through the string in pairs of bytes; the length is expected to be even.
                for (int i = 0; i < byteSearchString.Length; )
                {
                    if (byteSearchString[i] == byteUnicodeWildCardMulti[0] && byteSearchString[i + 1] == byteUnicodeWildCardMulti[1])
                    {
                        dictionaryWildCardCharPos.Add(nCharCounter, WILD_CARD_TYPE.MULTI);
                    }
                    else if (byteSearchString[i] == byteUnicodeWildCardSingle[0] && byteSearchString[i + 1] == byteUnicodeWildCardSingle[1])
                    {
                        dictionaryWildCardCharPos.Add(nCharCounter, WILD_CARD_TYPE.SINGLE);
                    }
                    else
                    {
                        if (nSearchKeyWorkStartPos == -1)
                        {
                            nSearchKeyWorkStartPos = nCharCounter;
                        }

                        //サロゲートペアの場合は次のデータをスキップする。
                        if (byteConvertTable[byteSearchString[i+1] << 8 | byteSearchString[i]]  == nSurrogatePairIndex)
                        {
                            // A code unit marked as a surrogate half consumes 4 bytes but still
                            // counts as one character position.
                            i += 2;
                        }

                    }
                    i += 2;
                    nCharCounter++;
                }

                return nSearchKeyWorkStartPos;
            }
            catch (Exception ex)
            {
                StackTrace st = new StackTrace();
                common.clsLogger.WriteLog(common.LogLevel.ERROR, "例外エラー : " + ex.TargetSite + " : " + ex.ToString() + Environment.NewLine + st.ToString());
                return -1;
            }
        }
        #endregion ワイルドカード条件処理


    }
}
