/*
 * Starts the manager on a folder with one registered application and checks that it is listed in
 * tvApplications and has an application helper.
 */
using System.Collections.Generic;
using Xunit;
using static NexusSpace.Tests.Helpers;

namespace NexusSpace.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartListsTheApplicationsSavedInItsFolder()
        {
            using (frmApplicationManager Manager = Start(Registered("Sales")))
            {
                Assert.Equal(new List<string> { "Sales" }, Texts(Tree(Manager, "tvApplications")));
                Assert.NotNull(Nexus.Instance.getApplicationHelper("Sales"));
            }
        }
    }
}
