using System;
using System.IO;
using System.Windows.Forms;
using ApplicationSupport;
using DBCAPI;
using DBGUI;

namespace NexusSpace
{
    static class Program
    {
        /// <summary>
        /// Starts Nexus on the folder given as the first argument, else on NexusData beside the
        /// program.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.Run(start(args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "NexusData")));
        }

        /// <summary>
        /// Creates Nexus on Folder, reads its saved state, loads its load-on-startup applications and
        /// returns the Application Manager, filled.
        /// </summary>
        internal static frmApplicationManager start(string Folder)
        {
            Session Session = new Session("Nexus");
            DBGUIApp DBGUIApp = new DBGUIApp();
            DBCAPIApp DBCAPIApp = new DBCAPIApp();
            Nexus Nexus = new Nexus(Session, DBGUIApp, DBCAPIApp, Folder);
            Nexus.load();
            frmApplicationManager Manager = new frmApplicationManager(Session, Nexus, DBGUIApp);
            Manager.reload();
            return Manager;
        }
    }
}
