using System;

namespace TalsaRia
{
    public class clsTerminalSocket
    {
        public clsTerminalSocket() { throw new NotImplementedException(); }
        public bool IsRunning() { throw new NotImplementedException(); }
        public void Stop() { throw new NotImplementedException(); }
    }
}
