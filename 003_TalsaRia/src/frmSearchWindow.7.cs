using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace TalsaRia
{
    // TEMPORARY SKELETON (lead): to be replaced with the real members.
    public enum MenuTop : uint { Open = 30002, Delete = 30005, ProperyDialog = 30007, CopyPath = 30012 }
    public enum ToolbarButtonType : uint { TBB_APPLICATION_START_AND_FILE_OPEN }

    public partial class frmSearchWindow
    {
        private void menuItem_Click(object sender, EventArgs e) { throw new NotImplementedException(); }
        private bool IsUpdateSendToFolder(ref DateTime dtUpdateTime) { throw new NotImplementedException(); }
        private void UpdateSendToMenu(string[] sProgramPathList, ref ToolStripMenuItem menuItemSend, ref ToolStripMenuItem menuItemProgram) { throw new NotImplementedException(); }
        private void UpdateMenubar() { throw new NotImplementedException(); }
        private void InitMenuBar() { throw new NotImplementedException(); }
        private void InitListView() { throw new NotImplementedException(); }
        private void SetListViewHeader() { throw new NotImplementedException(); }
        private void DisplayStatusBarCount() { throw new NotImplementedException(); }
        private static void CustomFunctionProc(IWin32Window owner, uint nCommandID) { throw new NotImplementedException(); }
    }
}
