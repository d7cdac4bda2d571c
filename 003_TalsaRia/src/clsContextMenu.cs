using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace TalsaRia
{
    public static class clsContextMenu
    {
        public static void DisplayContextMenu(Form owner, bool bShowAllMenu, List<string> listPath, string sMenuOpen, string sMenuOpenFileHere, string sMenuCopyPath) { throw new NotImplementedException(); }
    }
}
