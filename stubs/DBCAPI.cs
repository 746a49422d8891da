// Stand-in for the maker's DBCAPI library: an application's link definitions and its databases, each
// kept as an SQLite file.
using System.Collections;
using System.IO;
using System.Text.RegularExpressions;
using ApplicationSupport;
using DBGUI;

namespace DBCAPI
{
    public class DBCAPIApp
    {
        public ArrayList LinkDefinitions = new ArrayList();
        public Context Context = new Context();
    }

    public class DataBase
    {
        /// <summary>
        /// The folder that holds the database files.
        /// </summary>
        public static string Folder = "";
        public string Name;

        public DataBase(string Name)
        {
            this.Name = Name;
        }

        public static string getFile(string Name)
        {
            return Path.Combine(Folder, Name + ".db");
        }
    }

    /// <summary>
    /// The definition of a link between the classes of two applications, whose linked pairs stand in
    /// a link table of its database.
    /// </summary>
    public class DBLinkDefinition : iSaveable
    {
        public enum DuplicationBehavior { None, Keep, Duplicate }

        public string DataBase = "";
        public string DataTable = "";
        public string DataClass = "";
        public string Source_LinkName = "";
        public string Target_LinkName = "";
        public Translation SourceCaption = new Translation("");
        public Translation TargetCaption = new Translation("");
        public bool Source_Mandatory = false;
        public bool Target_Mandatory = false;
        public bool Source_MultiResult = false;
        public bool Target_MultiResult = false;
        public bool Source_LivesFromTarget = false;
        public bool Target_LivesFromSource = false;
        public DuplicationBehavior Source_DuplicationBehavior = DuplicationBehavior.None;
        public DuplicationBehavior Target_DuplicationBehavior = DuplicationBehavior.None;
        public ArrayList Sources = new ArrayList();
        public ArrayList Targets = new ArrayList();
        public TableDefinition Table;
        private string ID = "";

        public DBLinkDefinition(Session Session, DBCAPIApp DBCAPIApp, DBGUIApp DBGUIApp)
        {
        }

        public string getID()
        {
            return ID;
        }

        public void setID(string ID)
        {
            this.ID = ID;
        }

        /// <summary>
        /// Settles the link table: without a name it is named after both link names, upper-cased,
        /// with an underscore for each character that is not a letter or a digit. Its table holds
        /// the IDs of the linked source and target objects.
        /// </summary>
        public void build()
        {
            if (DataTable == "") DataTable = Regex.Replace((Source_LinkName + "_" + Target_LinkName).ToUpper(), @"[^\w]", "_");
            Table = new TableDefinition(DataBase, DataTable, "SOURCE_ID", "TARGET_ID");
            Table.Caption.Default = DataClass;
        }

        public void save(Context Context)
        {
            Context.save(this);
        }
    }
}
