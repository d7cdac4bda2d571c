/*
 * Keeps two keyed stores for fuzzy search over separator-delimited strings. dicStringParts maps a
 * key for each distinct original piece to that piece and its fuzzy key, and dicFuzzyParts maps a
 * fuzzy key to the piece as converted by clsFuzzyCharDictionary. GetKeyList splits a value at the
 * configured separators, registers any new pieces in both stores and returns their keys.
 * SearchKeyList splits a query the same way, converts each piece and filters dicFuzzyParts piece
 * by piece, while GetOriginalString maps string keys back to text. GenerateKey derives every key
 * from length and hash, probing an extension counter on collisions.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace common
{
    /// <summary>
    /// ファジィ変換された辞書に対する統合管理機構
    /// 
    /// 任意の文字列を、ファジィ検索のための文字列に置き換える。
    /// 辞書を、区切り文字を用いて多段文字列化し、（例１／２／！／３　のように）
    /// この辞書配列の数だけ辞書登録するだけで、
    /// これをキー情報に置き換えて辞書配列のグルーピングとして一辞書としたものを、
    /// 辞書リストに複数登録する。
    /// 出力として、影響を受けるデータのグルーピングをキーリストにして返す。
    ///
    /// 利用例１（辞書登録時）
    /// ・辞書キーを取得する
    ///     GetKeyList(
    ///       登録文字列,
    ///       out 登録文字名キーリスト,
    ///       out あいまい文字キー,
    ///       out byte[] 区切り文字リスト);
    /// 登録文字列の内部テーブルを登録文字名キーリストとして取得
    /// あいまい文字は辞書リストに置き換える。登録元の文字列を登録文字名キーリストとして取得
    /// byte[]は、区切り文字リセットに使用する。
    ///
    /// ・辞書情報を設定する
    ///     RegistFuzzySearchGroup（検索対象辞書配列）
    /// 利用例２（検索時）
    ///　・検索キー情報を照会する
    ///     SearchKeyList（
    ///        検索条件列挙,
    ///        out 一致データキーリスト,
    ///        out 中間一致データキーリスト,
    ///        out 後方一致データキーリスト）
    ///　
    ///     GetOriginalString（キーリスト）　
    ///         キーリストから相当する文字列リストを返却する
    /// </summary>
    public class clsFuzzyStringManager
    {
        /// <summary>
        /// 辞書ID
        /// </summary>
        enum DICTIONARY_TYPE
        {
            /// <summary> 文字辞書 </summary>
            STRING,
            /// <summary> あいまい辞書 </summary>
            FUZZY,
        }

        /// <summary>
        /// 検索種別
        /// </summary>
        enum SEARCH_TYPE
        {
            /// <summary> 文字を含むかどうか </summary>
            CONTAINS,
            /// <summary> 文字と前方一致するかどうか </summary>
            STARTS_WITH,
            /// <summary> 文字と後方一致するかどうか </summary>
            ENDS_WITH,
            /// <summary> 文字と一致するかどうか </summary>
            EQUAL,
        }

        /// <summary>
        /// あいまい変換クラス
        /// </summary>
        clsFuzzyCharDictionary fuzzyDictionary = new clsFuzzyCharDictionary();

        /// <summary>
        /// 文字列の区切り文字列配列
        /// </summary>
        private string[] sSeparater = new string[] {};

        /// <summary>
        /// 文字列登録辞書
        /// </summary>
        Dictionary<long, clsStringParts> dicStringParts = new Dictionary<long, clsStringParts>();
        /// <summary>
        /// One registered piece: its original text and the key of its converted form in
        /// dicFuzzyParts. Several pieces share one fuzzy key when they convert to the same string,
        /// as "ｱｲ" and "あい" both do.
        /// </summary>
        class clsStringParts {
            /// <summary> キー元の文字列 </summary>
            public string sValue = "";
            /// <summary> 文字列に紐づいた、ファジィキー </summary>
            public long nFuzzyKey = 0;
        }

        /// <summary>
        /// あいまい検索用文字列登録辞書
        /// </summary>
        Dictionary<long, String> dicFuzzyParts = new Dictionary<long, string>();

        /// <summary>
        /// ワイルドカードの区切り文字を初期化
        /// </summary>
        /// <param name="sArgSeparaterList">サンプル区切り文字列</param>
        public clsFuzzyStringManager(String[] sArgSeparaterList)
        {
            // The caller's array is kept by reference. GetKeyList and SearchKeyList both split
            // with it, so registered data and queries are split by the same separators.
            try
            {
                //!< ワイルドカードの記号を取得
                sSeparater = sArgSeparaterList;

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
        ~clsFuzzyStringManager()
        {
            // Finalizer: drops the references to the separators and both stores. It only runs once
            // the object is unreachable.
            try
            {
                //!< メモリの開放を行う
                sSeparater = null;
                dicStringParts = null;
                dicFuzzyParts = null;
            }
            catch (Exception)
            {
                //!< エラーが発生した場合は、スタックトレースを生成する
                new System.Diagnostics.StackTrace();
            }
        }

        /// <summary>
        /// ファジィ検索辞書登録
        /// 辞書情報を登録することで、登録した変換文字辞書を用い、
        /// 辞書に定義された文字による全文取得が可能になる。
        /// 辞書に依存しない部分を、適当な文字（例：！）を用いて登録しておく。
        /// 登録に失敗した場合は、初期辞書に戻して false を返す。
        /// </summary>
        /// <param name="sRegistFuzzySearchGroup">文字辞書</param>
        public bool RegistFuzzySearchGroup(
            List<String[]> sRegistFuzzySearchGroup)
        {
            // Replaces the character groups used for pieces registered from now on and for
            // queries. Fuzzy strings already in dicFuzzyParts are not recomputed, and known pieces
            // keep their stored fuzzy key, so pieces registered before and after a change may
            // convert differently.
            try
            {
                //!< あいまい変換辞書に辞書情報を登録。
                if (fuzzyDictionary.SetDictionary(sRegistFuzzySearchGroup) == false)
                {
                    // A failed SetDictionary leaves its tables partly rebuilt, so a fresh instance
                    // with the built-in groups takes its place. The false result tells the caller
                    // that its own groups were not applied.
                    fuzzyDictionary = new clsFuzzyCharDictionary();
                    return false;
                }
                else
                {
                    return true;
                }
            }
            catch (Exception)
            {
                //!< エラーが発生した場合は、スタックトレースを生成する
                new System.Diagnostics.StackTrace();
                return false;
            }
        }

        /// <summary>
        /// 登録キーの取得
        /// 内部辞書情報ではなく、文字から直接登録キーを取得する
        /// </summary>
        /// <param name="sValue">変換元の文字列</param>
        /// <param name="nStringKeyList">所属する文字辞書のキー</param>
        /// <param name="nFuzzyKeyList">所属するあいまい辞書のキー</param>
        /// <param name="byteSeparaterBit">区切り文字の位置情報</param>
        /// <returns></returns>
        public bool GetKeyList(
            string sValue, 
            out List<long> nStringKeyList, 
            out List<long> nFuzzyKeyList,
            out byte[] byteSeparaterBit)
        {
            // The outputs are set before the try, so a failure returns empty or partly filled
            // lists rather than unassigned ones. byteSeparaterBit is overwritten by the split.
            nStringKeyList = new List<long>();
            nFuzzyKeyList = new List<long>();
            byteSeparaterBit = new byte[]{};

            try
            {
                //!< 区切り文字判定を行いながら、文字列を分解し、結果をリストで返す
                String[] sSrcWordList = clsSplitWithSeparater.SplitWithSeparater(sValue, sSeparater, out byteSeparaterBit);

                // Each piece gets a STRING key. GenerateKey returns the existing key when the same
                // text is already stored, so ContainsKey below is true exactly for pieces seen
                // before, and those reuse their stored fuzzy key. Both lists come back parallel,
                // with one entry per piece in order.
                for (int i = 0; i < sSrcWordList.Length; i++)
                {
                    //!< 文字のハッシュコードをキーにする
                    long nAimaiKey = GenerateKey(sSrcWordList[i], DICTIONARY_TYPE.STRING);

                    //!< 戻り値に、文字辞書のキーリストを登録します。
                    nStringKeyList.Add(nAimaiKey);

                    //!< 文字辞書が作成されているか
                    if (dicStringParts.ContainsKey(nAimaiKey))
                    {
                        //!< ファジィ辞書のキーを取得
                        nFuzzyKeyList.Add(dicStringParts[nAimaiKey].nFuzzyKey);
                    }
                    else
                    {
                        //!< 文字辞書に文字が登録されていなければ、ここで、元の文字とあいまい文字を採番登録しておく。
                        //!< （辞書の整合性は登録前に行われる。重複文字はキー作成時に避けて登録する。）

                        //!< あいまい変換された文字を取得します。
                        string sConvertWord = fuzzyDictionary.GetFuzzyString(sSrcWordList[i]);

                        //!< あいまい変換された文字からファジィキーを作成する
                        long nFuzzyKey = GenerateKey(sConvertWord, DICTIONARY_TYPE.FUZZY);
                        // Different pieces can convert to the same fuzzy string ("ｶﾅ" and "かな"
                        // both become "かな"). In that case GenerateKey returns the existing key, so
                        // this store only gains an entry for a new fuzzy string.
                        if (dicFuzzyParts.ContainsKey(nFuzzyKey) == false)
                            dicFuzzyParts.Add(nFuzzyKey, sConvertWord);

                        //!< キー情報と登録された文字をまとめた内部情報クラスを生成
                        clsStringParts clsParts = new clsStringParts();
                        // The original piece is stored, not the converted one, so that
                        // GetOriginalString can reproduce it.
                        clsParts.sValue = sSrcWordList[i];
                        clsParts.nFuzzyKey = nFuzzyKey;

                        //!< 文字と紐づけされた内部情報を作成
                        dicStringParts.Add(nAimaiKey, clsParts);
                    }
                }
                sSrcWordList = null;
                // True means every piece now has a key in both stores.
                return true;
            }
            catch (Exception)
            {
                //!< エラーが発生した場合は、スタックトレースを生成する
                new System.Diagnostics.StackTrace();
                // On exception, the lists hold only the pieces handled before the failure.
                return false;
            }
        }

        /// <summary>
        /// キーに一致する原稿の文字列を返す
        /// 辞書登録されていない文字については、スルーされて空文字で返す
        /// 辞書が改変されると、元に戻すことができないので、注意する
        /// </summary>
        /// <param name="nKeyList">文字キーリスト</param>
        /// <returns></returns>
        public string GetOriginalString(List<long> nKeyList)
        {
            // Concatenates the stored original pieces in key order. Separators are not stored, so
            // with "/" as the separator the keys from "ab/cd" give back "abcd", and keys missing
            // from dicStringParts add nothing.
            try
            {
                string sOrgString = "";
                foreach (long nKey in nKeyList)
                {
                    if(dicStringParts.ContainsKey(nKey))
                        sOrgString += dicStringParts[nKey].sValue;
                }
                return sOrgString;
            }
            catch (Exception)
            {
                //!< エラーが発生した場合は、スタックトレースを生成する
                new System.Diagnostics.StackTrace();
                // Returned on exception, for example when the key list is null.
                return "";
            }
        }

        /// <summary>
        /// 区切り文字で分解した検索文字列を、あいまい文字列の辞書から検索し、
        /// 一致したデータのキーを返す。
        /// </summary>
        /// <param name="sSearchWord">変換前の検索対象文字列</param>
        public int SearchKeyList(string sSearchWord, 
            out List<long> nKeyList, 
            out List<long> nMiddleKeyList, 
            out List<long> nEndKeyList)
        {
            // The outputs start null and stay null when the query has no pieces or when any piece
            // matches nothing.
            nKeyList = null;
            nMiddleKeyList = null;
            nEndKeyList = null;

            try
            {
                // Separators are removed and empty pieces dropped, so with "/" as the separator,
                // "/abc/" gives the single piece "abc".
                string[] sSearchWordList = sSearchWord.Split(sSeparater, StringSplitOptions.RemoveEmptyEntries);

                //!< 分解した文字列がなければ、未定義を返す。
                if (sSearchWordList.Length == 0)
                    return 0;

                //!< 分解した文字列に対しての検索方法を定義する配列
                SEARCH_TYPE[] searchList = new SEARCH_TYPE[sSearchWordList.Length];
                // searchList holds the match mode of each slot, and searchPosList holds the piece
                // that slot refers to.
                int[] searchPosList = new int[sSearchWordList.Length];

                //!< 文字列が1つのみの場合は、前方・中間・後方一致になるため、
                //!< 代表的なものとして含まれているかを判定する。
                if (sSearchWordList.Length == 1) {

                    searchPosList[0] = 0;
                    //!< 対象が文字全体と同じ場合は、含むかどうかを判定する
                    if (sSearchWord == sSearchWordList[0]) {
                        // The query contains no separator at all, so the single piece may appear
                        // anywhere in a stored fuzzy string.
                        searchList[0] = SEARCH_TYPE.CONTAINS;
                    } else {
                        //!< 対象の区切り文字なしの情報から、前後の区切りのみだったら
                        byte[] byteSeparaterPos;
                        // Otherwise the query's separator flags choose the mode: flags 0 and 2
                        // both set give CONTAINS, flag 0 alone gives STARTS_WITH, and anything
                        // else gives ENDS_WITH.
                        clsSplitWithSeparater.SplitWithSeparater(sSearchWord, sSeparater, out byteSeparaterPos);
                        if (clsBitFlag.GetIndexFlag(0, byteSeparaterPos)
                            && clsBitFlag.GetIndexFlag(2, byteSeparaterPos)) {

                            searchList[0] = SEARCH_TYPE.CONTAINS;
                        } else if (clsBitFlag.GetIndexFlag(0, byteSeparaterPos)) {
                            searchList[0] = SEARCH_TYPE.STARTS_WITH;
                        } else { 
                            searchList[0] = SEARCH_TYPE.ENDS_WITH;
                        }
                    }

                } else {
                    // With several pieces, the first is ENDS_WITH when the query begins with it
                    // and EQUAL when a separator comes before it. With "/" as the separator,
                    // "abc/def" makes "abc" ENDS_WITH and "def" STARTS_WITH, while "/abc/def/"
                    // makes both EQUAL.
                    searchPosList[0] = 0;
                    searchList[0] = SEARCH_TYPE.ENDS_WITH;
                    if (!sSearchWord.StartsWith(sSearchWordList[0])) searchList[0] = SEARCH_TYPE.EQUAL;

                    // Middle pieces are recorded as EQUAL. Their modes are written from slot 1
                    // upward, and their positions are stored alongside.
                    if (sSearchWordList.Length > 2) {
                        //!< 中間の語句は含む
                        int nSPos = 1;
                        // Each middle piece must equal a stored fuzzy string, so slot i gets mode
                        // EQUAL and position i.
                        for (int i = 1; i < sSearchWordList.Length - 1; i++)
                        {
                            searchList[nSPos] = SEARCH_TYPE.EQUAL;
                            searchPosList[nSPos] = i;
                            nSPos++;
                        }

                    }

                    // The last piece is STARTS_WITH when the query ends with it and EQUAL
                    // otherwise.
                    searchPosList[sSearchWordList.Length - 1] = sSearchWordList.Length - 1;
                    searchList[sSearchWordList.Length - 1] = SEARCH_TYPE.STARTS_WITH;
                    if (!sSearchWord.EndsWith(sSearchWordList[sSearchWordList.Length - 1])) searchList[sSearchWordList.Length - 1] = SEARCH_TYPE.EQUAL;
                }

                // Pieces are converted with the current dictionary, so the query "ｱｲ" and a stored
                // "あい" meet as "あい".
                for (int i = 0; i < sSearchWordList.Length; i++)
                    sSearchWordList[i] = fuzzyDictionary.GetFuzzyString(sSearchWordList[i]);

                // Each piece filters the full dicFuzzyParts on its own; the matches of different
                // pieces are not intersected.
                for (int i = 0; i < sSearchWordList.Length; i++) {
                    //!< 対象となったキーをリストに登録してから探しに行く
                    var listT = from p in dicFuzzyParts select p;

                    // Every slot holds its own index (0, the middle indices, then the last), so
                    // this reads the mode and converted text of piece i.
                    switch (searchList[searchPosList[i]])
                    {
                        case SEARCH_TYPE.CONTAINS:
                            //!< 検索ワード文字を含んでいるかのデータを抽出。
                            listT = from p in listT where p.Value.Contains(sSearchWordList[searchPosList[i]]) select p;
                            break;

                        case SEARCH_TYPE.EQUAL:
                            //!< 検索ワードと全く一緒のデータを抽出。
                            listT = from p in listT where p.Value.Equals(sSearchWordList[searchPosList[i]]) select p;
                            break;

                        case SEARCH_TYPE.STARTS_WITH:
                            //!< 検索ワードから始まるデータを抽出。
                            listT = from p in listT where p.Value.StartsWith(sSearchWordList[searchPosList[i]]) select p;
                            break;

                        case SEARCH_TYPE.ENDS_WITH:
                            //!< 検索ワードで終わるデータを抽出。
                            listT = from p in listT where p.Value.EndsWith(sSearchWordList[searchPosList[i]]) select p;
                            break;
                    }
                    List<long> temp = null;

                    //!< 検索結果で出ていた文字のキーリストを作る
                    var listT2 = from p in listT select p.Key;

                    //!< 該当するものがない場合は、
                    //!< 検索しているリストを空にして行う(見つからなかったことにする)
                    int nMatchCount = 0;
                    // A LINQ query is never null, so this branch always runs.
                    if (null != listT2)
                    {
                        // All matches of the first piece go to nKeyList. With a single piece this
                        // branch takes it, so nEndKeyList stays null.
                        if (searchPosList[i] == 0)
                        {
                            //!< 見つかったキー一覧を返却リストに登録
                            temp = listT2.ToList();
                            nKeyList = temp.ToList();
                            nMatchCount = nKeyList.Count(); 
                        }
                        else if(searchPosList[i] == sSearchWordList.Length - 1)
                        {
                            //!< 見つかったキー一覧を返却リストに登録
                            temp = listT2.ToList();
                            // All matches of the last piece go to nEndKeyList.
                            nEndKeyList = temp.ToList();
                            nMatchCount = nEndKeyList.Count(); 
                        }
                        else
                        {

                            //!< 歯抜けの時はそのうしろの検索値を
                            temp = listT2.ToList();
                            // A middle piece contributes only its first match, in the enumeration
                            // order of dicFuzzyParts, so nMiddleKeyList gets one key per middle
                            // piece.
                            if (temp.Count() > 0) {
                                if (nMiddleKeyList == null)
                                    nMiddleKeyList = new List<long>();
                                nMiddleKeyList.Add(temp[0]);
                                nMatchCount = 1;
                            }
                        }
                    }
                    // Any piece with no match ends the search with all outputs null and a result
                    // of 0.
                    if (nMatchCount <= 0) {
                        nKeyList = null;
                        nMiddleKeyList = null;
                        nEndKeyList = null;
                        return 0;
                    }
                }

                //!< 一致したキーの件数を返す
                return nKeyList.Count;
            }
            catch (Exception)
            {
                //!< エラーが発生した場合は、スタックトレースを生成する
                new System.Diagnostics.StackTrace();
                // On exception, for example a null query, the result is -1. Otherwise it is the
                // number of first-piece matches, and all returned keys are dicFuzzyParts keys,
                // like those in GetKeyList's nFuzzyKeyList.
                return -1;
            }
        }

        /// <summary>
        /// 文字列キーを生成する。
        /// 文字列の長さ、ハッシュコード、拡張番号を用いて一意にする。
        /// 同じキーで別の文字列がすでに存在した場合は、拡張番号をインクリメントする。
        /// </summary>
        /// <param name="sValue">キーにしたい文字型</param>
        /// <returns>生成した文字キー</returns>
        private long GenerateKey(string sValue, DICTIONARY_TYPE dictionaryType)
        {
            // Probes keys for a string in the store chosen by dictionaryType. It returns the key
            // that already holds an equal string, or the first free key, trying extensions 0, 1, 2
            // and so on while occupied keys hold other strings. Nothing is inserted here; the
            // callers add the entry.
            try
            {
                long nKey = 0;
                // string.GetHashCode is randomized per process on .NET Core and later, so on those
                // runtimes keys are only comparable within one run.
                int nHash = sValue.GetHashCode();
                UInt16 nExtend = 0;
                while (true)
                {
                    // Layout: the length sits in bits 48 and up, the 32 hash bits in bits 16-47
                    // and the extension in bits 0-15. nHash & 0x80000000 is computed as a long,
                    // and cast back to int it is either 0 or the sign bit, so the OR leaves nHash
                    // unchanged and the uint cast keeps all 32 bits without sign extension.
                    // Example: length 3, hash -1 and extension 0 give 0x0003FFFFFFFF0000.
                    nKey = (((long)sValue.Length) << 48)
                        | (((long)(uint)(nHash | (int)(nHash & 0x80000000))) << 16)
                        | nExtend;

                    //!< 文字の辞書に作成されているかを先に判定し、
                    //!< あとはあいまい文字列の辞書を見に行く
                    if (dictionaryType == DICTIONARY_TYPE.STRING)
                    { 
                        // A free slot ends the loop and is returned as the new key.
                        if (dicStringParts.ContainsKey(nKey) == false) break;

                        //!< 同じハッシュコードの文字列が識別できる状態であればよい。
                        if (dicStringParts[nKey].sValue.Equals(sValue))
                        {
                            return nKey;
                        }
                        // Same key but a different string means a hash collision, so the next
                        // extension is tried.
                        nExtend++;
                    }
                    else
                    {
                        if (dicFuzzyParts.ContainsKey(nKey) == false) break;

                        //!< 同じハッシュコードの文字列が識別できる状態であればよい。
                        if (dicFuzzyParts[nKey].Equals(sValue))
                        {
                            return nKey;
                        }
                        nExtend++;
                    }
                }
                return nKey;
            }
            catch (Exception)
            {
                //!< エラーが発生した場合は、スタックトレースを生成する
                new System.Diagnostics.StackTrace();
                // Returned on exception, for example when sValue is null.
                return 0;
            }
        }
    }
}
