/*
 * Collects server names from the Windows network neighbourhood by walking the WNet resource tree.
 * GetServerList opens a global-network enumeration under the resource passed in and reads batches
 * of NETRESOURCE records into one 16384-byte unmanaged buffer. It recurses into every entry
 * flagged as a container and adds the remote name of each server entry with its separators
 * removed. The caller creates and owns the list, and every level of the recursion appends to that
 * same list. A failed open gives false, and an exception is logged through clsLogger and gives
 * false.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.IO;

namespace common
{
	/// <summary>
	/// ネットワークに接続されているサーバのリストを取得するクラス
	/// </summary>
	public class clsServerList
	{
		#region 列挙型

		/// <summary>
		/// ネットワークリソースの表示方法を指定
		/// </summary>
		private enum RESOURCE_DISPLAYTYPE : int {

			/// <summary>
			/// The numeric values of these enums are passed straight to mpr.dll or compared with
			/// what it returns, so they must not be renumbered. Only RESOURCEDISPLAYTYPE_SERVER is
			/// tested here.
			/// </summary>
			RESOURCEDISPLAYTYPE_GENERIC = 0,

			RESOURCEDISPLAYTYPE_DOMAIN = 1,

			RESOURCEDISPLAYTYPE_SERVER = 2,

			RESOURCEDISPLAYTYPE_SHARE = 3,

			RESOURCEDISPLAYTYPE_FILE = 4,

			RESOURCEDISPLAYTYPE_GROUP = 5,

			RESOURCEDISPLAYTYPE_NETWORK = 6,

			RESOURCEDISPLAYTYPE_ROOT = 7,

			RESOURCEDISPLAYTYPE_SHAREADMIN = 8,

			RESOURCEDISPLAYTYPE_DIRECTORY = 9,

			RESOURCEDISPLAYTYPE_TREE = 10,

			RESOURCEDISPLAYTYPE_NDSCONTAINER = 11
		}

		/// <summary>
		/// ネットワークリソースの検索範囲を指定
		/// </summary>
		private enum RESOURCE_SCOPE : int {

			RESOURCE_CONNECTED = 1,

			RESOURCE_GLOBALNET = 2,

			RESOURCE_REMEMBERED = 3,

			RESOURCE_RECENT = 4,

			RESOURCE_CONTEXT = 5
		}

		/// <summary>
		/// ネットワークリソースの種類を指定
		/// </summary>
		private enum RESOURCE_TYPE : int {
			RESOURCETYPE_ANY = 0,
			RESOURCETYPE_DISK = 1,
			RESOURCETYPE_PRINT = 2,
			RESOURCETYPE_RESERVED = 8
		}

		/// <summary>
		/// ネットワークリソースの用途を指定
		/// </summary>
		[Flags()]
		private enum RESOURCE_USAGE : int {

			RESOURCEUSAGE_CONNECTABLE = 0x00000001,

			RESOURCEUSAGE_CONTAINER = 0x00000002,

			RESOURCEUSAGE_NOLOCALDEVICE = 0x00000004,

			RESOURCEUSAGE_SIBLING = 0x00000008,

			RESOURCEUSAGE_ATTACHED = 0x00000010,

			/// <summary>
			/// ALL is 0x13, the OR of 0x1, 0x2 and 0x10; NOLOCALDEVICE and SIBLING are not part of
			/// it.
			/// </summary>
			RESOURCEUSAGE_ALL = ( RESOURCEUSAGE_CONNECTABLE | RESOURCEUSAGE_CONTAINER | RESOURCEUSAGE_ATTACHED )
		}
	
		#endregion


		/// <summary>
		/// ネットリソースを表示するのに必要な情報を保持
		/// </summary>
		private struct NETRESOURCE {

			//ネットリソースの検索範囲を指定
			public clsServerList.RESOURCE_SCOPE dwScope;

			//ネットリソースの種類を指定
			public clsServerList.RESOURCE_TYPE dwType;

			//ネットリソースの表示方法を指定
			public clsServerList.RESOURCE_DISPLAYTYPE dwDisplayType;

			//ネットリソースの用途を指定
			public clsServerList.RESOURCE_USAGE dwUsage;

			//ネットリソースのローカル名を入れるバッファ
			[MarshalAs( UnmanagedType.LPTStr )]
			public string lpLocalName;

			//ネットリソースのUNC名を入れるバッファ
			[MarshalAs( UnmanagedType.LPTStr )]
			public string lpRemoteName;

			//ネットリソースのコメントを入れるバッファ
			[MarshalAs( UnmanagedType.LPTStr )]
			public string lpComment;

			//ネットリソースの所有ネットワークプロバイダの名前を入れるバッファ
			[MarshalAs( UnmanagedType.LPTStr )]
			public string lpProvider;
		}

		//ネットワークリソースの列挙
		[DllImport( "mpr.dll", CharSet = CharSet.Auto )]
		private static extern int WNetEnumResource( IntPtr hEnum, ref int lpcCount, IntPtr lpBuffer, ref int lpBufferSize );
		
		//ネットワークリソースに対して検索開始
		[DllImport( "mpr.dll", CharSet = CharSet.Auto )]
		private static extern int WNetOpenEnum( RESOURCE_SCOPE dwScope, RESOURCE_TYPE dwType, RESOURCE_USAGE dwUsage, [In, MarshalAs( UnmanagedType.AsAny )] object lpNetResource, out IntPtr lphEnum );

		//検索を終了するための処理
		[DllImport( "mpr.dll", CharSet = CharSet.Auto )]
		private static extern int WNetCloseEnum( IntPtr hEnum );

		/// <summary>
		///  指定したドメインの配下にあるマシン一覧取得（WIN32 APIをラップ）
		/// </summary>
		/// <remarks>
		/// http://portal.nifty.com/os/network/030205/01/network-psp.htm
		/// </remarks>
		/// <param name="objNetResource"> このメソッドが呼び出された時はnullが渡ってくるのでパラメータの意味なし。内部の再帰処理用</param>
		/// <param name="listServer"> 取得できたマシン名をリストに格納して返します（リスト作成済で渡し、マシンのリストが追加されて帰ってくる）</param>
		/// <returns>
		/// true : 成功 ※listServerの内容は見てねということ
		/// false : 失敗
		/// </returns>
		public static bool GetServerList( object objNetResource, ref List<string> listServer )
		{
			IntPtr enumHandle = new IntPtr();

			try {
				//ネットワークの検索開始
				if( WNetOpenEnum(
					//ネットワークリソースの検索範囲を指定
					RESOURCE_SCOPE.RESOURCE_GLOBALNET,
					//ネットワークリソースの種類を指定
					RESOURCE_TYPE.RESOURCETYPE_ANY,
					//ネットワークリソースの用途を指定
					RESOURCE_USAGE.RESOURCEUSAGE_ALL,
					//ネットリソースオブジェクト
					objNetResource, out enumHandle ) != 0 ) {
					// Nothing has been allocated yet when the open fails. In a nested call the
					// caller does not check this false, so that branch is simply skipped.
					return false;
				}

				//非マネージドI/O用バッファサイズ
				int readSize = 16384;

				//メモリのバッファを予約
				IntPtr buffer = Marshal.AllocHGlobal( readSize );

				//検索した情報を格納するための構造体変数
				NETRESOURCE retNetResource = new NETRESOURCE();
				// These starting values are never read, because each entry is copied over
				// retNetResource before it is used.
				retNetResource.dwScope = RESOURCE_SCOPE.RESOURCE_CONNECTED;
				retNetResource.dwType = RESOURCE_TYPE.RESOURCETYPE_DISK;
				retNetResource.dwDisplayType = RESOURCE_DISPLAYTYPE.RESOURCEDISPLAYTYPE_SERVER;
				retNetResource.dwUsage = RESOURCE_USAGE.RESOURCEUSAGE_ALL;
				retNetResource.lpLocalName = "";
				retNetResource.lpRemoteName = "";
				retNetResource.lpComment = "";
				retNetResource.lpProvider = "";


				//最大255回まで列挙を繰り返す
				for( int i = 0; i < 255; i++ ) {
					//列挙で検索できる要素数
					int iNumberOfEntries = -1;
					// readSize is passed by reference and may be changed by the call, so it is
					// reset on each pass. A count of -1 asks for as many entries as fit in the
					// buffer.
					readSize = 16384;

					//WNetEnumResource関数が成功あるいはエラーが戻るまで繰り返し呼び出して列挙し続ける
					if( WNetEnumResource( enumHandle,
							//エニュメレータのハンドル
							ref iNumberOfEntries,
							//検索できた項目数
							buffer,
							//戻り情報のバッファ
							ref readSize
							//バッファのバイト数
					) != 0
						   //検索できた数が1未満なら抜ける
						|| iNumberOfEntries < 1 ) {
						// A non-zero result, which includes the end-of-list code, or an empty
						// batch ends the walk at this level. At most 255 batches are read.
						break;
					}

					//バッファの先頭をポインタとする
					IntPtr p = buffer;

					for( int j = 0; j < iNumberOfEntries; j++ ) {

						//ポインタ情報から構造体変数に情報をコピーする
						retNetResource = ( NETRESOURCE )Marshal.PtrToStructure( p, typeof( NETRESOURCE ) );

						//コンテナの場合は配下を再帰的に検索する
						if( ( retNetResource.dwUsage & RESOURCE_USAGE.RESOURCEUSAGE_CONTAINER ) == RESOURCE_USAGE.RESOURCEUSAGE_CONTAINER ) {
							// The entry is boxed and passed as the parent resource, so the nested
							// call opens its own handle and buffer. Its return value is ignored.
							GetServerList( retNetResource, ref listServer );
						}

						//次の要素へポインタを進める
						p = new IntPtr( p.ToInt64() + Marshal.SizeOf( retNetResource.GetType() ) );

						// A server entry is added even when it was also recursed into. The Replace
						// removes every separator, so \\SRV1 is stored as SRV1.
						if( retNetResource.dwDisplayType == RESOURCE_DISPLAYTYPE.RESOURCEDISPLAYTYPE_SERVER ) {

							//サーバのとき、これ以下はネットワークドライブなどがつながるのでスキーム（\\）と\を除去して返す（\\対応しない時は、この\を除去しない処理でよかったのかも）
							listServer.Add( retNetResource.lpRemoteName.Replace( Path.DirectorySeparatorChar.ToString(), "" ) );
						}
					}
				}

				//非マネージドリソースの開放
				Marshal.FreeHGlobal( buffer );

				//サーバ検索を終了
				WNetCloseEnum( enumHandle );
				return true;

			} catch( Exception ex ) {
				System.Diagnostics.StackTrace objStackTrace = new System.Diagnostics.StackTrace();
				clsLogger.WriteLog( LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + System.Environment.NewLine + objStackTrace.ToString() );
				return false;
			}
		}
	}
}
