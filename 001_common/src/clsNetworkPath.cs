/*
 * Splits a UNC path such as \\pc\share\a\b into a machine name, a share name and a sub-folder
 * string that ends in a separator. The ref outputs are written only on success. False means the
 * first character is not the separator, there are fewer than four parts, or the input threw, as
 * null or empty input does.
 */
using System;
using System.IO;

namespace common
{
	/// <summary>
	/// ネットワークパス操作クラス
	/// </summary>
	public class clsNetworkPath
	{
		/// <summary>
		/// ネットワークパスを文字列に分解
		/// </summary>
		/// <param name="sNetworkComputerPath">ネットワークパス</param>
		/// <param name="sNetworkComputerName">マシン名</param>
		/// <param name="sSharedName">共有名</param>
		/// <param name="sSubFolder">サブフォルダ</param>
		/// <returns>true:成功</returns>
		public static bool SplitNetworkPath( string sNetworkComputerPath, ref string sNetworkComputerName, ref string sSharedName, ref string sSubFolder )
		{
			try {
				string strHeader = sNetworkComputerPath.Substring( 0, 1 );
				if( !strHeader.Equals( Path.DirectorySeparatorChar.ToString() ) ) {
					return false;
				}


				//分解するパスを\で切り出し
				string[] array = sNetworkComputerPath.Split( Path.DirectorySeparatorChar );
				if( array.Length < 4 ) {
					return false;
				}


				sNetworkComputerName = array[2];				//マシン名
				sSharedName = array[3];							//共有名
				sSubFolder = "";

				// The first blank part stops the loop, so \\pc\share\a\\b yields a\ and drops b,
				// and a trailing separator adds nothing.
				for( int i = 4; i < array.Length; i++ ) {
					if( string.IsNullOrEmpty( array[i].Trim() ) ) {
						break;
					}

					sSubFolder += array[i].Trim() + Path.DirectorySeparatorChar.ToString();
				}

				return true;

			} catch( Exception ) {
				System.Diagnostics.StackTrace objStackTrace = new System.Diagnostics.StackTrace();
				return false;
			}
		}
	}
}
