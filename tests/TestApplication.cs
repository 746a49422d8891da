using System.Collections;
using System.IO;
using ApplicationSupport;
using DBCAPI;
using DBGUI;

namespace NexusSpace.Tests
{
    /// <summary>
    /// An application for Nexus, named after its file: its session and its database take that name,
    /// and it offers one link set, "Items".
    /// </summary>
    public class TestApplication : iNexus
    {
        public ArrayList LinkSets = new ArrayList();
        private Session Session;
        private DataBase DB;

        public TestApplication()
        {
            string Name = Path.GetFileNameWithoutExtension(GetType().Assembly.Location);
            Session = new Session(Name);
            Session.DBCAPIApp = new DBCAPIApp();
            Session.DBGUIApp = new DBGUIApp();
            DB = new DataBase(Name);
            NexusLinkSet Items = new NexusLinkSet();
            Items.ID = "Items";
            Items.ClassDefinitions.Add(Name + ".Item");
            LinkSets.Add(Items);
        }

        public ArrayList getLinkSets()
        {
            return LinkSets;
        }

        public Session getSession()
        {
            return Session;
        }

        public DataBase getDB()
        {
            return DB;
        }
    }
}
