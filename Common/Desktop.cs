/*
 * Creates or deletes a desktop shortcut, named by lnkName, that starts the running executable.
 */
using System;
using System.Windows.Forms;
using IWshRuntimeLibrary;

namespace Common
{
    public class Desktop
    {
        private readonly string lnkName;
        public void CreateShortCut()
        {
            string strDeskTop = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            // Creates the COM object for this CLSID late-bound through dynamic, so CreateShortcut
            // is resolved at run time.
            dynamic shell = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("72C24DD5-D70A-438B-8A42-98424B88AFB8")));
            // lnkName begins with a backslash, so plain concatenation yields a path inside the
            // desktop folder.
            IWshShortcut shortcut = shell.CreateShortcut(strDeskTop + lnkName);
            shortcut.TargetPath = Application.ExecutablePath;
            shortcut.Arguments = "";
            shortcut.Description = "bili.live";
            shortcut.WorkingDirectory = Application.StartupPath;
            shortcut.WindowStyle = 1;
            shortcut.Save();
        }
        public void RemoveShortCut()
        {
            string strDeskTop = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            // File.Delete does not throw when the shortcut is already gone.
            System.IO.File.Delete(strDeskTop + lnkName);
        }
        public Desktop()
        {
            lnkName = "\\bili.live.lnk";
        }
    }
}
