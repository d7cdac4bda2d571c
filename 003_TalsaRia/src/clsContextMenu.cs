/*
 * Shows the Windows shell context menu for one or more items that share a folder, with three
 * application items and a separator placed above the shell's own entries. DisplayContextMenu turns
 * the paths into shell item ID lists under their parent folder and asks that folder for one
 * IContextMenu covering all items. It then fills a popup menu and tracks it at the cursor. While
 * the menu is open, a NativeWindow subclass on the owner form forwards submenu messages to
 * IContextMenu2. The chosen ID decides the outcome: an application item goes to frmSearchWindow,
 * and a shell item is invoked through the shell. Menu handles and ID lists are freed in finally.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using common;

namespace TalsaRia
{
    /// <summary>
    /// エクスプローラーのコンテキストメニュー（シェルメニュー）を表示する
    /// </summary>
    /// <remarks>
    /// 同じフォルダにある項目のシェルメニューの先頭に、検索ウィンドウの「開く」「ファイルの場所を開く」「パスをコピー」を追加する。
    /// 追加項目の選択時は frmSearchWindow.CustomFunctionProc、それ以外はシェルのコマンドを実行する。
    /// </remarks>
    public static class clsContextMenu
    {
        #region Win32 API（シェル・メニュー）

        /// <summary>
        /// Method order must match the COM vtable, so members cannot be reordered or removed even
        /// when unused. Only ParseDisplayName, BindToObject and GetUIObjectOf are called here.
        /// </summary>
        [ComImport, Guid("000214E6-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface IShellFolder
        {
            void ParseDisplayName(IntPtr hwnd, IntPtr pbc, [MarshalAs(UnmanagedType.LPWStr)] string pszDisplayName, out uint pchEaten, out IntPtr ppidl, ref uint pdwAttributes);
            void EnumObjects(IntPtr hwnd, int grfFlags, out IntPtr ppenumIDList);
            void BindToObject(IntPtr pidl, IntPtr pbc, [In] ref Guid riid, out IShellFolder ppv);
            void BindToStorage(IntPtr pidl, IntPtr pbc, [In] ref Guid riid, out IntPtr ppv);
            [PreserveSig] int CompareIDs(IntPtr lParam, IntPtr pidl1, IntPtr pidl2);
            void CreateViewObject(IntPtr hwndOwner, [In] ref Guid riid, out IntPtr ppv);
            void GetAttributesOf(uint cidl, [MarshalAs(UnmanagedType.LPArray)] IntPtr[] apidl, ref uint rgfInOut);
            void GetUIObjectOf(IntPtr hwndOwner, uint cidl, [MarshalAs(UnmanagedType.LPArray)] IntPtr[] apidl, [In] ref Guid riid, IntPtr rgfReserved, out IContextMenu ppv);
        }

        [ComImport, Guid("000214E4-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface IContextMenu
        {
            /// <summary>
            /// With PreserveSig the HRESULT is returned instead of thrown. On success its low word
            /// is the number of command IDs the shell used. The caller ignores it.
            /// </summary>
            [PreserveSig] int QueryContextMenu(IntPtr hmenu, uint iMenu, uint idCmdFirst, uint idCmdLast, uint uFlags);
            void InvokeCommand(ref CMINVOKECOMMANDINFO pici);
            void GetCommandString(UIntPtr idCmd, uint uType, IntPtr pReserved, IntPtr pszName, uint cchMax);
        }

        /// <summary>サブメニュー（送る・プログラムから開く等）の作成に使う</summary>
        [ComImport, Guid("000214F4-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface IContextMenu2
        {
            [PreserveSig] int QueryContextMenu(IntPtr hmenu, uint iMenu, uint idCmdFirst, uint idCmdLast, uint uFlags);
            void InvokeCommand(ref CMINVOKECOMMANDINFO pici);
            void GetCommandString(UIntPtr idCmd, uint uType, IntPtr pReserved, IntPtr pszName, uint cchMax);
            /// <summary>
            /// The inherited IContextMenu methods are repeated first because the vtable of
            /// IContextMenu2 starts with them. HandleMenuMsg follows them.
            /// </summary>
            [PreserveSig] int HandleMenuMsg(uint uMsg, IntPtr wParam, IntPtr lParam);
        }

        /// <summary>
        /// Fields follow the Win32 CMINVOKECOMMANDINFO layout in order. cbSize must hold the struct
        /// size before InvokeCommand. lpParameters and lpDirectory are left null.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct CMINVOKECOMMANDINFO
        {
            public int cbSize;
            public uint fMask;
            public IntPtr hwnd;
            public IntPtr lpVerb;
            [MarshalAs(UnmanagedType.LPStr)] public string lpParameters;
            [MarshalAs(UnmanagedType.LPStr)] public string lpDirectory;
            public int nShow;
            public uint dwHotKey;
            public IntPtr hIcon;
        }

        [DllImport("shell32.dll")]
        private static extern int SHGetDesktopFolder(out IShellFolder ppshf);

        [DllImport("user32.dll")]
        private static extern IntPtr CreatePopupMenu();

        [DllImport("user32.dll")]
        private static extern bool DestroyMenu(IntPtr hMenu);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern bool InsertMenu(IntPtr hMenu, uint uPosition, uint uFlags, UIntPtr uIDNewItem, string lpNewItem);

        [DllImport("user32.dll")]
        private static extern uint TrackPopupMenuEx(IntPtr hmenu, uint fuFlags, int x, int y, IntPtr hwnd, IntPtr lptpm);

        /// <summary>
        /// These are static fields rather than constants because the COM calls take the IID by ref.
        /// </summary>
        private static Guid IID_IShellFolder = new Guid("000214E6-0000-0000-C000-000000000046");
        private static Guid IID_IContextMenu = new Guid("000214E4-0000-0000-C000-000000000046");
        /// <summary>
        /// Shell entries receive IDs 1 to 29999. TrackPopupMenuEx returns 0 when the menu is
        /// dismissed, so 0 is never a command.
        /// </summary>
        private const uint CMD_FIRST = 1;
        private const uint CMD_LAST = 29999;    // 追加項目のID(MenuTop)と重ならない範囲
        private const uint CMF_EXPLORE = 0x00000004;
        private const uint CMF_EXTENDEDVERBS = 0x00000100;
        private const uint MF_BYPOSITION = 0x00000400;
        private const uint MF_STRING = 0x00000000;
        private const uint MF_SEPARATOR = 0x00000800;
        private const uint TPM_RETURNCMD = 0x0100;
        private const uint TPM_RIGHTBUTTON = 0x0002;
        /// <summary>
        /// These are the messages an owner-drawn or lazily filled shell submenu needs to receive.
        /// </summary>
        private const int WM_INITMENUPOPUP = 0x0117;
        private const int WM_DRAWITEM = 0x002B;
        private const int WM_MEASUREITEM = 0x002C;
        private const int SW_SHOWNORMAL = 1;

        #endregion

        /// <summary>
        /// メニュー表示中のサブメニュー用メッセージをシェルに渡す
        /// </summary>
        private class clsMenuMessageWindow : NativeWindow
        {
            /// <summary>
            /// Set only while a menu is tracked. When it is null, every message passes through
            /// unchanged.
            /// </summary>
            public IContextMenu2 contextMenu2;

            protected override void WndProc(ref Message m)
            {
                // Forwarded messages return without calling base, so the owner form does not also
                // handle them while the handle is assigned.
                if (contextMenu2 != null && (m.Msg == WM_INITMENUPOPUP || m.Msg == WM_DRAWITEM || m.Msg == WM_MEASUREITEM))
                {
                    contextMenu2.HandleMenuMsg((uint)m.Msg, m.WParam, m.LParam);
                    return;
                }
                base.WndProc(ref m);
            }
        }

        /// <summary>
        /// 同じフォルダにある項目のエクスプローラーのコンテキストメニューをマウス位置に表示する
        /// </summary>
        /// <param name="owner">検索ウィンドウ</param>
        /// <param name="bShowAllMenu">true:拡張メニューも表示（Shift押下時）</param>
        /// <param name="listPath">項目のフルパス（同じフォルダ）</param>
        /// <param name="sMenuOpen">追加項目「開く」の文字</param>
        /// <param name="sMenuOpenFileHere">追加項目「ファイルの場所を開く」の文字</param>
        /// <param name="sMenuCopyPath">追加項目「パスをコピー」の文字</param>
        public static void DisplayContextMenu(Form owner, bool bShowAllMenu, List<string> listPath, string sMenuOpen, string sMenuOpenFileHere, string sMenuCopyPath)
        {
            // Entries stay IntPtr.Zero until parsed, so finally can free the whole array even when
            // parsing fails partway.
            IntPtr[] pidlList = new IntPtr[listPath.Count];
            IntPtr pidlFolder = IntPtr.Zero;
            IntPtr hMenu = IntPtr.Zero;
            clsMenuMessageWindow menuWindow = new clsMenuMessageWindow();
            try
            {
                uint nEaten = 0;
                uint nAttribute = 0;
                // フォルダのシェルフォルダを取得し、その中の各項目のIDリストからメニューを作る
                IShellFolder desktopFolder;
                SHGetDesktopFolder(out desktopFolder);
                // Only the folder of the first path is parsed. The remaining paths are resolved by
                // file name under that folder, so they must all be in it. An empty list throws
                // here, the exception is logged, and no menu appears.
                desktopFolder.ParseDisplayName(owner.Handle, IntPtr.Zero, Path.GetDirectoryName(listPath[0]), out nEaten, out pidlFolder, ref nAttribute);
                IShellFolder parentFolder;
                desktopFolder.BindToObject(pidlFolder, IntPtr.Zero, ref IID_IShellFolder, out parentFolder);
                for (int nIndex = 0; nIndex < listPath.Count; nIndex++)
                {
                    // nAttribute is passed as 0, so no attributes are requested. Each pidl is
                    // relative to parentFolder, which GetUIObjectOf below requires.
                    parentFolder.ParseDisplayName(owner.Handle, IntPtr.Zero, Path.GetFileName(listPath[nIndex]), out nEaten, out pidlList[nIndex], ref nAttribute);
                }
                IContextMenu contextMenu;
                // A single IContextMenu for all the pidls makes the shell offer its
                // multi-selection commands.
                parentFolder.GetUIObjectOf(owner.Handle, (uint)pidlList.Length, pidlList, ref IID_IContextMenu, IntPtr.Zero, out contextMenu);

                hMenu = CreatePopupMenu();
                // Application items take positions 0 to 2 with MenuTop IDs, which lie above
                // CMD_LAST so they cannot collide with shell IDs.
                InsertMenu(hMenu, 0, MF_BYPOSITION | MF_STRING, (UIntPtr)(uint)MenuTop.Open, sMenuOpen);
                InsertMenu(hMenu, 1, MF_BYPOSITION | MF_STRING, (UIntPtr)(uint)MenuTop.OpenFileHere, sMenuOpenFileHere);
                InsertMenu(hMenu, 2, MF_BYPOSITION | MF_STRING, (UIntPtr)(uint)MenuTop.CopyPath, sMenuCopyPath);
                InsertMenu(hMenu, 3, MF_BYPOSITION | MF_SEPARATOR, UIntPtr.Zero, null);
                // The shell inserts its entries from position 4, after the separator, using IDs
                // between CMD_FIRST and CMD_LAST. CMF_EXTENDEDVERBS adds the verbs normally shown
                // only when Shift is held.
                contextMenu.QueryContextMenu(hMenu, 4, CMD_FIRST, CMD_LAST, CMF_EXPLORE | (bShowAllMenu ? CMF_EXTENDEDVERBS : 0));

                // The cast gives null when the shell object lacks IContextMenu2, and then nothing
                // is forwarded.
                menuWindow.contextMenu2 = contextMenu as IContextMenu2;
                // The owner window is subclassed for the duration of tracking, because the popup
                // sends its menu messages to the owner hwnd passed below.
                menuWindow.AssignHandle(owner.Handle);
                // TPM_RETURNCMD makes the call return the chosen ID instead of posting WM_COMMAND.
                // The call blocks until the menu closes.
                uint nCommand = TrackPopupMenuEx(hMenu, TPM_RETURNCMD | TPM_RIGHTBUTTON, Cursor.Position.X, Cursor.Position.Y, owner.Handle, IntPtr.Zero);
                clsLogger.WriteLog(LogLevel.DEBUG, "エクスプローラーメニュー選択 : " + nCommand.ToString());

                // Example: a MenuTop ID above 29999 goes to CustomFunctionProc. ID 7 falls within
                // the shell range. A return of 0 (dismissed) matches neither branch, so nothing
                // runs.
                if (nCommand > CMD_LAST)
                {
                    // 検索ウィンドウの追加項目
                    frmSearchWindow.CustomFunctionProc(owner, nCommand);
                }
                else if (nCommand >= CMD_FIRST)
                {
                    CMINVOKECOMMANDINFO invokeInfo = new CMINVOKECOMMANDINFO();
                    invokeInfo.cbSize = Marshal.SizeOf(invokeInfo);
                    invokeInfo.hwnd = owner.Handle;
                    // The verb is passed as an offset from idCmdFirst rather than a string. ID 7
                    // becomes offset 6, because QueryContextMenu numbered from CMD_FIRST = 1.
                    invokeInfo.lpVerb = (IntPtr)(nCommand - CMD_FIRST);
                    invokeInfo.nShow = SW_SHOWNORMAL;
                    contextMenu.InvokeCommand(ref invokeInfo);
                }
            }
            catch (Exception ex)
            {
                StackTrace st = new StackTrace();
                clsLogger.WriteLog(LogLevel.EXCEPTION, "例外エラー : " + ex.ToString() + Environment.NewLine + st.ToString());
            }
            finally
            {
                // Releasing first restores the owner window's own message handling. This runs even
                // after an exception.
                menuWindow.ReleaseHandle();
                if (hMenu != IntPtr.Zero)
                {
                    DestroyMenu(hMenu);
                }
                // Each pidl was allocated by the shell and must be freed with the COM allocator.
                // Zero entries are ignored by FreeCoTaskMem.
                foreach (IntPtr pidl in pidlList)
                {
                    Marshal.FreeCoTaskMem(pidl);
                }
                Marshal.FreeCoTaskMem(pidlFolder);
            }
        }
    }
}
