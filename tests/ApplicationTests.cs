/*
 * Tests of the application manager that drive its handlers and answer its dialogs with scripted
 * steps, then check the tree rows, the session objects and the helpers held by Nexus.Instance.
 * Each test starts the program on a new temp folder, either empty (NewFolder) or with saved state
 * that already registers applications (Registered), and disposes the manager at the end.
 * Application DLLs come from compiling TestApplication.cs under each name, so "Sales" and "Stock"
 * are separate assemblies of the same code. One test saves settings and builds a second Nexus over
 * the same folder to see what a later start reads back.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using ApplicationSupport;
using DBGUI;
using Xunit;
using static NexusSpace.Tests.Helpers;

namespace NexusSpace.Tests
{
    public class ApplicationTests
    {
        [Fact]
        public void OpenApplicationRegistersLoadsAndListsIt()
        {
            using (frmApplicationManager Manager = Start(NewFolder()))
            {
                // The DLL is compiled once per name and copied into DllDir, and the file dialog is
                // answered with that copied path.
                string File = AddApplication(Nexus.Instance, "Sales");
                using (new Dialogs(OpenFile(File))) Click(Manager, "OpenApplication");

                // Texts reads the rows in display order, so this also shows that no other row was
                // added.
                Assert.Equal(new List<string> { "Sales" }, Texts(Tree(Manager, "tvApplications")));
                ApplicationDefinition AppDef = (ApplicationDefinition)Nexus.Session.getObject("AppDef.Interface.Sales");
                Assert.Equal("Sales.dll", AppDef.Dll);
                // The Applications key is "SALES" for an application named "Sales", so the test
                // expects helpers to be keyed by the upper-case name.
                ApplicationHelper AppHelper = (ApplicationHelper)Nexus.Instance.Applications["SALES"];
                Assert.Equal(File, AppHelper.ApplicationPath);
                Assert.Equal("NexusSpace.Tests.TestApplication", AppHelper.NameSpaceAndType);
                // The created Interface object must be exactly of InterfaceType, not merely
                // assignable to it.
                Assert.Equal(AppHelper.InterfaceType, AppHelper.Interface.GetType());
                // The assembly name is "Sales" because the compiled output file is Sales.dll.
                Assert.Equal("Sales", AppHelper.InterfaceAssembly.GetName().Name);
            }
        }

        [Fact]
        public void OpeningAnApplicationAgainOrOneThatCannotLoadOnlyTellsTheUser()
        {
            using (frmApplicationManager Manager = Start(NewFolder()))
            {
                string Sales = AddApplication(Nexus.Instance, "Sales");
                string Broken = Path.Combine(Nexus.Instance.DllDir, "Broken.dll");
                // Plain text under a .dll name, so loading it has to fail.
                File.WriteAllText(Broken, "no assembly");
                // Two clicks but three steps: the first open of Sales is expected to show no
                // message, and the second only the restart notice. Dispose fails if any step is
                // left unused.
                using (new Dialogs(OpenFile(Sales), OpenFile(Sales), Message("The changes will take place after restart of Nexus.")))
                {
                    Click(Manager, "OpenApplication");
                    Click(Manager, "OpenApplication");
                }
                // Likewise, both opens of the broken file must use up these three steps between
                // them, with the load failure reported as a message.
                using (new Dialogs(OpenFile(Broken), OpenFile(Broken), Message("Info: This Application could not be loaded!")))
                {
                    Click(Manager, "OpenApplication");
                    Click(Manager, "OpenApplication");
                }
                // Neither the repeated open nor the broken file may add a row or a helper.
                Assert.Equal(new List<string> { "Sales" }, Texts(Tree(Manager, "tvApplications")));
                Assert.Null(Nexus.Instance.getApplicationHelper("Broken"));
            }
        }

        [Fact]
        public void DeleteRemovesTheActiveApplication()
        {
            using (frmApplicationManager Manager = Start(Registered("Sales", "Stock")))
            {
                // Delete acts on the active node, so the Sales row is selected first by finding it
                // among the tree's rows.
                Tree(Manager, "tvApplications").setActiveNode(Node(Tree(Manager, "tvApplications"), "Sales"));
                Click(Manager, "DeleteApplication");

                Assert.Equal(new List<string> { "Stock" }, Texts(Tree(Manager, "tvApplications")));
                // Deletion must remove the saved definition of Sales from the session and leave
                // Stock's in place.
                Assert.Null(Nexus.Session.getObject("AppDef.Interface.Sales"));
                Assert.NotNull(Nexus.Session.getObject("AppDef.Interface.Stock"));
            }
        }

        [Fact]
        public void LoadOnStartupIsSavedAndLoadsOnlyThoseApplicationsAtTheNextStart()
        {
            string Folder = Registered("Sales", "Stock");
            using (frmApplicationManager Manager = Start(Folder))
            {
                // The lower-case "sales" is later read back as "Sales", so the setting is expected
                // to ignore case.
                Nexus.Instance.setLoadOnStartup("sales", true);
                // Only open-on-startup is set for Stock; the asserts below check that this neither
                // turns on load-on-startup nor loads Stock.
                Nexus.Instance.setOpenOnStartup("Stock", true);
                Nexus.Instance.save();
            }
            // A second Nexus over the same folder reads only what save wrote, apart from the state
            // of the running instance.
            Nexus Started = new Nexus(new Session("Nexus"), new DBGUIApp(), new DBCAPI.DBCAPIApp(), Folder);
            Started.load();
            Assert.True(Started.loadOnStartup("Sales"));
            Assert.False(Started.loadOnStartup("Stock"));
            // After load, SALES must be the only key.
            Assert.Equal(new object[] { "SALES" }, new ArrayList(Started.Applications.Keys).ToArray());
        }

        [Fact]
        public void HelpersAreFoundByNameAndLoadedOnce()
        {
            using (frmApplicationManager Manager = Start(Registered("Sales")))
            {
                // Mixed case "sALES" must still find the Sales helper.
                ApplicationHelper Loaded = Nexus.Instance.getApplicationHelper("sALES");
                Assert.NotNull(Loaded);
                Assert.Null(Nexus.Instance.getApplicationHelper("Stock"));

                bool Success = false;
                ApplicationDefinition Sales = (ApplicationDefinition)Nexus.Session.getObject("AppDef.Interface.Sales");
                // A definition whose application is already loaded must hand back that same helper
                // rather than build a new one.
                Assert.Same(Loaded, Sales.createApplicationHelper(ref Success));
                Assert.True(Success);

                AddApplication(Nexus.Instance, "Stock");
                // This Stock definition is never saved; only its DLL was copied in the line above.
                ApplicationDefinition Stock = new ApplicationDefinition(Nexus.Session, Nexus.Instance, Nexus.DBGUIApp);
                Stock.ApplicationName = "Stock";
                Stock.Dll = "Stock.dll";
                // The helper it creates must be the one Nexus then returns for "Stock".
                Assert.Same(Stock.createApplicationHelper(ref Success), Nexus.Instance.getApplicationHelper("Stock"));
                Assert.True(Success);

                Stock.Dll = "Missing.dll";
                // Clearing the loaded helpers forces the next call to load from Dll, which now
                // names no file, so it must give null and set Success to false.
                Nexus.Instance.Applications.Clear();
                Assert.Null(Stock.createApplicationHelper(ref Success));
                Assert.False(Success);
            }
        }

        [Fact]
        public void GetLinkSetFollowsItsRules()
        {
            ApplicationHelper AppHelper = new ApplicationHelper();
            // A helper with no Interface gives null.
            Assert.Null(AppHelper.getLinkSet("Items"));

            TestApplication Application = new TestApplication();
            AppHelper.Interface = Application;
            // An application whose LinkSets is null also gives null.
            Application.LinkSets = null;
            Assert.Null(AppHelper.getLinkSet("Items"));

            NexusLinkSet First = new NexusLinkSet { ID = "Items" };
            // Two sets share the ID "Items"; the first in list order must win, and an ID that is
            // absent gives null.
            Application.LinkSets = new ArrayList { new NexusLinkSet { ID = "Orders" }, First, new NexusLinkSet { ID = "Items" } };
            Assert.Same(First, AppHelper.getLinkSet("Items"));
            Assert.Null(AppHelper.getLinkSet("Customers"));
        }

        [Fact]
        public void IconsComeFromTheLoadedApplicationsFile()
        {
            using (frmApplicationManager Manager = Start(Registered("Sales")))
            {
                // Nexus.getIcon takes an application name and gives null for one that is not
                // registered.
                Assert.NotNull(Nexus.getIcon("Sales"));
                Assert.Null(Nexus.getIcon("Stock"));
                DBGUIIcon Icon = Nexus.Instance.getApplicationHelper("Sales").getIcon();
                Assert.NotNull(Icon.Picture.Picture.Bmp);
                // A helper with nothing loaded has no icon.
                Assert.Null(new ApplicationHelper().getIcon());
            }
        }
    }
}
