// Stand-in for the maker's ApplicationSupport library: the base controls, the session with its store
// of saveable objects, captions, a plain sign-in and a message box that closes by itself.
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;

namespace ApplicationSupport
{
    public class Form : System.Windows.Forms.Form
    {
    }

    public class TransparentTextBox : TextBox
    {
    }

    public class ClickButton : Button
    {
    }

    public class Utilities
    {
        public static string getFileNameWithoutExtension(object FileName)
        {
            return Path.GetFileNameWithoutExtension(FileName.ToString());
        }
    }

    public interface iSaveable
    {
        string getID();
        void setID(string ID);
    }

    /// <summary>
    /// A caption text.
    /// </summary>
    public class Translation
    {
        public string Default = "";

        public Translation(string Default)
        {
            this.Default = Default;
        }

        public string getTranslation()
        {
            return Default;
        }
    }

    public class User : iSaveable
    {
        public string Name = "";
        public bool Administrator = false;
        private string ID = "";

        public bool isAdmin()
        {
            return Administrator;
        }

        public string getID()
        {
            return ID;
        }

        public void setID(string ID)
        {
            this.ID = ID;
        }

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// A store of saveable objects by ID. write and read turn it into XML and back: each object with
    /// its type, its ID and its public fields of plain values (strings, flags, numbers, enums) and
    /// captions.
    /// </summary>
    public class Context
    {
        private ArrayList Saveables = new ArrayList();

        public void save(iSaveable S)
        {
            iSaveable Old = getObject(S.getID());
            if (Old != S)
            {
                Saveables.Remove(Old);
                Saveables.Add(S);
            }
        }

        public void remove(iSaveable S)
        {
            Saveables.Remove(S);
        }

        public ArrayList getSaveables()
        {
            return new ArrayList(Saveables);
        }

        public iSaveable getObject(string ID)
        {
            foreach (iSaveable S in Saveables)
            {
                if (S.getID() == ID) return S;
            }
            return null;
        }

        public XElement write(string Name)
        {
            XElement X = new XElement(Name);
            foreach (iSaveable S in Saveables)
            {
                XElement O = new XElement("Object", new XAttribute("Type", S.GetType().FullName), new XAttribute("ID", S.getID()));
                foreach (FieldInfo F in S.GetType().GetFields())
                {
                    object Value = F.GetValue(S);
                    if (Value is Translation) Value = ((Translation)Value).Default;
                    if (Value is string || Value is bool || Value is int || Value is Enum)
                    {
                        O.Add(new XElement("Field", new XAttribute("Name", F.Name), Value));
                    }
                }
                X.Add(O);
            }
            return X;
        }

        /// <summary>
        /// Recreates the objects written by write. Create makes an empty object of the type named.
        /// </summary>
        public void read(XElement X, Func<string, iSaveable> Create)
        {
            foreach (XElement O in X.Elements("Object"))
            {
                iSaveable S = Create((string)O.Attribute("Type"));
                S.setID((string)O.Attribute("ID"));
                foreach (XElement E in O.Elements("Field"))
                {
                    FieldInfo F = S.GetType().GetField((string)E.Attribute("Name"));
                    if (F.FieldType == typeof(Translation)) ((Translation)F.GetValue(S)).Default = E.Value;
                    else if (F.FieldType.IsEnum) F.SetValue(S, Enum.Parse(F.FieldType, E.Value));
                    else F.SetValue(S, Convert.ChangeType(E.Value, F.FieldType));
                }
                save(S);
            }
        }
    }

    /// <summary>
    /// One application's session: its context of saved objects and the signed-in user.
    /// </summary>
    public class Session
    {
        public string ApplicationName;
        public User CurrentUser;
        public object DBCAPIApp;
        public object DBGUIApp;
        public Context Context = new Context();

        public Session(string ApplicationName)
        {
            this.ApplicationName = ApplicationName;
        }

        public iSaveable getObject(string ID)
        {
            return Context.getObject(ID);
        }

        public void save(iSaveable S)
        {
            Context.save(S);
        }

        /// <summary>
        /// The sign-in stand-in, with no password: the user is the saved user of that name. The
        /// first user of a context with no users is saved as an administrator; any other name signs
        /// in as a plain user.
        /// </summary>
        public bool login(string UserName)
        {
            bool NoUsers = true;
            foreach (iSaveable S in Context.getSaveables())
            {
                if (S is User)
                {
                    NoUsers = false;
                    if (((User)S).Name == UserName) CurrentUser = (User)S;
                }
            }
            if (CurrentUser == null)
            {
                CurrentUser = new User();
                CurrentUser.Name = UserName;
                CurrentUser.setID("User." + UserName);
                CurrentUser.Administrator = NoUsers;
                if (NoUsers) save(CurrentUser);
            }
            return true;
        }
    }

    /// <summary>
    /// A message box that closes by itself after Seconds with the answer of its first button.
    /// </summary>
    public class TimeoutMessageBox : Form
    {
        public static int Seconds = 30;
        private Timer Timer = new Timer();

        private TimeoutMessageBox(string Text, string Caption, MessageBoxButtons Buttons)
        {
            this.Text = Caption;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new System.Drawing.Size(380, 110);
            Label lblText = new Label();
            lblText.Text = Text;
            lblText.SetBounds(12, 12, 356, 50);
            Controls.Add(lblText);
            DialogResult[] Answers = Buttons == MessageBoxButtons.YesNo ? new DialogResult[] { DialogResult.Yes, DialogResult.No } : new DialogResult[] { DialogResult.OK };
            for (int i = 0; i < Answers.Length; i++)
            {
                Button B = new Button();
                B.Text = Answers[i].ToString();
                B.DialogResult = Answers[i];
                B.SetBounds(12 + i * 90, 72, 80, 26);
                Controls.Add(B);
            }
            AcceptButton = (Button)Controls[1];
            Timer.Interval = Seconds * 1000;
            Timer.Tick += delegate { Timer.Stop(); DialogResult = Answers[0]; };
            Timer.Start();
        }

        public static DialogResult Show(string Text)
        {
            return Show(Text, "", MessageBoxButtons.OK, MessageBoxIcon.None);
        }

        public static DialogResult Show(string Text, string Caption, MessageBoxButtons Buttons, MessageBoxIcon Icon)
        {
            using (TimeoutMessageBox Box = new TimeoutMessageBox(Text, Caption, Buttons))
            {
                return Box.ShowDialog();
            }
        }
    }
}
