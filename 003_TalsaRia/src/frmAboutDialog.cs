using System;
using System.Windows.Forms;

namespace TalsaRia
{
    public class frmAboutDialog : Form
    {
        public static frmAboutDialog Instance() { throw new NotImplementedException(); }
    }
}
