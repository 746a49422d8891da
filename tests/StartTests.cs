using System.Collections.Generic;
using ApplicationSupport;
using Xunit;
using static NexusSpace.Tests.Helpers;

namespace NexusSpace.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartListsTheApplicationsSavedInItsFolder()
        {
            string Folder = NewFolder();
            using (frmApplicationManager First = Program.start(Folder))
            {
                AddApplication(Nexus.Instance, "Sales");
                ApplicationDefinition AppDef = new ApplicationDefinition(Nexus.Session, Nexus.Instance, Nexus.DBGUIApp);
                AppDef.setID("AppDef.Interface.Sales");
                AppDef.ApplicationName = "Sales";
                AppDef.Dll = "Sales.dll";
                Nexus.Instance.Context.save(AppDef);
                Nexus.Instance.save();
            }
            using (frmApplicationManager Manager = Program.start(Folder))
            {
                Manager.Show();
                Assert.Equal(new List<string> { "Sales" }, Texts(Get<StructureView.StructureViewCtrl>(Manager, "tvApplications")));
                Assert.NotNull(Nexus.Instance.getApplicationHelper("Sales"));
            }
        }
    }
}
