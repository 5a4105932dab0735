using System;
using System.Windows.Forms;
using IWshRuntimeLibrary;
using System.Runtime.CompilerServices;

namespace Common
{
    public class Desktop
    {
        private readonly string lnkName;
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CreateShortCut()
        {
            string strDeskTop = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            dynamic shell = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("72C24DD5-D70A-438B-8A42-98424B88AFB8")));
            IWshShortcut shortcut = shell.CreateShortcut(strDeskTop + lnkName);
            shortcut.TargetPath = Application.ExecutablePath;
            shortcut.Arguments = "";
            shortcut.Description = "bili.live";
            shortcut.WorkingDirectory = Application.StartupPath;
            shortcut.WindowStyle = 1;
            shortcut.Save();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RemoveShortCut()
        {
            string strDeskTop = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            System.IO.File.Delete(strDeskTop + lnkName);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Desktop()
        {
            lnkName = "\\bili.live.lnk";
        }
    }
}
