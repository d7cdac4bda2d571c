/*
 * Lists the local machine's plain disk shares as {share name, local path} pairs.
 * GetLocalShareFolderList calls NetShareEnum at level 2 with an empty server name and no size
 * limit, then walks the returned buffer as a packed array of SHARE_INFO_2 records. It keeps only
 * entries whose type equals STYPE_DISKTREE and frees the buffer with NetApiBufferFree. A non-zero
 * API result or any exception gives an empty list.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;

namespace common
{
	/// <summary>
	/// 共有フォルダ操作クラス
	/// </summary>
	public class clsNetShareFolder
	{
		//共有フォルダリスト取得
		[DllImport( "Netapi32.dll", CharSet = CharSet.Unicode )]
		private static extern int NetShareEnum( StringBuilder sServerName, int nlevel, ref IntPtr pBuf, uint nPrefmaxlen, ref int nEntriesread, ref int nTotalentries, ref int nResumeHandle );

		//構造体のメモリ解放
		[DllImport( "Netapi32.dll", SetLastError = true )]
		static extern int NetApiBufferFree( IntPtr Buffer );

		/// <summary>
		/// NetShareEnum API用：SHARE_INFO_2構造体
		/// </summary>
		[StructLayout( LayoutKind.Sequential, CharSet = CharSet.Unicode )]
		private struct SHARE_INFO_2 {

			/// <summary>
			/// Field order and the Unicode charset must match the native level-2 record, because
			/// the enumeration steps through the buffer by Marshal.SizeOf of this struct. A missing
			/// or reordered field would misread every later entry.
			/// </summary>
			[MarshalAs( UnmanagedType.LPWStr )]
			public string shi2_netname;         //共有名

			//共有種類
			public UInt32 shi2_type;												//enum SHARE_TYPEを使用して
																					//        0:STYPE_DISKTREE         （通常のフォルダ共有）
																					//        1:STYPE_PRINTQ           （プリンタ共有）
																					//        2:STYPE_DEVICE           （シリアルデバイス共有）
																					//        3:STYPE_IPC              （名前付きパイプの管理に使用される予約済み共有）
																					//        0x80000000：STYPE_SPECIAL（特別に予約された管理用共有）


			[MarshalAs( UnmanagedType.LPWStr )]
			public string shi2_remark;

			public UInt32 shi2_permissions;

			public UInt32 shi2_max_uses;

			public UInt32 shi2_current_uses;

			//共有フォルダのローカルPCパス
			[MarshalAs( UnmanagedType.LPWStr )]
			public string shi2_path;

			//パスワード書いてあるのかもしれないが、この関数では常にヌルが返ってきた
			[MarshalAs( UnmanagedType.LPWStr )]
			public string shi2_passwd;
		}

		/// <summary>
		/// 共有フォルダの種類
		/// </summary>
		private enum SHARE_TYPE : uint {
			STYPE_DISKTREE = 0,
			STYPE_PRINTQ = 1,
			STYPE_DEVICE = 2,
			STYPE_IPC = 3,
			/// <summary>
			/// STYPE_SPECIAL is a high bit set on top of a base type, so an administrative disk
			/// share has a type other than 0 and fails the equality test against STYPE_DISKTREE.
			/// </summary>
			STYPE_SPECIAL = 0x80000000,
		}

		//戻り値
		private const int NERR_SUCCESS = 0;         //!< 共有フォルダ列挙成功

		//配列の列定義
		public const int SHARED_FOLDER_NAME = 0;

		/// <summary>
		/// Index of the path in each returned pair; the share name sits at SHARED_FOLDER_NAME.
		/// </summary>
		public const int SHARED_FOLDER_PATH = 1;

		//NetShareEnumに指定する引数
		//DWORD サイズ制限なし指定
		private const uint MAX_PREFERRED_LENGTH = 0xFFFFFFFF;


		/// <summary>
		/// 共有フォルダー一覧取得
		/// </summary>
		/// <returns>
		/// リストビュー用string配列フォーマット{共有名, フォルダパス}
		/// 戻り値はnull以外が保証される
		/// </returns>
		public static List<string[]> GetLocalShareFolderList()
		{
			try {
				List<string[]> lists = new List<string[]>();

				int nEntriesread = 0;
				int nTotalentries = 0;
				// A resume handle of 0 starts at the first entry. MAX_PREFERRED_LENGTH asks for
				// all data in one buffer, so NetShareEnum is called only once.
				int nResumeHandle = 0;

				int nShareInfoSize = Marshal.SizeOf( typeof( SHARE_INFO_2 ) );

				// サーバー名を空にしてローカルから共有一覧を取得する指定
				StringBuilder sServerName = new StringBuilder();

				// アンマネージドリソース開放用 
				IntPtr pStructure = IntPtr.Zero;

				// 共有フォルダのパスを取得するため level = 2 を指定
				if( NetShareEnum( sServerName,
										2,
										ref pStructure,
										MAX_PREFERRED_LENGTH,
										ref nEntriesread,
										ref nTotalentries,
										ref nResumeHandle ) == NERR_SUCCESS ) {

					IntPtr ptr = pStructure;

					// ptr moves through the buffer by nShareInfoSize bytes per entry, so entry 2
					// is read at pStructure plus twice the struct size. pStructure itself stays
					// untouched for NetApiBufferFree.
					for( int iShareInfo = 0; iShareInfo < nEntriesread; iShareInfo++ ) {

						SHARE_INFO_2 shi2 = (SHARE_INFO_2)Marshal.PtrToStructure( ptr, typeof( SHARE_INFO_2 ) );

						//通常のフォルダ共有のみ対象とし、特別な共有を除去
						if( ( shi2.shi2_type == (uint)SHARE_TYPE.STYPE_DISKTREE ) ) {

							//共有フォルダの場合はリストに追加
							lists.Add( new string[]{ shi2.shi2_netname, shi2.shi2_path } );
						}

						// +1すると正常に取得できないのであえてこう書いてる
						ptr = new IntPtr( ptr.ToInt64() + nShareInfoSize );
					}

					// 確保したメモリ開放
					NetApiBufferFree( pStructure );

					return lists;

				} else {

					//失敗時は空を返す
					return new List<string[]>();
				}

			} catch( Exception ) {
				System.Diagnostics.StackTrace objStackTrace = new System.Diagnostics.StackTrace();
				return new List<string[]>();
			}
		}
	}
}
