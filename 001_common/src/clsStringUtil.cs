///****************************************************************************
/// <summary>共通文字列クラス</summary>
/// <remarks>
/// </remarks>
///****************************************************************************
namespace common
{
	public class clsStringUtil
	{
		/// <summary>
		/// Has no fields or other members, so an instance carries no state and does nothing.
		/// </summary>
		public clsStringUtil()
		{
		}

	}
}
