using System.Runtime.InteropServices;

using common;
using TorriLia;


/**
 * @file   MTF読み取りライブラリ
 *
 * @date   2024/10/5  初版
 *
 * @version  0.0.4
 */
namespace TalsaRia
{
	/// <summary>
	/// Holds only layout constants: byte offsets into NTFS file records and change-journal entries,
	/// plus flag values, so raw disk buffers can be read by position. Offsets in MFT_RECORD_POS
	/// count from different bases, either the record start or the current attribute header, so
	/// check which base a member uses before adding them together.
	/// </summary>
	public partial class clsMftControl
	{
		// MFT解析定数値
		public enum MFT_RECORD_POS
		{
			/// <summary> レコードヘッダ(開始2バイト)※1/ </summary>
			HEADER1 = 0,
			/// <summary> レコードヘッダ(2バイト)※1 </summary>
			HEADER2 = 1,
			/// <summary> レコードヘッダ(2バイト)※1 </summary>
			HEADER3 = 2,
			/// <summary> レコードヘッダ(2バイト)※1 </summary>
			HEADER4 = 3,
			/// <summary> 更新シーケンス オフセット(usn[2bytes] 以下usn毎に[2bytes])※1 </summary>
			UPDATE_SEQ_OFFSET = 4,
			/// <summary> 最初の属性のオフセット(2バイト)※2 </summary>
			ATTRIBUTE_START_OFFSET = 20,
			/// <summary> レコードのタイプ(2バイト)※2 </summary>
			FILE_TYPE_OFFSET = 22,
			/// <summary> レコードのサイズ(2バイト)※2 </summary>         
			MFT_RECORD_NO_POS = 44,
			/// <summary> 更新シーケンス値(usn値 [2bytes])※1 </summary>
			UPDATE_SEQ_VALUE_OFFSET = 0x1FE,//最後の2バイト。
			/** 属性Offset値を加算したところに書いてある値 */
			/// <summary> 属性の大きさ格納場所 （属性先頭から4バイト目）</summary>
			ATTRIBUTE_DATA_LENGTH_POS = 4,
			/// <summary> 常駐属性の内容の長さの格納場所（属性先頭から16バイト目）（値必要なし）</summary>
			ATTRIBUTE_RESIDENT_LEN = 24,
			/// <summary> 非常駐属性判定格納場所. （属性先頭から8バイト目）</summary>
			ATTRIBUTE_NONRESIDENT = 8,
			/// <summary> 非常駐属性の属性先頭からDataRun配列の開始位置までの長さを格納している場所</summary>
			ATTRIBUTE_DATA_RUN_LIST_POS = 10,
			/// <summary> 標準属性(0x10)のファイル属性フラグの格納場所(属性先頭から56バイト目)（値不明）</summary>
			ATTRIBUTE_FILEATTRIBUTE_POS = 56,
			/// <summary> ファイル名属性の属性先頭からファイル名までの長さ(72)※3（値不明）</summary> 
			ATTRIBUTE_FILENAME_LEN = 72,

			/// <summary> <b>非常駐型</b>：属性ヘッダからの、属性の内容の長さ（バイト単位）を格納している場所の値。</summary>
			ATTRIBUTE_DATA_SIZE_POS = 48,
			/// <summary>ファイル名長格納場所 （属性先頭から64バイト目）</summary>
			ATTRIBUTE_FILENAME_LEN_POS = 64,
			/// <summary>ファイル名種類格納場所 （属性先頭から65バイト目）</summary>
			ATTRIBUTE_FILENAME_TYPE_POS = 65,
			/// <summary>ファイル名格納場所 （属性先頭から66バイト目）</summary>
			ATTRIBUTE_FILENAME_NAME_POS = 66,

			/// <summary> 
			/// <para>Start Attributがずれていなければ、ファイルサイズの値の設定場所を算出に必要</para>
			/// <para>Attribute開始位置8+ここの値*8byte + Attribut開始位置48byte</para></summary>
			ATTRIBUTE_SIZE_LOW = 8,
			/// <summary>
			/// <para>Attribute開始位置8+ここの値*8byte + Attribut開始位置48byte</para>
			/// <para>Start Attributがずれていなければ、ファイルサイズの値の設定場所を算出に必要</para>
			/// </summary>
			ATTRIBUTE_SIZE_HIGH = 9,
			/// <summary> 下記参照 ATTRIBUTE_SIZE_LOW_INTをbyteをintに変換</summary>
			ATTRIBUTE_SIZE_LOW_INT = 16,
			/// <summary> 下記参照　ATTRIBUTE_SIZE_HIGH_LONGをbyteをlongに変換</summary>
			ATTRIBUTE_SIZE_HIGH_LONG = 48,
			/// <summary> Attribute開始位置56からの相対位置0-7 createTime</summary>
			ATTRIBUTE_CREATETIME_POS = 0,
			/// <summary> Attribute開始位置56からの相対位置8-16 updateTime</summary>
			ATTRIBUTE_UPDATETIME_POS = 8,
			/// <summary> Attribute開始位置56からの相対位置32 属性  fileattribute </summary>
			ATTRIBUTE_STD_FILEATTRIBUTE_POS = 32,
			/* Indexレコード(MFTファイルに登録されているディレクトリ情報のレコード）に初期登録されている属性データ（32バイト）後の位置 */
			/* 通常の長さ0x10(16Byte)+0x38(56Byte)+0x41(65Byte)+0x42(66Byte) */
			INDEX_ROOT_DATALEN_POS = 8,
		};
		/// <summary> MFTレコードのタイプ名称 </summary>
		public enum MFT_RECORD_TYPE : byte
		{
			/// <summary>
			/// These values are single bits so they can be ORed together; one record can be, for
			/// example, FILE plus HARDLINK plus MULTI_CHAR (2|4|0x20 = 0x26). NONE (0) has no bit,
			/// so test it with equality and not with a mask.
			/// </summary>
			NONE = 0,	// MFTなし
			FOLDER = 1,     // ディレクトリ
			FILE = 2,       // ファイル
			HARDLINK = 4,       // ハードリンクしてます。
			COMPRESS = 8,       //  圧縮されてます。
			/// <summary>
			/// NAMEOVER and FILENAME_INFO describe where the name and details came from, not what
			/// kind of entry it is, so they sit beside FOLDER or FILE and do not replace them.
			/// </summary>
			NAMEOVER = 0x10,    // 名前が長すぎて、ベース(0x30）で飛ばされてるパターン
			MULTI_CHAR = 0x20,  // ファイル名にマルチバイト文字が含まれる。
			/// <summary>
			/// The byte underlying type leaves no free bit above 0x40 except 0x80; any new flag
			/// must fit in that bit.
			/// </summary>
			FILENAME_INFO = 0x40    // ファイル名(0x30属性)からのファイル情報を取得。
		};

		/** <summary> NTFSのMTFレコードヘッダの種類</summary> */
		public enum NTFS_RECORD_HEADER_TYPE
		{
			/** <summary>"FILE"（固定）</summary> */
			FILE_1 = 'F',  //FILE = "FILE"
			/** <summary>アップデート中</summary> */
			FILE_2 = 'I',  //FILE = "UPDATE"
			/** <summary>判別不可種別</summary> */
			FILE_3 = 'L',  //定数なし、不明　
			/** <summary>壊れたファイル</summary> */
			FILE_4 = 'E'  //FILE = "Erro "
		};


		/// <summary> MFTレコードの属性を示すフラグ </summary>
		public static class RECORD_ATTRIBUTE
		{
			/// <summary>
			/// These bit values match the Windows FILE_ATTRIBUTE_* values, but the type is ushort,
			/// so only the low 16 bits of a 32-bit attribute word can be compared against them.
			/// Cast or mask the source value to 16 bits before testing.
			/// </summary>
			public const ushort READONLY = 0x0001;
			public const ushort HIDDEN = 0x0002;
			public const ushort SYSTEM = 0x0004;
			//0x0008は常時セットされているので使用しない。
			public const ushort DIRECTORY = 0x0010;
			/// <summary>
			/// Test each flag with (value &amp; FLAG) != 0. Several flags are normally set at once;
			/// for example a hidden system file gives 0x0002|0x0004 = 0x0006.
			/// </summary>
			public const ushort ARCHIVE = 0x0020;
			public const ushort DEVICE = 0x0040;	// これは必ずオフ
			public const ushort NORMAL = 0x0080;
			public const ushort TEMPORARY = 0x0100;
			public const ushort SPARSE_FILE = 0x0200;
			public const ushort REPARSE_POINT = 0x0400;
			public const ushort COMPRESSED = 0x0800;
			public const ushort OFFLINE = 0x1000;
			public const ushort NOT_CONTENT_INDEXED = 0x2000;
			public const ushort ENCRYPTED = 0x4000;
			public const ushort VIRTUAL = 0x8000;
		}

		/// <summary>ジャーナルの変更理由</summary>
		public enum USN_REASON : uint
		{
			/// <summary>
			/// The values match the documented USN_REASON_* bits of the change journal. The reason
			/// field accumulates bits, so a single entry can carry several, such as
			/// FILE_CREATE|CLOSE = 0x80000100.
			/// </summary>
			DATA_OVERWRITE = 0x00000001,
			DATA_EXTEND = 0x00000002,
			DATA_TRUNCATION = 0x00000004,
			NAMED_DATA_OVERWRITE = 0x00000010,
			NAMED_DATA_EXTEND = 0x00000020,
			NAMED_DATA_TRUNCATION = 0x00000040,
			FILE_CREATE = 0x00000100,
			FILE_DELETE = 0x00000200,
			EA_CHANGE = 0x00000400,
			SECURITY_CHANGE = 0x00000800,
			/// <summary>
			/// A rename produces an entry with the old name and another with the new name. Handle
			/// both bits to avoid keeping a stale name or losing the entry.
			/// </summary>
			RENAME_OLD_NAME = 0x00001000,
			RENAME_NEW_NAME = 0x00002000,
			INDEXABLE_CHANGE = 0x00004000,
			BASIC_INFO_CHANGE = 0x00008000,
			HARD_LINK_CHANGE = 0x00010000,
			COMPRESSION_CHANGE = 0x00020000,
			ENCRYPTION_CHANGE = 0x00040000,
			OBJECT_ID_CHANGE = 0x00080000,
			REPARSE_POINT_CHANGE = 0x00100000,
			STREAM_CHANGE = 0x00200000,
			TRANSACTED_CHANGE = 0x00400000,
			/// <summary>
			/// 0x80000000 does not fit in a signed int, which is why the enum is uint. Read the
			/// REASON field as an unsigned 32-bit value so this bit does not come out negative.
			/// </summary>
			CLOSE = 0x80000000,
		};

		/**
		 * <summary> USN レコード(USN_RECORD_V2,USN_RECORD_V3)の配列 のそれぞれの値にスタート位置をアクセスするための値</summary>
		 */
		public enum USN_RECORD : int
		{
			/** <summary>レコード長  = Offset 0 size 4bytes</summary> */
			LENGTH = 0,						// UINT32　MTFレコード長（これがこのクラスの先頭に記載されている）
			/** <summary>メジャーバージョン  = Offset 4 size 2bytes</summary> */
			MAJORVERSION = 4,				// WORD　MajorVersion	結果が2つ書き込まれていること確認しました。2の場合(USN_RECORD_V2)と場合、と3の場合(USN_RECORD_V3)。
			/** <summary>マイナーバージョン = Offset 6 size 2bytes</summary> */
			MINORVERSION = 6,		// WORD　MinorVersion 
			//
			// 以下は可変データなので、可変データの長さ基準で判断している。
			//
			//USN_RECORD_V2
			/** <summary>そのファイルのMFTにおける通し番号(48bit)= Offset 8 </summary> */
			FILEREFERENCE_NUMBER = 8,       // USN_RECORD構造体のロケーション１からのオフセット8バイト目。（MFTにおける対象ファイルの番号）
			/** <summary>そのファイル親のMFTにおける通し番号(48bit)  = Offset 16</summary>  */
			PARENT_FILEREFERENCE_NUMBER = 16,     // USN_RECORD構造体のロケーション１からのオフセット16バイト目。（MFTにおける対象ファイルの親ディレクトリの番号）
			/** <summary>USN番号(MFTレコード番号) = Offset 24</summary>  */
			USN = 24,       
			/** <summary> ファイル変更（作成）時刻FILETIME OffsetからのUsn Entry構造体　Offset  = Offset 32</summary>  */
			TIMESTAMP = 32, //FILETIME
			/** <summary>場所= Offset 40</summary>  */
			REASON = 40,//ファイル/ディレクトリステータスの設定位置
			/** <summary> 変更があったプロセス名 = Offset 44</summary> */
			SOURCEINFO = 44,
			/** <summary> セキュリティディスクリプタ</summary> = Offset 48*/
			SECURITYID = 48,        //  USN_RECORD構造体のロケーション１からのオフセット48バイト目。
			/** <summary>ファイルアトリビュート = Offset 52 size 4bytes</summary> */
			FILEATTRIBUTES = 52,
			/** <summary>ファイル長さ(byte) = Offset 56 itemSize1bytes</summary> */
			FILENAMELENGTH = 56,      // ファイル名の長さ。バイトデータの長さ。1文字2バイト。
			/** <summary>ファイル名先頭相対データ位置 = Offset  58 itemSize2bytes</summary> */
			FILENAMEOFFSET = 58	//ディレクトリ情報が開始されている番地

		}
	}

}
