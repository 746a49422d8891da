/*
 * Clicks the tvApplications tree at pixel positions worked out from its row height, row spacing
 * and indent, then checks the active node, whether grpLinks is enabled and the load-on-startup
 * flag.
 */
using System.Windows.Forms;
using StructureView;
using Xunit;
using static NexusSpace.Tests.Helpers;

namespace NexusSpace.Tests
{
    public class TreeTests
    {
        [Fact]
        public void ClickActivatesTheNodeOfItsRowAndBelowTheRowsNone()
        {
            using (frmApplicationManager Manager = Start(Registered("Sales", "Stock")))
            {
                StructureViewCtrl Applications = Tree(Manager, "tvApplications");
                // One row pitch: y = Row + 2 lands in the second row (Stock), and y = 5 * Row lies
                // below both rows.
                int Row = Applications.RowHeight + Applications.RowSpacing;
                Click(Applications, 120, Row + 2);
                Assert.Equal("Stock", Applications.getActiveNode().Text);
                Assert.True(Get<GroupBox>(Manager, "grpLinks").Enabled);

                // Clicking empty space clears the active node, and grpLinks is then disabled.
                Click(Applications, 120, 5 * Row);
                Assert.Null(Applications.getActiveNode());
                Assert.False(Get<GroupBox>(Manager, "grpLinks").Enabled);
            }
        }

        [Fact]
        public void ClickOnTheStateIconMovesThatNodesStateAndSetsLoadOnStartup()
        {
            using (frmApplicationManager Manager = Start(Registered("Sales", "Stock")))
            {
                StructureViewCtrl Applications = Tree(Manager, "tvApplications");
                // Icons[0] of each node is its state icon; the checks below pair StateIndex 1 with
                // loading on startup and 0 with not loading.
                StructureStateIcon Sales = (StructureStateIcon)Node(Applications, "Sales").Icons[0];
                StructureStateIcon Stock = (StructureStateIcon)Node(Applications, "Stock").Icons[0];
                // x = Indent + 2 hits the state icon in the first row, Sales; the second click
                // moves it back to 0.
                Click(Applications, Applications.Indent + 2, 2);
                Assert.Equal(1, Sales.StateIndex);
                Assert.Equal(0, Stock.StateIndex);
                Assert.True(Nexus.Instance.loadOnStartup("Sales"));
                Assert.False(Nexus.Instance.loadOnStartup("Stock"));

                Click(Applications, Applications.Indent + 2, 2);
                Assert.Equal(0, Sales.StateIndex);
                Assert.False(Nexus.Instance.loadOnStartup("Sales"));
            }
        }
    }
}
