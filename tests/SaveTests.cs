/*
 * Checks what the manager's OK and Cancel buttons persist, either by starting a second form on the
 * same folder or by reading Nexus.xml and Sales.db directly. OK asks whether to synchronize the
 * databases: Yes creates link tables in the source application's SQLite file, while No only saves
 * the configuration. Tables() opens Sales.db and lists its tables, so the tests can check which
 * link tables exist.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using ApplicationSupport;
using Mono.Data.Sqlite;
using Xunit;
using static NexusSpace.Tests.Helpers;

namespace NexusSpace.Tests
{
    public class SaveTests
    {
        /// <summary>
        /// The prompt that the OK tests expect before they answer Yes or No.
        /// </summary>
        private const string Question = "Do you want to synchronize the databáses?";

        /// <summary>
        /// Reads sqlite_master of Sales.db in Folder; the bound parameter limits the result to
        /// entries of type "table", so indexes and views are left out.
        /// </summary>
        private static List<string> Tables(string Folder)
        {
            List<string> Tables = new List<string>();
            using (SqliteConnection Connection = new SqliteConnection("Data Source=" + Path.Combine(Folder, "Sales.db")))
            {
                Connection.Open();
                SqliteCommand Command = Connection.CreateCommand();
                Command.CommandText = "SELECT name FROM sqlite_master WHERE type = @Type";
                Command.Parameters.AddWithValue("@Type", "table");
                using (SqliteDataReader Reader = Command.ExecuteReader()) while (Reader.Read()) Tables.Add(Reader.GetString(0));
            }
            return Tables;
        }

        [Fact]
        public void OkSavesWhatTheNextStartShows()
        {
            // The folder is kept so that a second Start can read back what the first one saved.
            string Folder = Registered("Sales", "Stock");
            using (frmApplicationManager Manager = Start(Folder))
            {
                NewLink(Manager, "Sales", "Stock", "Sold", "Stocked");
                Click(Tree(Manager, "tvLinks"), 120, 2);
                // These form edits, plus the load-on-startup flag set directly on Nexus, must all
                // survive OK.
                Get<CheckBox>(Manager, "chkSourceMandatory").Checked = true;
                Get<RadioButton>(Manager, "rbTargetDuplicate").Checked = true;
                Get<CheckBox>(Manager, "chkTargetFV").Checked = true;
                using (new Dialogs(Type("Sold to"))) Click(Manager, "bttnSourceCaption_Click");
                Nexus.Instance.setLoadOnStartup("Stock", true);
                // Answering No saves the configuration without creating tables.
                using (new Dialogs(Message(Question, "No"))) Click(Manager, "bttnOK_Click");
            }
            using (frmApplicationManager Manager = Start(Folder))
            {
                Assert.Equal(new List<string> { "Sales", "Stock" }, Texts(Tree(Manager, "tvApplications")));
                Assert.True(Nexus.Instance.loadOnStartup("Stock"));
                // After the restart there is exactly one AttachedTables entry, for the one link.
                Assert.Single(Nexus.Instance.AttachedTables);
                Tree(Manager, "tvApplications").setActiveNode(Node(Tree(Manager, "tvApplications"), "Sales"));
                // The edited source caption comes back next to the unchanged target name.
                Assert.Equal(new List<string> { "Stock (Sold to <-> Stocked)" }, Texts(Tree(Manager, "tvLinks")));
                Click(Tree(Manager, "tvLinks"), 120, 2);
                Assert.True(Get<CheckBox>(Manager, "chkSourceMandatory").Checked);
                Assert.True(Get<RadioButton>(Manager, "rbTargetDuplicate").Checked);
                Assert.True(Get<CheckBox>(Manager, "chkTargetFV").Checked);
                // chkSourceFV was never set, so it must come back unchecked; the flag of one end
                // must not carry over to the other.
                Assert.False(Get<CheckBox>(Manager, "chkSourceFV").Checked);
            }
        }

        [Fact]
        public void CancelSavesNothing()
        {
            string Folder = Registered("Sales", "Stock");
            // A byte-for-byte copy of the saved configuration, taken before any change.
            byte[] Saved = File.ReadAllBytes(Path.Combine(Folder, "Nexus.xml"));
            using (frmApplicationManager Manager = Start(Folder))
            {
                NewLink(Manager, "Sales", "Stock", "Sold", "Stocked");
                Click(Manager, "bttnCancel_Click");
            }
            // Cancel leaves Nexus.xml exactly as it was, even though a link was created.
            Assert.Equal(Saved, File.ReadAllBytes(Path.Combine(Folder, "Nexus.xml")));
        }

        [Fact]
        public void OkWithYesCreatesTheLinkTablesAgainWithoutError()
        {
            string Folder = Registered("Sales", "Stock");
            using (frmApplicationManager Manager = Start(Folder))
            {
                NewLink(Manager, "Sales", "Stock", "Sold", "Stocked");
                using (new Dialogs(Message(Question, "Yes"))) Click(Manager, "bttnOK_Click");
            }
            // Yes creates the link's table, SOLD_STOCKED, in the source application's database.
            Assert.Equal(new List<string> { "SOLD_STOCKED" }, Tables(Folder));
            // A second OK with Yes runs table creation again for a link that already has its
            // table; it must not fail and must not add a table.
            using (frmApplicationManager Manager = Start(Folder))
            {
                using (new Dialogs(Message(Question, "Yes"))) Click(Manager, "bttnOK_Click");
            }
            Assert.Equal(new List<string> { "SOLD_STOCKED" }, Tables(Folder));
        }

        [Fact]
        public void OkWithNoCreatesNoTableButSaves()
        {
            string Folder = Registered("Sales", "Stock");
            using (frmApplicationManager Manager = Start(Folder))
            {
                NewLink(Manager, "Sales", "Stock", "Sold", "Stocked");
                using (new Dialogs(Message(Question, "No"))) Click(Manager, "bttnOK_Click");
            }
            // File.Exists is used here rather than Tables(), because opening a SQLite connection
            // would create the file.
            Assert.False(File.Exists(Path.Combine(Folder, "Sales.db")));
            // The table name is still recorded in the saved configuration.
            Assert.Contains("SOLD_STOCKED", File.ReadAllText(Path.Combine(Folder, "Nexus.xml")));
        }
    }
}
