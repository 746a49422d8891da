/*
 * Drives the application manager form through creating, reusing, abandoning, editing and deleting
 * links between registered applications, each test starting on a fresh folder through
 * Start(Registered(...)). Dialog answers are queued in a Dialogs scope before the click that opens
 * them, in prompt order: target application first, then the source name, then the target name.
 * Results are read back three ways: through Links(), from the text of the tvLinks tree, and from
 * the DBCAPI contexts of Nexus and of each application.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using ApplicationSupport;
using DBCAPI;
using StructureView;
using Xunit;
using static NexusSpace.Tests.Helpers;

namespace NexusSpace.Tests
{
    public class LinkTests
    {
        /// <summary>
        /// Keeps only the ApplicationLink objects among the context's saveables, in enumeration
        /// order, so a test that makes a single link can read it as Links()[0].
        /// </summary>
        private static List<ApplicationLink> Links()
        {
            List<ApplicationLink> Links = new List<ApplicationLink>();
            foreach (iSaveable S in Nexus.Instance.Context.getSaveables()) if (S is ApplicationLink) Links.Add((ApplicationLink)S);
            return Links;
        }

        [Fact]
        public void NewLinkSavesTheLinkAndItsDefinitionAndListsItUnderBothApplications()
        {
            using (frmApplicationManager Manager = Start(Registered("Sales", "Stock")))
            {
                // Each TestApplication offers only the "Items" link set, so that set is used at
                // both ends of the link.
                NewLink(Manager, "Sales", "Stock", "Sold Items", "Stocked-by");

                ApplicationLink Link = Links()[0];
                // The ID combines the two application names, the link set at each end and both
                // names upper-cased: "Sales -> Stock", "Items-Items", "SOLD ITEMS <-> STOCKED-BY".
                Assert.Equal("AppLnk.Sales -> Stock.Items-Items:SOLD ITEMS <-> STOCKED-BY", Link.getID());
                // The table name is both names upper-cased and joined by an underscore, with
                // spaces and hyphens also turned into underscores: "Sold Items" and "Stocked-by"
                // give SOLD_ITEMS_STOCKED_BY.
                Assert.Equal("SOLD_ITEMS_STOCKED_BY", Link.DataTable);
                // The link table belongs to the source application's database.
                Assert.Equal("Sales", Link.DataBase);
                // Under the active source application, the entry names the application at the
                // other end, followed by the two link names.
                Assert.Equal(new List<string> { "Stock (Sold Items <-> Stocked-by)" }, Texts(Tree(Manager, "tvLinks")));
                // The global DBCAPI context must hold the same definition object under LINK, the
                // upper-cased source application name, then the names as typed.
                Assert.Same(Link.Link, Nexus.Instance.DBCAPIApp.Context.getObject("LINK.SALES.Sold Items <-> Stocked-by"));
                Assert.Equal("SOLD_ITEMS_STOCKED_BY", Link.Link.Table.Name);
                // Sources and targets take the class of the link set at each end, which
                // TestApplication builds as the application name plus ".Item".
                Assert.Equal(new object[] { "Sales.Item" }, Link.Link.Sources.ToArray());
                Assert.Equal(new object[] { "Stock.Item" }, Link.Link.Targets.ToArray());
                // Each application's own session must also hold this same definition, both by ID
                // and in its DBCAPI LinkDefinitions list.
                foreach (string App in new string[] { "Sales", "Stock" })
                {
                    Session AppSession = Nexus.Instance.getApplicationHelper(App).Interface.getSession();
                    Assert.Same(Link.Link, AppSession.getObject(Link.Link.getID()));
                    Assert.Contains(Link.Link, ((DBCAPIApp)AppSession.DBCAPIApp).LinkDefinitions.ToArray());
                }

                // Seen from the target application, the same link is listed with Sales as the
                // other end.
                Tree(Manager, "tvApplications").setActiveNode(Node(Tree(Manager, "tvApplications"), "Stock"));
                Assert.Equal(new List<string> { "Sales (Sold Items <-> Stocked-by)" }, Texts(Tree(Manager, "tvLinks")));
            }
        }

        [Fact]
        public void AnExistingLinkBetweenTheSameSetsIsOfferedAndReused()
        {
            using (frmApplicationManager Manager = Start(Registered("Sales", "Stock")))
            {
                NewLink(Manager, "Sales", "Stock", "Sold", "Stocked");
                // A second NewLink for the same pair offers the existing "Sold <-> Stocked"
                // definition as a choice instead of asking for names again.
                using (new Dialogs(Choose("Stock"), Choose("Sold <-> Stocked"))) Click(Manager, "NewLink");

                // Both counts are checked so that reuse holds for the ApplicationLink and for the
                // global definition.
                Assert.Single(Links());
                Assert.Single(Nexus.Instance.DBCAPIApp.LinkDefinitions);
            }
        }

        [Fact]
        public void CancelOrAnEmptyNameAddsNoLink()
        {
            using (frmApplicationManager Manager = Start(Registered("Sales", "Stock")))
            {
                // Each attempt below starts with Sales as the active application.
                Tree(Manager, "tvApplications").setActiveNode(Node(Tree(Manager, "tvApplications"), "Sales"));
                // The five clicks stop at different points: Cancel on the target choice, Cancel on
                // the source name, Cancel on the target name, an empty source name, then an empty
                // target name.
                using (new Dialogs(Press("Cancel"))) Click(Manager, "NewLink");
                using (new Dialogs(Choose("Stock"), Press("Cancel"))) Click(Manager, "NewLink");
                using (new Dialogs(Choose("Stock"), Type("Sold"), Press("Cancel"))) Click(Manager, "NewLink");
                using (new Dialogs(Choose("Stock"), Type(""))) Click(Manager, "NewLink");
                using (new Dialogs(Choose("Stock"), Type("Sold"), Type(""))) Click(Manager, "NewLink");

                // No abandoned attempt may leave a link, a definition or a tree entry behind.
                Assert.Empty(Links());
                Assert.Empty(Nexus.Instance.DBCAPIApp.LinkDefinitions);
                Assert.Empty(Texts(Tree(Manager, "tvLinks")));
            }
        }

        [Fact]
        public void ClickingALinkShowsItsOptionsAndEditsWriteThemBack()
        {
            using (frmApplicationManager Manager = Start(Registered("Sales", "Stock")))
            {
                NewLink(Manager, "Sales", "Stock", "Sold", "Stocked");
                ApplicationLink Link = Links()[0];
                // The options are set directly on the model before the tree click, so the checks
                // below prove that the form loads them.
                Link.Link.Source_Mandatory = true;
                Link.Link.Target_LivesFromSource = true;
                Link.Link.Source_DuplicationBehavior = DBLinkDefinition.DuplicationBehavior.Duplicate;
                Link.Target_ShowInTab = true;
                // A click at y=2 falls in the first tvLinks row, which selects the only link and
                // fills the option controls.
                Click(Tree(Manager, "tvLinks"), 120, 2);

                Assert.Equal("Sold", Get<TextBox>(Manager, "txtSourceLinkName").Text);
                Assert.Equal("Stocked", Get<TextBox>(Manager, "txtTargetLinkName").Text);
                Assert.True(Get<CheckBox>(Manager, "chkSourceMandatory").Checked);
                Assert.False(Get<CheckBox>(Manager, "chkTargetMandatory").Checked);
                Assert.True(Get<CheckBox>(Manager, "chkTargetLivesFromSource").Checked);
                // chkTargetFV shows Target_ShowInTab on the ApplicationLink, not a property of the
                // definition.
                Assert.True(Get<CheckBox>(Manager, "chkTargetFV").Checked);
                Assert.True(Get<RadioButton>(Manager, "rbSourceDuplicate").Checked);
                // Target duplication was never set, and the form shows this as rbTargetNone.
                Assert.True(Get<RadioButton>(Manager, "rbTargetNone").Checked);
                // Loading the controls must not write a different value back over the source
                // duplication setting.
                Assert.Equal(DBLinkDefinition.DuplicationBehavior.Duplicate, Link.Link.Source_DuplicationBehavior);

                // Each control change is written straight into the model, with no OK needed:
                // Target_MultiResult, Source_ShowInTab and Target_DuplicationBehavior.
                Get<CheckBox>(Manager, "chkTargetMultiresult").Checked = true;
                Get<CheckBox>(Manager, "chkSourceFV").Checked = true;
                Get<RadioButton>(Manager, "rbTargetKeep").Checked = true;
                Assert.True(Link.Link.Target_MultiResult);
                Assert.True(Link.Source_ShowInTab);
                Assert.Equal(DBLinkDefinition.DuplicationBehavior.Keep, Link.Link.Target_DuplicationBehavior);
            }
        }

        [Fact]
        public void CaptionButtonsEditTheCaptionAndLabelOnlyWhenConfirmed()
        {
            using (frmApplicationManager Manager = Start(Registered("Sales", "Stock")))
            {
                NewLink(Manager, "Sales", "Stock", "Sold", "Stocked");
                Click(Tree(Manager, "tvLinks"), 120, 2);
                // The answers are used in order: "Sold to" for the source caption, "Held" for the
                // target caption, and Cancel on the second target edit, which must leave "Held" in
                // place.
                using (new Dialogs(Type("Sold to"), Type("Held"), Press("Cancel")))
                {
                    Click(Manager, "bttnSourceCaption_Click");
                    Click(Manager, "bttnTargetCaption_Click");
                    Click(Manager, "bttnTargetCaption_Click");
                }
                ApplicationLink Link = Links()[0];
                Assert.Equal("Sold to", Link.SourceCaption.getTranslation());
                Assert.Equal("Held", Link.TargetCaption.getTranslation());
                // Once both captions have changed, the entry shows the captions joined by "->".
                Assert.Equal(new List<string> { "Stock (Sold to -> Held)" }, Texts(Tree(Manager, "tvLinks")));

                // Listed under its target application, the link keeps naming its source application.
                Tree(Manager, "tvApplications").setActiveNode(Node(Tree(Manager, "tvApplications"), "Stock"));
                Click(Tree(Manager, "tvLinks"), 120, 2);
                // From the target side, the source caption button still edits the source caption.
                using (new Dialogs(Type("Sold"))) Click(Manager, "bttnSourceCaption_Click");
                Assert.Equal(new List<string> { "Sales (Sold -> Held)" }, Texts(Tree(Manager, "tvLinks")));
                using (new Dialogs(Type("Kept"))) Click(Manager, "bttnTargetCaption_Click");
                Assert.Equal(new List<string> { "Sales (Sold -> Kept)" }, Texts(Tree(Manager, "tvLinks")));
            }
        }

        [Fact]
        public void DeleteLinkRemovesTheLinkButKeepsItsDefinition()
        {
            using (frmApplicationManager Manager = Start(Registered("Sales", "Stock")))
            {
                NewLink(Manager, "Sales", "Stock", "Sold", "Stocked");
                Click(Tree(Manager, "tvLinks"), 120, 2);
                // Removes the link that the tvLinks click selected.
                Click(Manager, "DeleteLink");

                Assert.Empty(Links());
                Assert.Empty(Texts(Tree(Manager, "tvLinks")));
                // Only the ApplicationLink goes; its DBCAPI definition stays in the global list.
                Assert.Single(Nexus.Instance.DBCAPIApp.LinkDefinitions);
            }
        }
    }
}
