using System.IO;
using ApplicationSupport;
using DBGUI;

namespace NexusSpace
{
    /// <summary>
    /// A registered application: its name and its file, relative to Nexus.DllDir or in full.
    /// </summary>
    public class ApplicationDefinition : iSaveable
    {
        public string ApplicationName = "";
        public string Dll = "";
        private string ID = "";
        private Nexus Nexus;

        public ApplicationDefinition(Session Session, Nexus Nexus, DBGUIApp DBGUIApp)
        {
            this.Nexus = Nexus;
        }

        public string getID()
        {
            return ID;
        }

        public void setID(string ID)
        {
            this.ID = ID;
        }

        public string getApplicationName()
        {
            return ApplicationName;
        }

        /// <summary>
        /// The helper already loaded for this application, else the one Nexus loads from its file.
        /// </summary>
        public ApplicationHelper createApplicationHelper(ref bool Success)
        {
            ApplicationHelper AppHelper = Nexus.getApplicationHelper(ApplicationName);
            Success = AppHelper != null;
            if (AppHelper == null)
            {
                AppHelper = Nexus.initApplication(Path.Combine(Nexus.DllDir, Dll), null, ref Success);
            }
            return AppHelper;
        }

        public void delete()
        {
            Nexus.Context.remove(this);
        }
    }
}
