// Stand-in for the maker's DBGUI library: the GUI application with its colour and caption scheme,
// icons of listed items, the dialogs Nexus opens and table definitions that create their tables.
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using ApplicationSupport;
using Mono.Data.Sqlite;
using StructureView;

namespace DBGUI
{
    public class Scheme
    {
        public Color BackColor = SystemColors.Control;
        public Color ForeColor = SystemColors.ControlText;
        public Translation CaptionApplicationName = new Translation("Nexus");
        public Translation CaptionDoLoad = new Translation("Loading");
        public Translation CaptionLoadOnStartup = new Translation("Load on startup");
        public Translation CaptionOpenOnStartup = new Translation("Open on startup");
        public Translation CaptionSynchronizingDB = new Translation("Synchronizing database");

        /// <summary>
        /// Gives the form and its controls, text boxes aside, the scheme's colours.
        /// </summary>
        public void colorize(System.Windows.Forms.Form Form)
        {
            colorize((Control)Form);
        }

        private void colorize(Control Control)
        {
            if (!(Control is TextBoxBase))
            {
                Control.BackColor = BackColor;
                Control.ForeColor = ForeColor;
            }
            foreach (Control Child in Control.Controls) colorize(Child);
        }
    }

    public class DBGUIApp
    {
        public Scheme Scheme = new Scheme();
    }

    public interface iIconProvider
    {
        DBGUIIcon getIcon();
    }

    public class DBGUIPicture
    {
        public BorderPicture Picture;

        public DBGUIPicture(Session Session, DBGUIApp DBGUIApp)
        {
            Picture = new BorderPicture(Session);
        }
    }

    public class DBGUIIcon
    {
        public DBGUIPicture Picture;

        public DBGUIIcon(Session Session)
        {
        }
    }

    /// <summary>
    /// A table and its text columns in a database; the database is an SQLite file named after it in
    /// DBCAPI.DataBase.Folder.
    /// </summary>
    public class TableDefinition
    {
        public Translation Caption = new Translation("");
        public string DataBase;
        public string Name;
        public string[] Columns;

        public TableDefinition(string DataBase, string Name, params string[] Columns)
        {
            this.DataBase = DataBase;
            this.Name = Name;
            this.Columns = Columns;
            Caption.Default = Name;
        }

        public void createInDB(bool OnlyIfMissing, bool DropFirst)
        {
            using (SqliteConnection Connection = new SqliteConnection("Data Source=" + DBCAPI.DataBase.getFile(DataBase)))
            {
                Connection.Open();
                SqliteCommand Command = Connection.CreateCommand();
                if (DropFirst)
                {
                    Command.CommandText = "DROP TABLE IF EXISTS \"" + Name + "\"";
                    Command.ExecuteNonQuery();
                }
                Command.CommandText = "CREATE TABLE " + (OnlyIfMissing ? "IF NOT EXISTS " : "") + "\"" + Name + "\" (\"" + string.Join("\" TEXT, \"", Columns) + "\" TEXT)";
                Command.ExecuteNonQuery();
            }
        }
    }

    public class frmProgress : ApplicationSupport.Form
    {
        public ProgressBar Progress = new ProgressBar();
        public Label lblText = new Label();

        public frmProgress()
        {
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            StartPosition = FormStartPosition.CenterScreen;
            ShowInTaskbar = false;
            ClientSize = new Size(400, 70);
            lblText.SetBounds(12, 10, 376, 20);
            Progress.SetBounds(12, 36, 376, 22);
            Controls.Add(lblText);
            Controls.Add(Progress);
        }
    }

    /// <summary>
    /// A dialog of one text box with OK and Cancel, the base of the small dialogs below.
    /// </summary>
    internal class frmInput : ApplicationSupport.Form
    {
        public TextBox txtValue = new TextBox();

        public frmInput(string Prompt, string Title, string Value, DBGUIApp DBGUIApp)
        {
            Text = Title;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(360, 100);
            Label lblPrompt = new Label();
            lblPrompt.Text = Prompt;
            lblPrompt.SetBounds(12, 10, 336, 20);
            txtValue.Name = "txtValue";
            txtValue.Text = Value;
            txtValue.SetBounds(12, 32, 336, 22);
            Controls.AddRange(new Control[] { lblPrompt, txtValue });
            Button bttnOK = addButtons(this, 64);
            bttnOK.DialogResult = DialogResult.OK;
            AcceptButton = bttnOK;
            DBGUIApp.Scheme.colorize(this);
        }

        /// <summary>
        /// Adds OK and Cancel at the bottom right, from Top; Cancel closes the dialog. Returns OK.
        /// </summary>
        public static Button addButtons(System.Windows.Forms.Form Dialog, int Top)
        {
            Button bttnOK = new Button();
            bttnOK.Text = "OK";
            bttnOK.SetBounds(188, Top, 75, 26);
            Button bttnCancel = new Button();
            bttnCancel.Text = "Cancel";
            bttnCancel.DialogResult = DialogResult.Cancel;
            bttnCancel.SetBounds(273, Top, 75, 26);
            Dialog.Controls.AddRange(new Control[] { bttnOK, bttnCancel });
            Dialog.CancelButton = bttnCancel;
            return bttnOK;
        }
    }

    public class InputBox
    {
        /// <summary>
        /// Asks for a text. Confirmed comes back true when the user pressed OK.
        /// </summary>
        public static string show(string Prompt, string Title, string Value, ref bool Confirmed, DBGUIApp DBGUIApp)
        {
            using (frmInput Input = new frmInput(Prompt, Title, Value, DBGUIApp))
            {
                Confirmed = Input.ShowDialog() == DialogResult.OK;
                return Confirmed ? Input.txtValue.Text : "";
            }
        }
    }

    public class frmTranslation
    {
        private DBGUIApp DBGUIApp;

        public frmTranslation(Session Session, DBGUIApp DBGUIApp)
        {
            this.DBGUIApp = DBGUIApp;
        }

        /// <summary>
        /// Edits the caption's text; true when confirmed.
        /// </summary>
        public bool edit(Translation Caption)
        {
            using (frmInput Input = new frmInput("Caption", "Translation", Caption.Default, DBGUIApp))
            {
                if (Input.ShowDialog() != DialogResult.OK) return false;
                Caption.Default = Input.txtValue.Text;
                return true;
            }
        }
    }

    /// <summary>
    /// A dialog that lists items with their icons (from iIconProvider) and lets the user choose.
    /// </summary>
    public class SelectionManager
    {
        private DBGUIApp DBGUIApp;
        private bool SingleSelection;

        public SelectionManager(Session Session, DBGUIApp DBGUIApp, bool SingleSelection)
        {
            this.DBGUIApp = DBGUIApp;
            this.SingleSelection = SingleSelection;
        }

        /// <summary>
        /// Selected comes in as the preselection and goes out as the choice; false on Cancel. With
        /// MustChoose, OK needs at least one item chosen.
        /// </summary>
        public bool manageSelection(ArrayList Items, ArrayList Selected, string Title, bool MustChoose, bool Sorted, bool CheckBoxes, IWin32Window Owner)
        {
            using (ApplicationSupport.Form Dialog = new ApplicationSupport.Form())
            {
                Dialog.Text = Title;
                Dialog.StartPosition = FormStartPosition.CenterScreen;
                Dialog.ClientSize = new Size(360, 300);
                ListView lvItems = new ListView();
                lvItems.Name = "lvItems";
                lvItems.View = View.List;
                lvItems.MultiSelect = !SingleSelection;
                lvItems.CheckBoxes = CheckBoxes;
                lvItems.HideSelection = false;
                lvItems.SmallImageList = new ImageList();
                if (Sorted) lvItems.Sorting = SortOrder.Ascending;
                lvItems.SetBounds(12, 12, 336, 240);
                foreach (object Item in Items)
                {
                    ListViewItem Row = lvItems.Items.Add(Item.ToString());
                    Row.Tag = Item;
                    DBGUIIcon Icon = Item is iIconProvider ? ((iIconProvider)Item).getIcon() : null;
                    if (Icon != null)
                    {
                        lvItems.SmallImageList.Images.Add(Icon.Picture.Picture.Bmp);
                        Row.ImageIndex = lvItems.SmallImageList.Images.Count - 1;
                    }
                    Row.Selected = Row.Checked = Selected.Contains(Item);
                }
                Dialog.Controls.Add(lvItems);
                Button bttnOK = frmInput.addButtons(Dialog, 264);
                ArrayList Chosen = new ArrayList();
                bttnOK.Click += delegate
                {
                    Chosen.Clear();
                    foreach (ListViewItem Row in lvItems.Items)
                    {
                        if (CheckBoxes ? Row.Checked : Row.Selected) Chosen.Add(Row.Tag);
                    }
                    if (!MustChoose || Chosen.Count > 0) Dialog.DialogResult = DialogResult.OK;
                };
                DBGUIApp.Scheme.colorize(Dialog);
                if (Dialog.ShowDialog(Owner) != DialogResult.OK) return false;
                Selected.Clear();
                Selected.AddRange(Chosen);
                return true;
            }
        }
    }

    /// <summary>
    /// The user editor: lists the users saved in the session's context, adds and removes users and
    /// sets or clears Administrator.
    /// </summary>
    public class frmUserEditor : ApplicationSupport.Form
    {
        private Session Session;
        private ListBox lstUsers = new ListBox();
        private TextBox txtName = new TextBox();
        private CheckBox chkAdministrator = new CheckBox();

        public frmUserEditor(Session Session)
        {
            this.Session = Session;
            Text = "Users";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(360, 280);
            lstUsers.Name = "lstUsers";
            lstUsers.SetBounds(12, 12, 220, 220);
            txtName.Name = "txtName";
            txtName.SetBounds(12, 244, 220, 22);
            chkAdministrator.Name = "chkAdministrator";
            chkAdministrator.Text = "Administrator";
            chkAdministrator.SetBounds(244, 12, 110, 22);
            Button bttnAdd = new Button();
            bttnAdd.Name = "bttnAdd";
            bttnAdd.Text = "Add";
            bttnAdd.SetBounds(244, 242, 50, 26);
            Button bttnRemove = new Button();
            bttnRemove.Name = "bttnRemove";
            bttnRemove.Text = "Remove";
            bttnRemove.SetBounds(244, 44, 104, 26);
            Button bttnClose = new Button();
            bttnClose.Text = "Close";
            bttnClose.DialogResult = DialogResult.OK;
            bttnClose.SetBounds(298, 242, 50, 26);
            Controls.AddRange(new Control[] { lstUsers, txtName, chkAdministrator, bttnAdd, bttnRemove, bttnClose });
            CancelButton = bttnClose;
            lstUsers.SelectedIndexChanged += delegate
            {
                User U = lstUsers.SelectedItem as User;
                chkAdministrator.Enabled = bttnRemove.Enabled = U != null;
                chkAdministrator.Checked = U != null && U.Administrator;
            };
            chkAdministrator.CheckedChanged += delegate
            {
                if (lstUsers.SelectedItem != null) ((User)lstUsers.SelectedItem).Administrator = chkAdministrator.Checked;
            };
            bttnAdd.Click += delegate
            {
                if (txtName.Text == "" || Session.getObject("User." + txtName.Text) != null) return;
                User U = new User();
                U.Name = txtName.Text;
                U.setID("User." + U.Name);
                Session.save(U);
                txtName.Text = "";
                reloadUsers();
                lstUsers.SelectedItem = U;
            };
            bttnRemove.Click += delegate
            {
                Session.Context.remove((User)lstUsers.SelectedItem);
                reloadUsers();
            };
        }

        public void reloadUsers()
        {
            lstUsers.Items.Clear();
            foreach (iSaveable S in Session.Context.getSaveables())
            {
                if (S is User) lstUsers.Items.Add(S);
            }
        }

        public void edit(User User)
        {
            lstUsers.SelectedItem = lstUsers.Items.Contains(User) ? User : null;
            ShowDialog();
        }
    }
}
