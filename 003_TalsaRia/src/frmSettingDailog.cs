using System;
using System.Windows.Forms;

namespace TalsaRia
{
    public class frmSettingDailog : Form
    {
        public static frmSettingDailog Instance() { throw new NotImplementedException(); }
    }
}
