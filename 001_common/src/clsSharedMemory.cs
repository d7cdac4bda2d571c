/*
 * Wraps named Windows file mappings backed by the paging file, so separate processes can exchange
 * bytes by name. CreateSharedMemory closes any handle it can already open under the name, creates
 * a read-write mapping of the given size (optionally with a null-DACL security descriptor),
 * test-maps a view and returns the mapping handle; the caller must keep that handle open for the
 * mapping to stay alive. WriteSharedMemory and ReadSharedMemory each open the mapping by name, map
 * a whole view, copy bytes at offset zero, and release their own view and handle.
 * ChangeSharedMemorySize closes the old handle and calls CreateSharedMemory, and
 * DestroySharedMemory closes a handle. Failures come back as IntPtr.Zero or false, and most are
 * logged through clsLogger.
 */
using System;
using System.Runtime.InteropServices;

namespace common
{
	/// <summary>
	/// 共有メモリ操作クラス
	/// </summary>
	public class clsSharedMemory
	{
		/// <summary>
		/// 既に同じ名前の共有メモリが存在する場合のエラーコード
		/// </summary>
		private const int ERROR_ALREADY_EXISTS = 183;      //!< 既に同名の共有メモリが存在

		private const int PAGE_READONLY  = 0x02;           //!< CreateFileMapping の nProtect 引数
		private const int PAGE_READWRITE = 0x04;           //!< CreateFileMapping の nProtect 引数
		private const UInt32 STANDARD_RIGHTS_REQUIRED = 0xF0000;
		private const UInt32 SECTION_QUERY            = 0x0001;
		private const UInt32 SECTION_MAP_WRITE        = 0x0002;
		private const UInt32 SECTION_MAP_READ         = 0x0004;
		private const UInt32 SECTION_MAP_EXECUTE      = 0x0008;
		private const UInt32 SECTION_EXTEND_SIZE      = 0x0010;
		/// <summary>
		/// SECTION_ALL_ACCESS works out to 0xF001F: 0xF0000 plus the five section bits from 0x1 to
		/// 0x10, the same value as FILE_MAP_ALL_ACCESS.
		/// </summary>
		private const UInt32 SECTION_ALL_ACCESS       = STANDARD_RIGHTS_REQUIRED | SECTION_QUERY | SECTION_MAP_WRITE | SECTION_MAP_READ | SECTION_MAP_EXECUTE | SECTION_EXTEND_SIZE;

		private const uint FILE_MAP_WRITE    = 0x0002;             //!< OpenFileMapping の nDesiredAccess 引数
		/// <summary>
		/// Reads open and map with FILE_MAP_READ only, while create and write use
		/// FILE_MAP_ALL_ACCESS.
		/// </summary>
		private const uint FILE_MAP_READ     = 0x0004;             //!< OpenFileMapping の nDesiredAccess 引数
		private const uint FILE_MAP_ALL_ACCESS = 0xF001F;          //!< OpenFileMapping の nDesiredAccess 引数
		private const int SECURITY_DESCRIPTOR_REVISION = 1;        //!< InitializeSecurityDescriptor の dwRevision 引数


		#region	メモリ情報

		/// <summary>
		/// メモリの情報
		/// </summary>
		[StructLayout( LayoutKind.Sequential )]
		public struct MEMORY_BASIC_INFORMATION {

			/// <summary>
			///  先頭アドレスの参照
			/// </summary>
			public IntPtr BaseAddress;

			/// <summary>
			/// 割り当て先頭のアドレスの参照
			/// </summary>
			public IntPtr AllocationBase;

			/// <summary>
			/// 割り当て時の保護情報
			/// </summary>
			public uint AllocationProtect;

			/// <summary>
			/// 割り当てたバッファのサイズ
			/// </summary>
			public IntPtr RegionSize;

			/// <summary>
			/// 領域の状態
			/// </summary>
			public uint State;

			/// <summary>
			/// 領域の保護情報
			/// </summary>
			public uint Protect;

			/// <summary>
			/// 領域の種類
			/// </summary>
			public uint Type;
		}
		#endregion


		#region	セキュリティ情報

		/// <summary>
		/// CreateFileMapping 関数の lpFileMappingAttributes に指定
		/// </summary>
		[StructLayout( LayoutKind.Sequential )]
		struct SECURITY_ATTRIBUTES {

			/// <summary>
			/// 構造体のバイト数
			/// </summary>
			public int nLength;

			/// <summary>
			/// セキュリティディスクリプタの参照
			/// </summary>
			public IntPtr lpSecurityDescriptor;

			/// <summary>
			/// ハンドルの継承ビット
			/// </summary>
			public int bInheritHandle;
		}

		/// <summary>
		/// InitializeSecurityDescriptor 関数で作成される構造体
		/// </summary>
		[StructLayout( LayoutKind.Sequential )]
		struct SECURITY_DESCRIPTOR {
			/// <summary>
			/// Sequential layout lets InitializeSecurityDescriptor fill this struct in place
			/// through a ref argument, before it is pinned and its address handed to
			/// CreateFileMapping.
			/// </summary>
			public byte revision;
			public byte size;
			public short control;
			public IntPtr owner;
			public IntPtr group;
			public IntPtr sacl;
			public IntPtr dacl;
		}

		#endregion


		#region DLLFunctions
		//メモリ情報の取得
		[DllImport( "kernel32.dll", EntryPoint = "VirtualQuery" )]
		private static extern int VirtualQuery(ref IntPtr hAddress, ref MEMORY_BASIC_INFORMATION lpBuffer, int nLength );


		//共有メモリの作成
		[DllImport( "kernel32.dll", EntryPoint = "CreateFileMapping", SetLastError = true )]
		static extern IntPtr CreateFileMapping(
			IntPtr hFile,                                               //INVALID_HANDLE_VALUE を指定
			ref SECURITY_ATTRIBUTES securityAttributes,                 //セキュリティ属性の参照
			uint nProtect,                                              //保護指定
			uint nSizeHigh,                                             //共有メモリのサイズ（上位32bit）
			uint nSizeLow,                                              //共有メモリのサイズ（下位32bit）
			string sName                                                //共有メモリ名
		);

		/// <summary>
		/// This overload takes IntPtr for the attributes, so IntPtr.Zero can be passed to get
		/// default security.
		/// </summary>
		[DllImport( "kernel32.dll", EntryPoint = "CreateFileMapping", SetLastError = true )]
		static extern IntPtr CreateFileMapping(
			IntPtr hFile,                                               //INVALID_HANDLE_VALUE を指定
			IntPtr pFileMappingAttributes,                              //NULL を指定
			uint nProtect,                                              //保護指定
			uint nSizeHigh,                                             //共有メモリのサイズ（上位32bit）
			uint nSizeLow,                                              //共有メモリのサイズ（下位32bit）
			string sName                                                //共有メモリ名
		);

		//共有メモリのオープン
		[DllImport( "kernel32.dll", EntryPoint = "OpenFileMapping", SetLastError = true )]
		static extern IntPtr OpenFileMapping(
			uint nDesiredAccess,                                        //アクセス方法指定
			bool bInheritHandle,                                        //継承属性
			string sName                                                //共有メモリ名
		);

		//共有メモリのマッピング
		[DllImport( "kernel32.dll", EntryPoint = "MapViewOfFile", SetLastError = true )]
		static extern IntPtr MapViewOfFile(
			IntPtr hFileMapping,                                        //CreateFileMappingの戻り値
			uint nDesiredAccess,                                        //共有オブジェクトのアクセス形式
			uint nFileOffsetHigh,                                       //マッピング位置のオフセット（上位 32 ビット）
			uint nFileOffsetLow,                                        //マッピング位置のオフセット（下位 32 ビット）
			uint nNumberOfBytesToMap                                    //マッピングする共有メモリのバイト数
		);

		//共有メモリのマッピング解除
		[DllImport( "kernel32.dll", EntryPoint = "UnmapViewOfFile", SetLastError = true )]
		static extern bool UnmapViewOfFile( IntPtr hFileMapping );

		//共有メモリを閉じる
		[DllImport( "kernel32.dll", EntryPoint = "CloseHandle", SetLastError = true )]
		static extern bool CloseHandle( IntPtr hFile );


		//セキュリティ記述子の操作
		[DllImport( "advapi32.dll", EntryPoint = "InitializeSecurityDescriptor", SetLastError = true )]
		private static extern bool InitializeSecurityDescriptor(
			ref SECURITY_DESCRIPTOR pSecurityDescriptor,
			uint dwRevision
		);
		/// <summary>
		/// Called with bDaclPresent 1 and a zero pDacl, which sets a null DACL and so grants every
		/// user full access.
		/// </summary>
		[DllImport( "advapi32.dll", EntryPoint = "SetSecurityDescriptorDacl", SetLastError = true )]
		private static extern bool SetSecurityDescriptorDacl(
			ref SECURITY_DESCRIPTOR pSecurityDescriptor,
			int bDaclPresent,
			IntPtr pDacl,
			int bDaclDefaulted
		);
		#endregion DLLFunctions



		/// <summary>
		/// Passing -1 as the file handle makes CreateFileMapping back the mapping with the system
		/// paging file instead of a disk file.
		/// </summary>
		static IntPtr INVALID_HANDLE_VALUE = new IntPtr( -1 );

		/// <summary>
		/// 共有メモリの作成関数
		/// 共有メモリ作成及びメモリマッピング（対象プロセスに割り当てる）
		/// </summary>
		/// <param name="sSharedMemoryName">共有メモリ名</param>
		/// <param name="nMemorySize">共有メモリのサイズ（bytes）</param>
		/// <param name="bSecurityAttributes">
		/// 共有メモリのセキュリティ属性
		///		false:指定なし（共有メモリを作成したプロセスと同じセキュリティ属性が付与される）
		///		true:指定あり(全てのユーザに対してフルアクセスを付与する)
		/// </param>
		/// <returns>
		/// 共有メモリのハンドル
		/// 0：共有メモリの作成エラー
		/// </returns>
		public static IntPtr CreateSharedMemory( string sSharedMemoryName, UInt32 nMemorySize, bool bSecurityAttributes )
		{
			// Holds only the test view mapped below. The finally block unmaps it on every path,
			// and it is never returned.
			IntPtr m_pBaseAddress = IntPtr.Zero;

			try {

				// If a mapping of this name can already be opened, the handle just obtained is
				// closed. That releases only this handle, so a mapping still held elsewhere
				// survives, and CreateFileMapping below then returns a handle to it with its
				// existing size.
				IntPtr hFileMapping = OpenFileMapping( FILE_MAP_ALL_ACCESS, false, sSharedMemoryName );
				if( hFileMapping != IntPtr.Zero ) {
					clsLogger.WriteLog( LogLevel.LOG, "共有メモリ作成済の場合、共有メモリ破棄 : 0x" + hFileMapping.ToString( "X" ) );
					CloseHandle( hFileMapping );
					hFileMapping = IntPtr.Zero;
				}

				if( !bSecurityAttributes ) {
					hFileMapping = CreateFileMapping(
						INVALID_HANDLE_VALUE,                               //INVALID_HANDLE_VALUE を指定
						IntPtr.Zero,                                        //NULL を指定
						PAGE_READWRITE,                                     //保護指定
						0,                                                  //共有メモリのサイズ（上位32bit）
						nMemorySize,                                        //共有メモリのサイズ（下位32bit）
						sSharedMemoryName                                   //共有メモリ名
					);
				} else {

					SECURITY_DESCRIPTOR secD = new SECURITY_DESCRIPTOR();
					SECURITY_ATTRIBUTES secA = new SECURITY_ATTRIBUTES();
					// The descriptor is filled before GCHandle.Alloc because Alloc boxes a copy of
					// secD. Changes made to secD after pinning would not reach the pinned copy.
					InitializeSecurityDescriptor( ref secD, SECURITY_DESCRIPTOR_REVISION );
					SetSecurityDescriptorDacl( ref secD, 1, IntPtr.Zero, 0 );
					// Pinning keeps the boxed descriptor at a fixed address while
					// CreateFileMapping reads it.
					GCHandle hGC = GCHandle.Alloc( secD, GCHandleType.Pinned );
					secA.nLength = Marshal.SizeOf( secA );
					// bInheritHandle 1 lets child processes inherit the mapping handle.
					secA.bInheritHandle = 1;
					secA.lpSecurityDescriptor = hGC.AddrOfPinnedObject();

					hFileMapping = CreateFileMapping(
						INVALID_HANDLE_VALUE,                               //INVALID_HANDLE_VALUE を指定
						ref secA,                                           //セキュリティ属性の参照
						PAGE_READWRITE,                                     //保護指定
						0,                                                  //共有メモリのサイズ（上位32bit）
						nMemorySize,                                        //共有メモリのサイズ（下位32bit）
						sSharedMemoryName                                   //共有メモリ名
					);

					// The pinned copy is released once CreateFileMapping has returned.
					hGC.Free();
				}

				// A zero handle means CreateFileMapping failed; the name, size and error code are
				// logged.
				if( hFileMapping == IntPtr.Zero ) {
					clsLogger.WriteLog( LogLevel.ERROR, "共有メモリ作成エラー : " + sSharedMemoryName + "  共有メモリバイト数=" + nMemorySize.ToString() + "バイト  エラーコード=" + clsWinAPI.GetLastError().ToString() );
					return IntPtr.Zero;
				}

				// Zero offsets and zero size map the whole mapping. This view only checks that
				// mapping works, and it is unmapped in finally.
				m_pBaseAddress = MapViewOfFile( hFileMapping, FILE_MAP_ALL_ACCESS, 0, 0, 0 );
				if( m_pBaseAddress == IntPtr.Zero ) {
					clsLogger.WriteLog( LogLevel.ERROR, "共有メモリのマッピングエラー : " + sSharedMemoryName + "  エラーコード=" + clsWinAPI.GetLastError().ToString() );
					return IntPtr.Zero;
				}

				//ハンドルを返却
				return hFileMapping;



			} catch( System.Exception ex ) {
				System.Diagnostics.StackTrace objStackTrace = new System.Diagnostics.StackTrace();
				clsLogger.WriteLog( LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + System.Environment.NewLine + objStackTrace.ToString() );
				return IntPtr.Zero;

			} finally {
				// This runs on success as well: the caller gets the mapping handle, not a view,
				// and that handle keeps the mapping alive.
				try {
					if( m_pBaseAddress != IntPtr.Zero )
						UnmapViewOfFile( m_pBaseAddress );
				} catch( System.Exception ex ) {
					System.Diagnostics.StackTrace objStackTrace = new System.Diagnostics.StackTrace();
					clsLogger.WriteLog( LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + System.Environment.NewLine + objStackTrace.ToString() );
				}
			}
		}

		/// <summary>
		/// 共有メモリの破棄関数
		/// </summary>
		/// <param name="hSharedMemory">共有メモリハンドル</param>
		/// <returns>
		/// true:正常終了
		/// false:エラー
		/// </returns>
		public static bool DestroySharedMemory( IntPtr hSharedMemory )
		{
			try {
				// CloseHandle's result is returned as is. The mapping itself goes away only after
				// every handle and view in every process is closed.
				return CloseHandle( hSharedMemory );

			} catch( System.Exception ) {
				System.Diagnostics.StackTrace objStackTrace = new System.Diagnostics.StackTrace();
				return false;
			}
		}

		/// <summary>
		/// 共有メモリのサイズ変更関数
		/// </summary>
		/// <param name="hOldSharedMemory">旧共有メモリのハンドル</param>
		/// <param name="sSharedMemoryName">共有メモリ名</param>
		/// <param name="nNewSize">新しい共有メモリのサイズ</param>
		/// <param name="bSecurityAttributes">共有メモリのセキュリティ属性</param>
		/// <returns>
		/// 新しい共有メモリのハンドル
		/// 0：エラー
		/// </returns>
		public static IntPtr ChangeSharedMemorySize( IntPtr hOldSharedMemory, string sSharedMemoryName, UInt32 nNewSize, bool bSecurityAttributes )
		{
			// No bytes are copied from the old mapping to the new one.
			try {
				clsLogger.WriteLog( LogLevel.LOG, "共有メモリサイズ変更 : " + sSharedMemoryName + "  " + nNewSize.ToString() + "バイト" );

				IntPtr hNewSharedMemory = IntPtr.Zero;

				//旧共有メモリ破棄
				if( hOldSharedMemory != IntPtr.Zero ) {
					if( !CloseHandle( hOldSharedMemory ) ) {
						clsLogger.WriteLog( LogLevel.ERROR, "共有メモリの破棄失敗 : 0x" + hOldSharedMemory.ToString( "X" ) + "  エラーコード=" + clsWinAPI.GetLastError().ToString() );
						return IntPtr.Zero;
					}
				}

				//新共有メモリ作成
				hNewSharedMemory = CreateSharedMemory( sSharedMemoryName, nNewSize, bSecurityAttributes );

				// A zero result means CreateSharedMemory failed and has already logged its own
				// error line. The old handle is closed by now, so the caller is left with no
				// mapping.
				if( hNewSharedMemory == IntPtr.Zero ) {
					clsLogger.WriteLog( LogLevel.ERROR, "新規共有メモリ作成失敗 : " + sSharedMemoryName + "  エラーコード=" + clsWinAPI.GetLastError().ToString() );
					return IntPtr.Zero;
				}

				return hNewSharedMemory;

			} catch( System.Exception ex ) {
				System.Diagnostics.StackTrace objStackTrace = new System.Diagnostics.StackTrace();
				clsLogger.WriteLog( LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + System.Environment.NewLine + objStackTrace.ToString() );
				return IntPtr.Zero;

			} finally {
				byte[] dummy = new byte[0];
			}
		}

		/// <summary>
		/// 共有メモリ書き込み関数
		/// </summary>
		/// <param name="sSharedMemoryName">共有メモリ名</param>
		/// <param name="byteBuffer">書き込みデータのバッファ</param>
		/// <param name="nBufferOffset">バッファのオフセット</param>
		/// <param name="nWriteBytes">書き込みバイト数</param>
		/// <returns>
		/// true:正常終了
		/// false:エラー
		/// </returns>
		public static bool WriteSharedMemory( string sSharedMemoryName, byte[] byteBuffer, int nBufferOffset, UInt32 nWriteBytes )
		{
			IntPtr mBaseAddress = IntPtr.Zero;
			IntPtr hFileMapping = IntPtr.Zero;

			try {
				// The mapping must already exist, created by CreateSharedMemory or by another
				// process; nothing is created on this path.
				hFileMapping = OpenFileMapping( FILE_MAP_ALL_ACCESS, false, sSharedMemoryName );
				if( hFileMapping == IntPtr.Zero ) {
					clsLogger.WriteLog( LogLevel.ERROR, "共有メモリオープンエラー : " + sSharedMemoryName + "  書き込み対象バイト数=" + nWriteBytes.ToString() + "バイト  エラーコード=" + clsWinAPI.GetLastError().ToString() );
					return false;
				}

				// Zero size maps the whole mapping, so the copy can reach up to the mapping's
				// size.
				mBaseAddress = MapViewOfFile( hFileMapping, FILE_MAP_ALL_ACCESS, 0, 0, 0 );
				if( mBaseAddress == IntPtr.Zero ) {
					clsLogger.WriteLog( LogLevel.ERROR, "共有メモリのマッピングエラー : " + sSharedMemoryName + "  書き込み対象バイト数=" + nWriteBytes.ToString() + "バイト  エラーコード=" + clsWinAPI.GetLastError().ToString() );
					return false;
				}

				// Bytes always land at the start of the mapping: an offset of 8 with 16 bytes
				// copies byteBuffer[8] through byteBuffer[23] into mapping bytes 0 to 15. A range
				// outside byteBuffer makes Marshal.Copy throw, which is logged and returns false.
				Marshal.Copy( byteBuffer, nBufferOffset, mBaseAddress, (int)nWriteBytes );
				return true;

			} catch( System.Exception ex ) {

				System.Diagnostics.StackTrace objStackTrace = new System.Diagnostics.StackTrace();
				clsLogger.WriteLog( LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + System.Environment.NewLine + objStackTrace.ToString() );
				return false;

			} finally {
				// The view and this method's own handle are always released. The written bytes
				// survive only while another handle, such as the one returned by
				// CreateSharedMemory, keeps the mapping open.
				try {
					if( mBaseAddress != IntPtr.Zero )
						UnmapViewOfFile( mBaseAddress );
					if( hFileMapping != IntPtr.Zero )
						CloseHandle( hFileMapping );
				} catch( System.Exception ex ) {
					System.Diagnostics.StackTrace objStackTrace = new System.Diagnostics.StackTrace();
					clsLogger.WriteLog( LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + System.Environment.NewLine + objStackTrace.ToString() );
				}
			}
		}


		/// <summary>
		/// 共有メモリ読み込み関数
		/// </summary>
		/// <param name="sSharedMemoryName">共有メモリ名</param>
		/// <param name="nReadSize">読み込みバイト数</param>
		/// <param name="byteBuffer">読み込みデータのバッファ</param>
		/// <returns>
		/// true:正常終了
		/// false:エラー
		/// </returns>
		public static bool ReadSharedMemory( string sSharedMemoryName, uint nReadSize, ref byte[] byteBuffer )
		{
			IntPtr mBaseAddress  = IntPtr.Zero;
			IntPtr hFileMapping = IntPtr.Zero;

			try {
				// Read-only access is enough here, since the view is only copied from.
				hFileMapping = OpenFileMapping( FILE_MAP_READ, false, sSharedMemoryName );
				if( hFileMapping == IntPtr.Zero ) {
					clsLogger.WriteLog( LogLevel.ERROR, "共有メモリオープンエラー : " + sSharedMemoryName + "  読み込みバイト数=" + nReadSize.ToString() + "バイト  エラーコード=" + clsWinAPI.GetLastError().ToString() );
					return false;
				}

				mBaseAddress = MapViewOfFile( hFileMapping, FILE_MAP_READ, 0, 0, 0 );
				if( mBaseAddress == IntPtr.Zero ) {
					clsLogger.WriteLog( LogLevel.ERROR, "共有メモリのマッピングエラー : " + sSharedMemoryName + "  読み込みバイト数=" + nReadSize.ToString() + "バイト  エラーコード=" + clsWinAPI.GetLastError().ToString() );
					return false;
				}

				// A null or too-short buffer is replaced by a new array of exactly nReadSize
				// bytes, which the caller sees through ref. A longer buffer is reused, and bytes
				// past nReadSize keep their old contents.
				if( byteBuffer == null )
					byteBuffer = new byte[nReadSize];
				else {
					if( byteBuffer.Length < nReadSize )
						byteBuffer = new byte[nReadSize];
				}

				// Copies from the start of the mapping, so an nReadSize of 64 reads mapping bytes
				// 0 to 63 into byteBuffer[0] through byteBuffer[63].
				Marshal.Copy( mBaseAddress, byteBuffer, 0, (int)nReadSize );
				return true;

			} catch( System.Exception ex ) {
				System.Diagnostics.StackTrace objStackTrace = new System.Diagnostics.StackTrace();
				clsLogger.WriteLog( LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + System.Environment.NewLine + objStackTrace.ToString() );
				return false;

			} finally {
				// As on the write path, the view and this handle are released on every path,
				// including the early returns.
				try {
					if( mBaseAddress != IntPtr.Zero )
						UnmapViewOfFile( mBaseAddress );
					if( hFileMapping != IntPtr.Zero )
						CloseHandle( hFileMapping );

				} catch( System.Exception ex ) {
					System.Diagnostics.StackTrace objStackTrace = new System.Diagnostics.StackTrace();
					clsLogger.WriteLog( LogLevel.EXCEPTION, "例外エラー : " + ex.TargetSite.ToString() + " : " + ex.ToString() + System.Environment.NewLine + objStackTrace.ToString() );
				}
			}
		}
	}
}
