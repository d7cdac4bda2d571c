/*
 * Turns text into a canonical form for fuzzy matching by replacing each member of a group of
 * interchangeable strings with one representative of that group. Examples of such groups are
 * full-width and half-width forms, kana variants and numerals. SetDictionary builds
 * byteConvertTable, indexed by a UTF-16 code unit: it holds 0 for an unregistered unit, a group
 * number from 1 for a unit that stands alone for one group, or 255 when entries of several code
 * units, or more than one entry, begin with that unit. Those entries go into clsMultiCharIndex,
 * and sConvertChar maps each group number to its representative. GetFuzzyString reads both arrays
 * and the multi-character index, so it depends on SetDictionary having run, which the constructor
 * does with initFuzzySearchGroupList.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace common
{
    /// <summary>
    /// あいまい検索のための辞書を管理するクラス
    /// </summary>
    public class clsFuzzyCharDictionary
    {
        /// <summary>
        /// 検索インデックスの初期化(本クラスでの使用値)
        /// </summary>
        private const int SEARCH_INDEX_INIT = 0;

        /// <summary>
        /// インデックス配列拡張用番号(本クラスでの使用値)
        /// </summary>
        private const int EXTEND_INDEX = 255;

        /// <summary> 検索インデックスの有効範囲(開始) </summary>
        private const int SEARCH_INDEX_START = 1;
        /// <summary> 検索インデックスの有効範囲(終了) </summary>
        private const int SEARCH_INDEX_END = 254;
        /// <summary> 特殊文字の検索インデックス(ワイルドカードなどに使用) </summary>
        private const int SEARCH_INDEX_SURROGATE = 255;

        /// <summary> 文字判定用テーブル </summary>
        private byte[] byteConvertTable;

        /// <summary> ファジィ変換文字列 </summary>
        private string[] sConvertChar;

        /// <summary>
        /// 初期化時に渡すサンプル文字列
        /// </summary>
        public List<string[]> initFuzzySearchGroupList = new List<string[]> 
            {
                new string[]{"0", "０", "〇"},
                new string[]{"1","１", "一", "壱", "Ⅰ", "ⅰ", "①"},
                new string[]{"2","２", "二", "弐", "Ⅱ", "ⅱ", "②"},
                new string[]{"3","３", "三", "参", "Ⅲ", "ⅲ", "③"},
                new string[]{"4","４", "四", "Ⅳ", "ⅳ", "④"},
                new string[]{"5","５", "五", "Ⅴ", "ⅴ", "⑤"},
                new string[]{"6","６", "六", "Ⅵ", "ⅵ", "⑥"},
                new string[]{"7","７", "七", "Ⅶ", "ⅶ", "⑦"},
                new string[]{"8","８", "八", "Ⅷ", "ⅷ", "⑧"},
                new string[]{"9","９", "九", "Ⅸ", "ⅸ", "⑨"},
                new string[]{"A","a", "Ａ", "ａ"},
                new string[]{"B","b", "Ｂ", "ｂ"},
                new string[]{"C","c", "Ｃ", "ｃ"},
                new string[]{"D","d", "Ｄ", "ｄ"},
                new string[]{"E","e", "Ｅ", "ｅ"},
                new string[]{"F","f", "Ｆ", "ｆ"},
                new string[]{"G","g", "Ｇ", "ｇ"},
                new string[]{"H","h", "Ｈ", "ｈ"},
                new string[]{"I","i", "Ｉ", "ｉ"},
                new string[]{"J","j", "Ｊ", "ｊ"},
                new string[]{"K","k", "Ｋ", "ｋ"},
                new string[]{"L","l", "Ｌ", "ｌ"},
                new string[]{"M","m", "Ｍ", "ｍ"},
                new string[]{"N","n", "Ｎ", "ｎ"},
                new string[]{"O","o", "Ｏ", "ｏ"},
                new string[]{"P","p", "Ｐ", "ｐ"},
                new string[]{"Q","q", "Ｑ", "ｑ"},
                new string[]{"R","r", "Ｒ", "ｒ"},
                new string[]{"S","s", "Ｓ", "ｓ"},
                new string[]{"T","t", "Ｔ", "ｔ"},
                new string[]{"U","u", "Ｕ", "ｕ"},
                new string[]{"V","v", "Ｖ", "ｖ"},
                new string[]{"W","w", "Ｗ", "ｗ"},
                new string[]{"X","x", "Ｘ", "ｘ"},
                new string[]{"Y","y", "Ｙ", "ｙ"},
                new string[]{"Z","z", "Ｚ", "ｚ"},
                new string[]{"あ", "ア", "ｱ", "ぁ", "ァ", "ｧ"},
                new string[]{"い", "イ", "ｲ", "ぃ", "ィ", "ｨ"},
                new string[]{"う", "ウ", "ｳ", "ぅ", "ゥ", "ｩ"},
                new string[]{"え", "エ", "ｴ", "ぇ", "ェ", "ｪ"},
                new string[]{"お", "オ", "ｵ", "ぉ", "ォ", "ｫ"},
                new string[]{"か", "カ", "ｶ"},
                new string[]{"き", "キ", "ｷ"},
                new string[]{"く", "ク", "ｸ"},
                new string[]{"け", "ケ", "ｹ"},
                new string[]{"こ", "コ", "ｺ"},
                new string[]{"さ", "サ", "ｻ"},
                new string[]{"し", "シ", "ｼ"},
                new string[]{"す", "ス", "ｽ"},
                new string[]{"せ", "セ", "ｾ"},
                new string[]{"そ", "ソ", "ｿ"},
                new string[]{"た", "タ", "ﾀ"},
                new string[]{"ち", "チ", "ﾁ"},
                new string[]{"つ", "ツ", "ﾂ", "っ", "ッ", "ｯ"},
                new string[]{"て", "テ", "ﾃ"},
                new string[]{"と", "ト", "ﾄ"},
                new string[]{"な", "ナ", "ﾅ"},
                new string[]{"に", "ニ", "ﾆ"},
                new string[]{"ぬ", "ヌ", "ﾇ"},
                new string[]{"ね", "ネ", "ﾈ"},
                new string[]{"の", "ノ", "ﾉ"},
                new string[]{"は", "ハ", "ﾊ"},
                new string[]{"ひ", "ヒ", "ﾋ"},
                new string[]{"ふ", "フ", "ﾌ"},
                new string[]{"へ", "ヘ", "ﾍ"},
                new string[]{"ほ", "ホ", "ﾎ"},
                new string[]{"ま", "マ", "ﾏ"},
                new string[]{"み", "ミ", "ﾐ"},
                new string[]{"む", "ム", "ﾑ"},
                new string[]{"め", "メ", "ﾒ"},
                new string[]{"も", "モ", "ﾓ"},
                new string[]{"や", "ヤ", "ﾔ", "ゃ", "ャ", "ｬ"},
                new string[]{"ゆ", "ユ", "ﾕ", "ゅ", "ュ", "ｭ"},
                new string[]{"よ", "ヨ", "ﾖ", "ょ", "ョ", "ｮ"},
                new string[]{"ら", "ラ", "ﾗ"},
                new string[]{"り", "リ", "ﾘ"},
                new string[]{"る", "ル", "ﾙ"},
                new string[]{"れ", "レ", "ﾚ"},
                new string[]{"ろ", "ロ", "ﾛ"},
                new string[]{"わ", "ワ", "ﾜ", "ゎ", "ヮ"},
                new string[]{"を", "ヲ", "ｦ"},
                new string[]{"ん", "ン", "ﾝ"},
                new string[]{"が", "ガ", "ｶﾞ"},
                new string[]{"ぎ", "ギ", "ｷﾞ"},
                new string[]{"ぐ", "グ", "ｸﾞ"},
                new string[]{"げ", "ゲ", "ｹﾞ"},
                new string[]{"ご", "ゴ", "ｺﾞ"},
                new string[]{"ざ", "ザ", "ｻﾞ"},
                new string[]{"じ", "ジ", "ｼﾞ"},
                new string[]{"ず", "ズ", "ｽﾞ"},
                new string[]{"ぜ", "ゼ", "ｾﾞ"},
                new string[]{"ぞ", "ゾ", "ｿﾞ"},
                new string[]{"だ", "ダ", "ﾀﾞ"},
                new string[]{"ぢ", "ヂ", "ﾁﾞ"},
                new string[]{"づ", "ヅ", "ﾂﾞ"},
                new string[]{"で", "デ", "ﾃﾞ"},
                new string[]{"ど", "ド", "ﾄﾞ"},
                new string[]{"ば", "ヴァ", "う゛ぁ", "バ", "ﾊﾞ", "ｳﾞｧ", "ワ゛", "ﾜﾞ"},
                new string[]{"び", "ビ", "ﾋﾞ", "う゛ぃ", "ヴィ", "ｳﾞｨ"},
                new string[]{"ぶ", "ブ", "ﾌﾞ", "う゛", "ヴ", "ｳﾞ"},
                new string[]{"べ", "ベ", "ﾍﾞ", "う゛ぇ", "ヴェ", "ｳﾞｪ"},
                new string[]{"ぼ", "ボ", "ﾎﾞ", "う゛ぉ", "ヴォ", "ｳﾞｫ"},
                new string[]{"ぱ", "パ", "ﾊﾟ"},
                new string[]{"ぴ", "ピ", "ﾋﾟ"},
                new string[]{"ぷ", "プ", "ﾌﾟ"},
                new string[]{"ぺ", "ペ", "ﾍﾟ"},
                new string[]{"ぽ", "ポ", "ﾎﾟ"},
                new string[]{" ", "\u3000"},
                new string[]{"!", "！"},
                new string[]{"\"", "”"},
                new string[]{"#", "＃"},
                new string[]{"$", "＄"},
                new string[]{"%", "％"},
                new string[]{"&", "＆"},
                new string[]{"\'", "’"},
                new string[]{"(", "（"},
                new string[]{")", "）"},
                new string[]{"*", "＊", "×"},
                new string[]{"+", "＋"},
                new string[]{",", "，", "、"},
                new string[]{"-", "－", "～", "ー", "ｰ", "~", "―"},
                new string[]{"．", "。"},
                new string[]{"/", "／", "÷"},
                new string[]{":", "："},
                new string[]{";", "；"},
                new string[]{"<", "＜"},
                new string[]{"=", "＝"},
                new string[]{">", "＞"},
                new string[]{"?", "？"},
                new string[]{"@", "＠"},
                new string[]{"[", "［"},
                new string[]{"]", "］"},
                new string[]{"\\", "¥", "￥", "＼"},
                new string[]{"^", "＾"},
                new string[]{"_", "＿"},
                new string[]{"`", "‘"},
                new string[]{"{", "｛"},
                new string[]{"|", "｜"},
                new string[]{"}", "｝"},
                new string[]{"｢", "「"},
                new string[]{"｣", "」"},
                new string[]{"･", "・"},
                new string[]{"…", "‥", "･･･" , "・・・"},
                new string[]{"●", "○", "◎"},
                new string[]{"▲", "△", "▽", "▼","⊿"},
                new string[]{"□", "■", "◇", "◆"},
            };

        /// <summary> マルチキャラクタインデックスを管理するオブジェクト </summary>
        clsMultiCharIndex multiCharIndex = new clsMultiCharIndex();

        /// <summary>
        /// コンストラクタで初期辞書を登録する。
        /// </summary>
        public clsFuzzyCharDictionary()
        {
            // Loads the built-in groups at construction. SetDictionary reports failure through its
            // return value, which is not checked here, so a failed load leaves whatever tables
            // SetDictionary had built before its exception.
            try
            {
                //初期辞書での登録
                SetDictionary(initFuzzySearchGroupList);
            }
            catch (Exception)
            {
                //!< エラーが発生した場合は、スタックトレースを生成する
                new System.Diagnostics.StackTrace();
            }
        }

        /// <summary>
        /// デストラクタ
        /// </summary>
        ~clsFuzzyCharDictionary()
        {
            // Finalizer: drops the references to the tables and the multi-character index. It runs
            // on the finalizer thread only after the object is unreachable, so it never affects a
            // live instance.
            try 
            { 
                //!< メモリの開放を行う
                multiCharIndex = null;
                byteConvertTable = null;
                sConvertChar = null;
            }
            catch (Exception)
            {
                //!< エラーが発生した場合は、スタックトレースを生成する
                new System.Diagnostics.StackTrace();
            }
        }

        /// <summary>
        /// 辞書の登録。
        /// 文字配列を与え、辞書に格納する。
        /// </summary>
        /// <param name="sRegistFuzzySearchGroup">辞書に追加する文字配列</param>
        public bool SetDictionary(List<string[]> sRegistFuzzySearchGroup)
        {
            // Rebuilds the lookup from scratch. byteConvertTable gets one zeroed byte per UTF-16
            // code unit value from 0 to 65534, and sConvertChar gets 255 empty slots indexed by
            // group number. Group i of the list (0-based) becomes group number i + 1. Only the
            // first 253 groups are used (SEARCH_INDEX_END - SEARCH_INDEX_START), so group numbers
            // stay in 1..253 and never reach 255, the value reserved for multi-character lookups.
            // dicOriginal remembers the entry that first claimed a code unit, so it can be moved
            // into clsMultiCharIndex when a later entry starts with the same unit.
            try
            { 
                //!< 変換テーブルの新規作成
                byteConvertTable = Enumerable.Repeat((byte)SEARCH_INDEX_INIT, 65535).ToArray();

                //!< 変換先の文字配列を初期化して作成
                sConvertChar = Enumerable.Repeat("", SEARCH_INDEX_SURROGATE).ToArray();

                //!< ファジィ変換対象系の辞書にない文字
                Dictionary<ushort, string> dicOriginal = new Dictionary<ushort, string>();

                //!< ファジィ変換辞書の件数
                int nCharCount = sRegistFuzzySearchGroup.Count;

                //!< 文字配置テーブル番号が通常変換の最大値を超えた場合は、強制的に最大値に押し込む(システムダウン防止)
                if (nCharCount >= (SEARCH_INDEX_END - SEARCH_INDEX_START))
                    nCharCount = (SEARCH_INDEX_END - SEARCH_INDEX_START);

                //!< 辞書件数分のループ
                for (int index_ch = 0; index_ch < nCharCount; index_ch++)
                {
                    //!< グループ内文字数分のループ
                    for (int index_dic = 0; index_dic < sRegistFuzzySearchGroup[index_ch].Length; index_dic++)
                    {
                        //!< 有効な文字列の場合のみ処理
                        if (!string.IsNullOrEmpty(sRegistFuzzySearchGroup[index_ch][index_dic]))
                        {
                            //!< unicodeで、登録する文字列を分解し、配列に設定
                            byte[] arrayDic = System.Text.Encoding.Unicode.GetBytes(sRegistFuzzySearchGroup[index_ch][index_dic]);

                            //!< 文字列を変換
                            ushort pushKeyIndex = (ushort)(arrayDic[0] | (arrayDic[1] << 8));

                            //!< 先頭文字が未登録の場合
                            if (byteConvertTable[pushKeyIndex] == SEARCH_INDEX_INIT)
                            {
                                //!< １文字のみの場合変換テーブルに変換後のインデックスを設定
                                if (arrayDic.Length == 2)
                                {
                                    // A one-code-unit entry whose unit is still free maps straight
                                    // to its group. For example, "0" in the first group sets the
                                    // table entry for '0' to 1.
                                    byteConvertTable[pushKeyIndex] = (byte)(SEARCH_INDEX_START + index_ch);

                                    //!< 変換後を示す記号
                                    if (sConvertChar[SEARCH_INDEX_START + index_ch] == "")
                                    {
                                        // The first one-code-unit entry of a group becomes its
                                        // representative. Representatives are only ever replaced
                                        // by something strictly shorter, so each one is either
                                        // empty or exactly one code unit long.
                                        sConvertChar[SEARCH_INDEX_START + index_ch] = sRegistFuzzySearchGroup[index_ch][index_dic];
                                    }
                                    else
                                    {
                                        //!< 変換後の文字は、より短い文字を代表とする
                                        if (sConvertChar[SEARCH_INDEX_START + index_ch].Length > sRegistFuzzySearchGroup[index_ch][index_dic].Length)
                                        {
                                            // A non-empty string is never shorter than a one-unit
                                            // representative, so in practice the first one-unit
                                            // entry of the group stays the representative.
                                            sConvertChar[SEARCH_INDEX_START + index_ch] = sRegistFuzzySearchGroup[index_ch][index_dic];
                                        }
                                    }
                                }
                                else if (arrayDic.Length > 2)
                                {
                                    //!< 複数文字で構成させる場合、MultipCharIndexに自Indexを作成。
                                    //!< 下位のIndex情報がない場合は、自分のインデックスを登録
                                    multiCharIndex.AddExtendChar(pushKeyIndex, sRegistFuzzySearchGroup[index_ch][index_dic], (byte)(SEARCH_INDEX_START + index_ch));

                                    //!< 特殊文字を示す番号を格納
                                    byteConvertTable[pushKeyIndex] = SEARCH_INDEX_SURROGATE;

                                    //!< 辞書些末登録用データに追加。
                                    dicOriginal.Add(pushKeyIndex, sRegistFuzzySearchGroup[index_ch][index_dic]);
                                    // A multi-unit entry whose first code unit is still free goes
                                    // into clsMultiCharIndex with its group number and marks that
                                    // unit 255. It was already added to dicOriginal just above,
                                    // and continue skips the shared Add below, which would throw
                                    // on the duplicate key.
                                    continue;
                                }

                                //!< 辞書些末登録用データに追加。
                                dicOriginal.Add(pushKeyIndex, sRegistFuzzySearchGroup[index_ch][index_dic]);
                            }
                            else
                            {
                                //!< 新規登録の場合は、MultiIndexに登録する前に変換テーブルに自分のインデックスを作る
                                if (byteConvertTable[pushKeyIndex] != SEARCH_INDEX_SURROGATE)
                                {
                                    //!< 文字を示すインデックスレコードのキーを作成する
                                    multiCharIndex.AddExtendChar(pushKeyIndex, dicOriginal[pushKeyIndex], byteConvertTable[pushKeyIndex]);
                                }

                                //!< 変換後を示す記号
                                if (sConvertChar[SEARCH_INDEX_START + index_ch].Length > sRegistFuzzySearchGroup[index_ch][index_dic].Length)
                                {
                                    // This branch handles a first code unit that is already in
                                    // use. If the unit was still mapped to a single group, that
                                    // earlier one-unit entry is first copied into
                                    // clsMultiCharIndex under its own group, so it keeps
                                    // converting. Example: ｶ is registered alone in the か group;
                                    // when ｶﾞ (two code units) arrives in the が group, ｶ goes into
                                    // the index under か, ｶﾞ under が, and the table entry for ｶ
                                    // becomes 255. A unit already at 255 skips the copy because
                                    // its earlier entries are already in the index.
                                    sConvertChar[SEARCH_INDEX_START + index_ch] = sRegistFuzzySearchGroup[index_ch][index_dic];
                                }

                                //!< MultiCharIndex配列に文字列を追加
                                multiCharIndex.AddExtendChar(pushKeyIndex, sRegistFuzzySearchGroup[index_ch][index_dic], (byte)(SEARCH_INDEX_START + index_ch));

                                //!< テーブルに特殊文字のインデックスをセット
                                byteConvertTable[pushKeyIndex] = SEARCH_INDEX_SURROGATE;

                            }
                        }
                    }
                }

                //!< 辞書作成用文字配列を消去
                if (dicOriginal != null)
                {
                    // dicOriginal is only needed while the tables are being built.
                    dicOriginal.Clear();
                    dicOriginal = null;
                }

                // From here on, GetFuzzyString uses the newly built arrays.
                return true;
            }
            catch (Exception)
            {
                //!< エラーが発生した場合は、スタックトレースを生成する
                new System.Diagnostics.StackTrace();
                // Reached on any exception, for example a null group list or a null group inside
                // it, whose Length throws. The arrays are left partly built, so callers must act
                // on false; clsFuzzyStringManager replaces the whole dictionary in that case.
                return false;
            }
        }

        /// <summary>  ファジィ変換を行う。 </summary>
        /// <param name="sSrcString">変換元の文字列</param>
        /// <returns>ファジィ出力の文字列</returns>
        public string GetFuzzyString(string sSrcString) {
            // Converts by UTF-16 code unit. arrayBuf holds two little-endian bytes per char, so
            // bytes i*2 and i*2+1 rebuild the code unit at string index i, the same way
            // SetDictionary built its keys. Each step either copies the char, appends a group
            // representative, or asks clsMultiCharIndex for an entry starting at i. With the
            // built-in groups, "Ａｂ１" becomes "AB1". An empty string returns "", and a null string
            // throws inside the try and also returns "".
            try
            {
                //!< 返却値としてファジィ変換後の文字列
                string sConvertBuf = "";

                //!< Unicodeバイト列の取得
                byte[] arrayBuf = System.Text.Encoding.Unicode.GetBytes(sSrcString);
                //!< 文字列の最大値を超えるまでループ
                for (int i = 0; i < sSrcString.Length; ) {

                    //!< 文字列を変換
                    ushort pushKeyIndex = (ushort)(arrayBuf[i * 2] | (arrayBuf[i * 2 + 1] << 8));

                    //!< ベクトル値が入っていない場合は、そのまま文字を出力
                    if (byteConvertTable[pushKeyIndex] == SEARCH_INDEX_INIT) {
                        // Unregistered code unit: it is copied unchanged and the loop moves one
                        // char forward.
                        sConvertBuf += sSrcString.Substring(i, 1);
                        i += 1;

                        //!< ベクトル値が特殊情報でない場合は、変換文字列に置き換える
                    } else if (byteConvertTable[pushKeyIndex] != SEARCH_INDEX_SURROGATE) {
                        // A plain group number: the representative is appended and i advances by
                        // its length, which is one code unit because representatives come from
                        // one-unit entries. For example, 'ｱ' becomes 'あ'.
                        sConvertBuf += sConvertChar[byteConvertTable[pushKeyIndex]];
                        i += sConvertChar[byteConvertTable[pushKeyIndex]].Length;

                        //!< どれにも該当しないものは、特殊文字扱いにする
                    } else {
                        //!< 現在の文字列の位置から複数文字に当てはまるかをチェック
                        int nConversLength = 0;
                        // The value 255 means this unit begins indexed entries. GetConvertIndex is
                        // given the source and position i; its result is used as a group number,
                        // and nConversLength as the number of chars to consume.
                        byte nConvBuf = multiCharIndex.GetConvertIndex(pushKeyIndex, sSrcString, i, ref nConversLength);

                        // Only a number in the normal group range counts as a match; any other
                        // value, such as 0, falls through to copying one char. With the built-in
                        // groups, "ｶﾞ" becomes "が" and i moves by 2 when the index reports that
                        // two-unit entry.
                        if (nConvBuf >= SEARCH_INDEX_START && nConvBuf <= SEARCH_INDEX_END) {
                            sConvertBuf += sConvertChar[nConvBuf];
                            i += nConversLength;
                        } else {
                            // No indexed entry applied, so the char is kept as is and the loop
                            // still advances.
                            sConvertBuf += sSrcString.Substring(i, 1);
                            i += 1;
                        }
                    }
                }
                return sConvertBuf;
            }
            catch (Exception)
            {
                //!< エラーが発生した場合は、スタックトレースを生成する
                new System.Diagnostics.StackTrace();
                // Any exception yields an empty string, which callers cannot tell apart from the
                // result of converting an empty input.
                return "";
            }
        }
    }
}
