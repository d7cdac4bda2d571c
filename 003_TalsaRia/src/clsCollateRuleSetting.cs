/*
 * Builds the default fuzzy-search character groups: each inner array of INIT_FUZZY_GROUP_LIST
 * lists strings meant to be treated as equivalent, such as ASCII, full-width and half-width forms.
 * GetInitCollateRuleSetting hands that static jagged array to GetFuzzyDictionaryList, which copies
 * it into a new List<List<string>>. The copy drops null or empty rows and null or empty entries,
 * and it logs the resulting counts. Every shown path returns a list rather than null: null input,
 * empty input and exceptions all yield an empty list.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Runtime;
using System.Security.Cryptography;
using System.Net.Sockets;

using common;

/**
 * @file   照合規則共通クラスのXXXクラス
 *
 * @date   2019/3/26  初版
 * 
 * @version  KodamaSearch 0.0.4
 *
 */
namespace TalsaRia
{
	/// <summary>
	/// 照合規則 設定
	/// </summary>
	[Serializable]
	public class clsCollateRuleSetting {
	#region "定数"
		// 照合規則定義ファイル名
		public const string FUZZY_DICTIONARY_FILENAME = "MatchRuleDictionary.xml";
		// 変換先削除コード 最小値
		public const ushort MIN_CONV_CODE = 0xE000;
		// 変換先削除コード 最大値
		public const ushort MAX_CONV_CODE = 63743;
		// 変換先削除コード 開始値の初期値
		public const ushort DEFAULT_START_CONV_CODE = 62208;
		// あいまい検索文字定義 グループ配列リスト値個数上限
		public const int FUZZY_GROUP_VALUE_MAX_COUNT = 254;
	#endregion


	#region "メソッド"
		/// <summary>
		/// 照合規則設定 設定値取得
		/// </summary>
		/// <returns>置換グループリスト</returns>
		public static System.Collections.Generic.List<System.Collections.Generic.List<string>> GetInitCollateRuleSetting() {
			// Each call builds new List objects from the static array, so a caller may add to or
			// remove from the returned lists without changing INIT_FUZZY_GROUP_LIST itself.
			// Calling it repeatedly yields equal but separate results.
			return GetFuzzyDictionaryList(INIT_FUZZY_GROUP_LIST);
		}
		/// <summary>
		/// あいまい検索文字辞書リストの取得
		/// </summary>
		/// <param name="arrayFuzzyDictionary">変換前のあいまい検索文字辞書リスト</param>
		/// <returns>あいまい検索文字辞書リスト</returns>
		private static System.Collections.Generic.List<System.Collections.Generic.List<string>> GetFuzzyDictionaryList(string[][] arrayFuzzyDictionary) {
			// ローカル変数宣言 ***************************************
			int intItemCnt;					// 登録アイテム数
			// ********************************************************
			try {
				// あいまい検索文字辞書のチェック
				if (arrayFuzzyDictionary == null) {
					// A null array is reported at INFORMATION level, not as an error. The method
					// still returns a usable empty list, so callers can iterate the result without
					// a null check.
					clsLogger.WriteLog(LogLevel.INFORMATION, "あいまい検索文字辞書リスト取得 : 変換前あいまい検索文字辞書配列 未登録");
					return new List<List<string>>();
				} else if (arrayFuzzyDictionary.Length == 0) {
					// A zero-length array is handled like null but with its own log message, so
					// the log shows which of the two cases occurred.
					clsLogger.WriteLog(LogLevel.INFORMATION, "あいまい検索文字辞書リスト取得 : 変換前あいまい検索文字辞書配列 0件");
					return new List<List<string>>();
				}
				// 登録アイテム数の初期化
				intItemCnt = 0;
				// リスト配列の変換
				List<List<string>> lstFuzzyDictionary = new List<List<string>>();
				// Rows are copied in input order, but rows that are null or zero-length are
				// skipped. A group's index in the output can therefore be lower than its index in
				// the input. For example, the input {{"a","b"}, null, {"", null}, {"c"}} yields
				// {{"a","b"}, {"c"}}: the null row is skipped and the all-empty row produces
				// nothing. intItemCnt ends at 3.
				for (int intCnt = 0; intCnt < arrayFuzzyDictionary.Length; intCnt++) {
					// アイテム配列のチェック
					if ((arrayFuzzyDictionary[intCnt] != null) && (arrayFuzzyDictionary[intCnt].Length != 0)) {
						// アイテム格納用リストの作成
						List<string> lstDictionaryRecord = new List<string>();
						// Within a row, null and empty strings are dropped, while all other
						// entries are kept as given. Duplicates are not removed, and no length
						// limit is applied, so a multi-character entry stays one item. The
						// emptiness check after this loop stops a row made only of null or empty
						// strings from adding an empty group.
						for (int intCnt2 = 0; intCnt2 < arrayFuzzyDictionary[intCnt].Length; intCnt2++) {
							// アイテム値のチェック
							if (!string.IsNullOrEmpty(arrayFuzzyDictionary[intCnt][intCnt2])) {
								// アイテムの追加
								lstDictionaryRecord.Add(arrayFuzzyDictionary[intCnt][intCnt2]);
								// 登録アイテム数のカウント
								intItemCnt += 1;
							}
						}
						// アイテム値のチェック
						if (lstDictionaryRecord.Count > 0) {
							// 格納リストの取得に成功
							lstFuzzyDictionary.Add(lstDictionaryRecord);
						}
					}
				}
				// The log line gives two figures. The first is the number of groups kept. The
				// second is intItemCnt, the total number of strings across all kept groups. With
				// the example above, the figures are 2 and 3.
				clsLogger.WriteLog(LogLevel.INFORMATION, "あいまい検索文字辞書リスト取得 : " + lstFuzzyDictionary.Count + "件（リスト値" + intItemCnt + "件）");
				// The returned list holds the same string instances as the source array. Strings
				// are immutable, so sharing them does not couple the result to the static table.
				return lstFuzzyDictionary;
			} catch (Exception ex) {
				// This trace is taken at the catch site. It shows how this method was reached,
				// which complements the exception's own trace inside ex.ToString().
				System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();
				// The message joins TargetSite, the full exception text and the captured call
				// stack into one ERROR entry.
				clsLogger.WriteLog(LogLevel.ERROR, "例外エラー : " + ex.TargetSite + " : " + ex.ToString() + Environment.NewLine + st.ToString());
				// On failure, an empty list is returned instead of rethrowing. Callers therefore
				// cannot tell a failure apart from empty input by the result alone; only the ERROR
				// log entry shows that an exception happened.
				return new List<List<string>>();
			}
		}
	#endregion

	#region "定数値"
		// 初期登録用あいまい検索文字定義値
		private static string[][] INIT_FUZZY_GROUP_LIST = new string[][]
		{
	new string[]{" ", "　"},
	new string[]{"!", "！"},
	new string[]{"\"", "”"},
	new string[]{"#", "＃"},
	new string[]{"$", "＄"},
	new string[]{"%", "％"},
	new string[]{"&", "＆"},
	new string[]{"'", "’"},
	new string[]{"(", "（"},
	new string[]{")", "）"},
	new string[]{"*", "＊", "×"},
	new string[]{"+", "＋"},
	new string[]{",", "，", "、"},
	new string[]{"-", "－", "～", "ー", "ｰ", "~", "―"},
	new string[]{".", "．", "。"},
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
	new string[]{"0", "０", "〇"},
	new string[]{"1", "１", "一", "壱", "Ⅰ", "ⅰ", "①"},
	new string[]{"2", "２", "二", "弐", "Ⅱ", "ⅱ", "②"},
	new string[]{"3", "３", "三", "参", "Ⅲ", "ⅲ", "③"},
	new string[]{"4", "４", "四", "Ⅳ", "ⅳ", "④"},
	new string[]{"5", "５", "五", "Ⅴ", "ⅴ", "⑤"},
	new string[]{"6", "６", "六", "Ⅵ", "ⅵ", "⑥"},
	new string[]{"7", "７", "七", "Ⅶ", "ⅶ", "⑦"},
	new string[]{"8", "８", "八", "Ⅷ", "ⅷ", "⑧"},
	new string[]{"9", "９", "九", "Ⅸ", "ⅸ", "⑨"},
	new string[]{"A", "a", "Ａ", "ａ"},
	new string[]{"B", "b", "Ｂ", "ｂ"},
	new string[]{"C", "c", "Ｃ", "ｃ"},
	new string[]{"D", "d", "Ｄ", "ｄ"},
	new string[]{"E", "e", "Ｅ", "ｅ"},
	new string[]{"F", "f", "Ｆ", "ｆ"},
	new string[]{"G", "g", "Ｇ", "ｇ"},
	new string[]{"H", "h", "Ｈ", "ｈ"},
	new string[]{"I", "i", "Ｉ", "ｉ"},
	new string[]{"J", "j", "Ｊ", "ｊ"},
	new string[]{"K", "k", "Ｋ", "ｋ"},
	new string[]{"L", "l", "Ｌ", "ｌ"},
	new string[]{"M", "m", "Ｍ", "ｍ"},
	new string[]{"N", "n", "Ｎ", "ｎ"},
	new string[]{"O", "o", "Ｏ", "ｏ"},
	new string[]{"P", "p", "Ｐ", "ｐ"},
	new string[]{"Q", "q", "Ｑ", "ｑ"},
	new string[]{"R", "r", "Ｒ", "ｒ"},
	new string[]{"S", "s", "Ｓ", "ｓ"},
	new string[]{"T", "t", "Ｔ", "ｔ"},
	new string[]{"U", "u", "Ｕ", "ｕ"},
	new string[]{"V", "v", "Ｖ", "ｖ"},
	new string[]{"W", "w", "Ｗ", "ｗ"},
	new string[]{"X", "x", "Ｘ", "ｘ"},
	new string[]{"Y", "y", "Ｙ", "ｙ"},
	new string[]{"Z", "z", "Ｚ", "ｚ"},
	new string[]{"あ", "ア", "ｱ", "ぁ", "ァ", "ｧ"},
	new string[]{"い", "イ", "ｲ", "ぃ", "ィ", "ｨ"},
	new string[]{"う", "ウ", "ｳ", "ぅ", "ゥ", "ｩ"},
	new string[]{"え", "エ", "ｴ", "ぇ", "ェ", "ｪ", "ゑ", "ヱ"},
	new string[]{"お", "オ", "ｵ", "ぉ", "ォ", "ｫ"},
	new string[]{"か", "カ", "ｶ"},
	new string[]{"が", "か゛", "ガ", "カ゛", "ｶﾞ"},
	new string[]{"き", "キ", "ｷ"},
	new string[]{"ぎ", "き゛", "ギ", "キ゛", "ｷﾞ"},
	new string[]{"く", "ク", "ｸ"},
	new string[]{"ぐ", "く゛", "グ", "ク゛", "ｸﾞ"},
	new string[]{"け", "ケ", "ｹ"},
	new string[]{"げ", "け゛", "ゲ", "ケ゛", "ｹﾞ"},
	new string[]{"こ", "コ", "ｺ"},
	new string[]{"ご", "こ゛", "ゴ", "コ゛", "ｺﾞ"},
	new string[]{"さ", "サ", "ｻ"},
	new string[]{"ざ", "さ゛", "ザ", "サ゛", "ｻﾞ"},
	new string[]{"し", "シ", "ｼ"},
	new string[]{"じ", "し゛", "ジ", "シ゛", "ｼﾞ"},
	new string[]{"す", "ス", "ｽ"},
	new string[]{"ず", "す゛", "ズ", "ス゛", "ｽﾞ"},
	new string[]{"せ", "セ", "ｾ"},
	new string[]{"ぜ", "せ゛", "ゼ", "セ゛", "ｾﾞ"},
	new string[]{"そ", "ソ", "ｿ"},
	new string[]{"ぞ", "そ゛", "ゾ", "ソ゛", "ｿﾞ"},
	new string[]{"た", "タ", "ﾀ"},
	new string[]{"だ", "た゛", "ダ", "タ゛", "ﾀﾞ"},
	new string[]{"ち", "チ", "ﾁ"},
	new string[]{"ぢ", "ち゛", "ヂ", "チ゛", "ﾁﾞ"},
	new string[]{"つ", "ツ", "ﾂ", "っ", "ッ", "ｯ"},
	new string[]{"づ", "つ゛", "ヅ", "ツ゛", "ﾂﾞ"},
	new string[]{"て", "テ", "ﾃ"},
	new string[]{"で", "て゛", "デ", "テ゛", "ﾃﾞ"},
	new string[]{"と", "ト", "ﾄ"},
	new string[]{"ど", "と゛", "ド", "ト゛", "ﾄﾞ"},
	new string[]{"な", "ナ", "ﾅ"},
	new string[]{"に", "ニ", "ﾆ"},
	new string[]{"ぬ", "ヌ", "ﾇ"},
	new string[]{"ね", "ネ", "ﾈ"},
	new string[]{"の", "ノ", "ﾉ"},
	new string[]{"は", "ハ", "ﾊ"},
	new string[]{"ば", "は゛", "バ", "ハ゛", "ﾊﾞ","ゔぁ","う゛ぁ","ヴァ","ウ゛ァ","ｳﾞｧ","ヷァ","ワ゛ァ","ﾜﾞｧ"},
	new string[]{"ぱ", "は゜", "パ", "ハ゜", "ﾊﾟ"},
	new string[]{"ひ", "ヒ", "ﾋ"},
	new string[]{"び", "ひ゛", "ビ", "ヒ゛", "ﾋﾞ","ゔぃ","う゛ぃ","ヴィ","ウ゛ィ","ｳﾞｨ","ヷィ","ワ゛ィ","ﾜﾞｨ"},
	new string[]{"ぴ", "ひ゜", "ピ", "ヒ゜", "ﾋﾟ"},
	new string[]{"ふ", "フ", "ﾌ"},
	new string[]{"ぶ", "ふ゛", "ブ", "フ゛", "ﾌﾞ","ゔ","う゛","ヴ","ウ゛","ｳﾞ","ヷ","ワ゛","ﾜﾞ"},
	new string[]{"ぷ", "ふ゜", "プ", "フ゜", "ﾌﾟ"},
	new string[]{"へ", "ヘ", "ﾍ"},
	new string[]{"べ", "へ゛", "ベ", "ヘ゛", "ﾍﾞ","ゔぇ","う゛ぇ","ヴェ","ウ゛ェ","ｳﾞｪ","ヷェ","ワ゛ェ","ﾜﾞｪ"},
	new string[]{"ぺ", "へ゜", "ペ", "ヘ゜", "ﾍﾟ"},
	new string[]{"ほ", "ホ", "ﾎ"},
	new string[]{"ぼ", "ほ゛", "ボ", "ホ゛", "ﾎﾞ","ゔぉ","う゛ぉ","ヴォ","ウ゛ォ","ｳﾞｫ","ヷォ","ワ゛ォ","ﾜﾞｫ","ヺ"},
	new string[]{"ま", "マ", "ﾏ"},
	new string[]{"ぽ", "ほ゜", "ポ", "ホ゜", "ﾎﾟ"},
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
	new string[]{"｢", "「"},
	new string[]{"｣", "」"},
	new string[]{"･", "・"},
	new string[]{"…", "‥", "･･･", "・・・"},
	new string[]{"●", "○", "◎"},
	new string[]{"▲", "△", "▽", "▼", "⊿"},
	new string[]{"□", "■", "◇", "◆"},
		};
	#endregion
	}


}
