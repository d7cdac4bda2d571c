/*
 * Normalises folder strings. PreparePath drops one trailing separator unless the string has three
 * characters or fewer, and GetFolderAndFilePath joins a folder and a file name, adding a separator
 * only when the folder lacks one. Both return an empty string on empty input or on an exception.
 */
using System;
using System.IO;

namespace common
{
	/// <summary>
	/// フォルダパスを加工する
	/// </summary>
	public class clsPrepareFolderPath
	{
		/// <summary>
		/// ルート以外のパスの末尾の\を取り除く
		/// </summary>
		/// <param name="sFolderPath">フォルダパス</param>
		/// <returns>末尾の"\"を取り除いたフォルダパス（ルートの場合はそのまま）</returns>
		public static string PreparePath( string sFolderPath )
		{
			try {
				//答えは、ルートの場合"\"、それ以外は"\"なしにしたい
				if( string.IsNullOrEmpty( sFolderPath ) )
					return "";

				// Strings of three characters or fewer are kept as they are, so the drive root C:\
				// keeps its separator while C:\Data\ becomes C:\Data.
				if( sFolderPath.Length <= 3 )
					return sFolderPath;

				//最終文字の"\"を除去
				if( Path.DirectorySeparatorChar.ToString().CompareTo( sFolderPath.Substring( sFolderPath.Length - 1, 1 ) ) == 0 ) {
					// Only one character is removed, so C:\Data\\ becomes C:\Data\.
					int iLength = sFolderPath.Length - 1;
					return sFolderPath.Substring( 0, iLength );
				}

				return sFolderPath;

			} catch( Exception ) {
				System.Diagnostics.StackTrace objStackTrace = new System.Diagnostics.StackTrace();
				return "";
			}
		}

		/// <summary>
		/// 親フォルダとファイル名を連結する
		/// </summary>
		/// <param name="sParentFolder">親フォルダパス</param>
		/// <param name="sFileName">ファイル名</param>
		/// <returns>親フォルダとファイル名を連結したパス</returns>
		public static string GetFolderAndFilePath( string sParentFolder, string sFileName )
		{
			try {
				if( string.IsNullOrEmpty( sParentFolder ) || string.IsNullOrEmpty( sFileName ) )
					return "";
				//最終文字の"\"がなければつけてやる
				if( sParentFolder.Substring( sParentFolder.Length - 1, 1 ).CompareTo( Path.DirectorySeparatorChar.ToString() ) != 0 ) {
					sParentFolder += Path.DirectorySeparatorChar.ToString();
				}

				return sParentFolder + sFileName;

			} catch( Exception ) {
				System.Diagnostics.StackTrace objStackTrace = new System.Diagnostics.StackTrace();
				return "";

			}
		}
	}
}
