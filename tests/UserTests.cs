/*
 * Checks how the current user's rights shape the manager, and that users persist across a save and
 * a fresh start. The first test swaps the logged-in user for a different user, so the next start
 * runs without admin rights. The second adds a user through the users dialog, then reads it back
 * with a newly built Nexus.
 */
using System.Windows.Forms;
using ApplicationSupport;
using DBCAPI;
using DBGUI;
using Xunit;
using static NexusSpace.Tests.Helpers;

namespace NexusSpace.Tests
{
    public class UserTests
    {
        [Fact]
        public void APlainUserGetsOnlyTheNarrowedApplicationList()
        {
            string Folder = Registered("Sales");
            int AdminWidth;
            using (frmApplicationManager Manager = Start(Folder))
            {
                Assert.True(Get<GroupBox>(Manager, "grpLinks").Visible);
                Assert.True(Get<Button>(Manager, "bttnUsers").Visible);
                // The width while the admin-only parts are shown, compared later with the
                // restricted form's width.
                AdminWidth = Manager.ClientSize.Width;
                User Other = new User();
                Other.Name = "someone else";
                Other.Administrator = true;
                Other.setID("User.someone else");
                // Removing the current user and saving a different one means the next Start does
                // not run as an administrator, as its first check shows.
                Nexus.Session.Context.remove(Nexus.Session.CurrentUser);
                Nexus.Session.save(Other);
                Nexus.Instance.save();
            }
            using (frmApplicationManager Manager = Start(Folder))
            {
                Assert.False(Nexus.Session.CurrentUser.isAdmin());
                Assert.False(Get<GroupBox>(Manager, "grpLinks").Visible);
                Assert.False(Get<Button>(Manager, "bttnUsers").Visible);
                // The form is narrower for a user without admin rights.
                Assert.True(Manager.ClientSize.Width < AdminWidth);
                Assert.Equal(new[] { "Sales" }, Texts(Tree(Manager, "tvApplications")).ToArray());
                // The application is still listed, but no helper is loaded for it.
                Assert.Null(Nexus.Instance.getApplicationHelper("Sales"));
                // Right-clicking the first row opens a context menu with no items.
                Click(Tree(Manager, "tvApplications"), 120, 2, MouseButtons.Right);
                Assert.Empty(Get<ContextMenu>(Manager, "contextMenu1").MenuItems);
            }
        }

        [Fact]
        public void AUserAddedInTheEditorKeepsItsFlagAcrossSaveAndStart()
        {
            string Folder = NewFolder();
            using (frmApplicationManager Manager = Start(Folder))
            {
                // A single handler drives the whole users dialog: type the name, Add, tick
                // administrator, then Close.
                using (new Dialogs(F =>
                {
                    Find<TextBox>(F, T => T.Name == "txtName").Text = "guest";
                    Press("Add")(F);
                    Find<CheckBox>(F, C => C.Name == "chkAdministrator").Checked = true;
                    Press("Close")(F);
                }))
                {
                    Click(Manager, "bttnUsers_Click");
                }
                using (new Dialogs(Press("No"))) Click(Manager, "bttnOK_Click");
            }
            // A new Nexus on the same folder loads the saved users without any form, and login
            // then takes the stored administrator as the current user.
            Nexus Started = new Nexus(new Session("Nexus"), new DBGUIApp(), new DBCAPIApp(), Folder);
            Started.load();
            Assert.True(((User)Started.Context.getObject("User.guest")).isAdmin());
            Assert.True(Started.login());
            Assert.True(Nexus.Session.CurrentUser.isAdmin());
        }
    }
}
