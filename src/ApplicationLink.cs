using ApplicationSupport;

namespace NexusSpace
{
    /// <summary>
    /// A link from a link set of one application to a link set of another, through the link table
    /// DataTable in DataBase. Link is its definition, bound by Nexus.initContexts.
    /// </summary>
    public class ApplicationLink : iSaveable
    {
        public string DataBase = "";
        public string DataTable = "";
        public string Source_LinkName = "";
        public string Target_LinkName = "";
        public string SourceApplication = "";
        public string TargetApplication = "";
        public string SourceLinkSet = "";
        public string TargetLinkSet = "";
        public Translation SourceCaption = new Translation("");
        public Translation TargetCaption = new Translation("");
        public bool Source_ShowInTab = false;
        public bool Target_ShowInTab = false;
        public DBCAPI.DBLinkDefinition Link;
        private string ID = "";
        private Session Session;

        public ApplicationLink(Session Session)
        {
            this.Session = Session;
        }

        public string getID()
        {
            return ID;
        }

        public void setID(string ID)
        {
            this.ID = ID;
        }

        public void delete()
        {
            Session.Context.remove(this);
        }

        public override string ToString()
        {
            return Source_LinkName + " <-> " + Target_LinkName;
        }
    }
}
