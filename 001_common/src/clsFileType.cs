/*
 * Classifies a path by its extension only: IsExecuteFile looks the upper-cased extension up in the
 * semicolon-separated PATHEXT environment variable, and IsShortcutFile compares it with .LNK. Both
 * turn any exception, such as one from a null path or an unset PATHEXT, into false.
 */
using System;
using System.Linq;
using Microsoft.VisualBasic;
using System.IO;

namespace common
{
	/// <summary>
	/// ファイルタイプ操作クラス
	/// </summary>
	public class clsFileType
	{
		/// <summary>
		/// 実行ファイルかどうかは、拡張子で判定する
		/// </summary>
		/// <returns>実行ファイルの場合はtrue、それ以外はfalse</returns>
		public static bool IsExecuteFile( string sFilePath )
		{
			try {
				string strExt = Path.GetExtension( sFilePath ).ToUpper();

				// A path with no extension, such as C:\tools\run, gives an empty extension and is
				// never treated as executable.
				if( string.IsNullOrEmpty( strExt ) )
					return false;

				if( Environment.GetEnvironmentVariable( "PATHEXT" ).ToUpper().Split( ';' ).Contains( strExt ) )
					return true;

				return false;

			} catch( Exception ) {
				System.Diagnostics.StackTrace objStackTrace = new System.Diagnostics.StackTrace();
				return false;
			}
		}

		/// <summary>
		/// 拡張子がショートカットファイルかどうかをチェック
		/// </summary>
		/// <returns>ショートカットファイルの場合はtrue、それ以外はfalse</returns>
		public static bool IsShortcutFile( string sFilePath )
		{
			try {
				//拡張子がショートカットか調べる
				if( Path.GetExtension( sFilePath ).ToUpper().Equals( ".LNK" ) )
					return true;

				return false;

			} catch( Exception ) {
				System.Diagnostics.StackTrace objStackTrace = new System.Diagnostics.StackTrace();
				return false;
			}
		}
	}
}
