using System;
using System.Windows.Forms;

namespace TalsaRia
{
    public class frmSelectDriveDialog : Form
    {
        public frmSelectDriveDialog(bool bStartup) { throw new NotImplementedException(); }
        public static bool IsNewNtfsDrive(string[] sSearchDriveList, string[] sNoSearchDriveList) { throw new NotImplementedException(); }
    }
}
