/*
 * Finds the machine's IPv4 address, either as text or as a packed 32-bit number.
 * GetLocalAddressString gathers two candidate lists and picks from them: IPv4 unicast addresses of
 * adapters that have a non-zero gateway, and non-loopback IPv4 addresses resolved for the host
 * name. GetLocalAddress passes that string to GetIpAddressNumber. Every method returns 0 or an
 * empty string instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Net.NetworkInformation;

namespace common
{
	/// <summary>
	/// IPアドレス操作クラス
	/// </summary>
	public class clsIPAddress
	{
		/// <summary>
		/// ローカルに設定されているIPアドレスを取得する
		/// </summary>
		///<returns>IPアドレスの番号（例：192.168.0.1の場合 : 0xC0A80001）</returns>
		public static uint GetLocalAddress()
		{
			try {
				return GetIpAddressNumber( GetLocalAddressString() );

			} catch( Exception ) {
				System.Diagnostics.StackTrace objStackTrace = new System.Diagnostics.StackTrace();
				return 0;
			}
		}

		/// <summary>
		/// ローカルに設定されているIPアドレスを取得する
		/// </summary>
		///<returns>ローカルのIPアドレス（例：192.168.0.1）</returns>
		public static string GetLocalAddressString()
		{
			try {
				List<string> listHasGateway = new List<string>();

				// ゲートウェイのあるIPアドレスをローカルアドレスとする
				foreach( NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces() ) {
					foreach( GatewayIPAddressInformation gateway in adapter.GetIPProperties().GatewayAddresses ) {
						string strGateway = gateway.Address.ToString();

						if( strGateway.CompareTo( "0.0.0.0" ) != 0 ) {
							foreach( UnicastIPAddressInformation unicast in adapter.GetIPProperties().UnicastAddresses ) {
								if( ( unicast.Address.AddressFamily == AddressFamily.InterNetwork ) && ( unicast.AddressPreferredLifetime > 0 ) ) {
									listHasGateway.Add( unicast.Address.ToString() );
								}
							}
						}
					}
				}

				List<string> listHost = new List<string>();

				foreach( IPAddress addr in Dns.GetHostAddresses( Dns.GetHostName() ) ) {
					if( addr.AddressFamily == AddressFamily.InterNetwork ) {
						if( !IPAddress.IsLoopback( addr ) )
							listHost.Add( addr.ToString() );
					}
				}

				// Choice order: with no candidates the result is an empty string, and when one
				// list is empty the result is the first entry of the other. Otherwise the first
				// host-name address that also appears in the gateway list wins, and if none does,
				// the first host-name address is used.
				if( listHasGateway.Count == 0 && listHost.Count == 0 )
					return "";

				if( listHasGateway.Count == 0 )
					return listHost[0];

				if( listHost.Count == 0 )
					return listHasGateway[0];

				foreach( string strIp in listHost ) {
					if( listHasGateway.Contains( strIp ) )
						return strIp;
				}

				return listHost[0];

			} catch( Exception ) {
				System.Diagnostics.StackTrace objStackTrace = new System.Diagnostics.StackTrace();
				return "";
			}
		}

		/// <summary>
		/// IPアドレスからIPアドレスの数値を取得
		/// </summary>
		/// <param name="sIpAddress">IPアドレス（例：192.168.0.1）</param>
		/// <returns>IPアドレスの番号（例：192.168.0.1の場合 : 0xC0A80001）</returns>
		public static uint GetIpAddressNumber( string sIpAddress )
		{
			try {
				if( string.IsNullOrEmpty( sIpAddress ) )
					return 0;

				string[] arrayIpAddress = sIpAddress.Split(new char[]{'.'});
				if( arrayIpAddress.Length != 4 )
					return 0;

				string sHex = "";
				foreach( string strVal in arrayIpAddress ) {
					sHex += string.Format( "{0:X2}", Convert.ToInt32( strVal ) );
				}

				return Convert.ToUInt32( "0x" + sHex, 16 );

			} catch( Exception ) {
				System.Diagnostics.StackTrace objStackTrace = new System.Diagnostics.StackTrace();
				return 0;
			}
		}
	}
}
