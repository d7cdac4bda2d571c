/*
 * Declares a managed view of a COM shortcut interface, so .NET code can read the shortcut's full
 * path and read or write its target path, each passed as a BSTR string.
 */
namespace IWshRuntimeLibrary
{
	/// <summary>
	/// ComImport with this GUID binds the interface to the COM type, and TypeIdentifier lets the
	/// runtime match it by that GUID, so the GUID must stay as written.
	/// </summary>
	[System.Runtime.InteropServices.ComImport]
	[System.Reflection.DefaultMember("FullName")]
	[System.Runtime.InteropServices.Guid("F935DC23-1CF0-11D0-ADB9-00C04FD58A0B")]
	[System.Runtime.InteropServices.TypeIdentifier]
	public interface IWshShortcut
	{
		[System.Runtime.InteropServices.DispId(0)]
		string FullName { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
			[System.Runtime.InteropServices.DispId(0)]
			[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
			get; }

		[System.Runtime.InteropServices.DispId(1005)]
		string TargetPath { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
			[System.Runtime.InteropServices.DispId(1005)]
			[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
			get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
			[System.Runtime.InteropServices.DispId(1005)]
			[param: System.Runtime.InteropServices.In]
			[param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
			set; }
	}
}
