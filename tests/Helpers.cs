/*
 * Helpers for the application tests. They make new temp folders, compile TestApplication.cs into a
 * DLL named after each application, write saved state that registers applications, and start the
 * program with its manager shown. They reach private fields and handlers by reflection so that
 * tests can click as a user would. Trees are read row by row through getNode, so tests see the
 * order on screen. Dialogs are answered by Action<Form> steps that a Dialogs object applies, from
 * a WinForms timer, to each modal form while the click that opened it waits. Test parallelization
 * is off because tests share Nexus.Instance, the Built cache and the open forms.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.CSharp;
using StructureView;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NexusSpace.Tests
{
    static class Helpers
    {
        /// <summary>
        /// Maps an application name to the path of its compiled DLL, so each name is compiled at
        /// most once per test run.
        /// </summary>
        private static Dictionary<string, string> Built = new Dictionary<string, string>();

        public static string NewFolder()
        {
            // A GUID in the name keeps the folders of different tests and runs apart.
            string Folder = Path.Combine(Path.GetTempPath(), "NexusTest." + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            return Folder;
        }

        /// <summary>
        /// Builds TestApplication.cs as the application Name, once, and copies it into the DllDir.
        /// </summary>
        public static string AddApplication(Nexus Nexus, string Name)
        {
            if (!Built.ContainsKey(Name))
            {
                string Folder = NewFolder();
                // The output file is Name.dll, which also makes Name the assembly name; the
                // references let TestApplication.cs use the Nexus and ApplicationSupport types.
                CompilerParameters Parameters = new CompilerParameters(new string[] { "System.dll", "System.Drawing.dll", "System.Windows.Forms.dll", typeof(Nexus).Assembly.Location, typeof(ApplicationSupport.Session).Assembly.Location }, Path.Combine(Folder, Name + ".dll"));
                // TestApplication.cs is read from the test output folder, so it must be copied
                // there with the build.
                CompilerResults Results = new CSharpCodeProvider().CompileAssemblyFromFile(Parameters, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TestApplication.cs"));
                Assert.Empty(Results.Errors);
                Built[Name] = Results.PathToAssembly;
            }
            // The program may not have created DllDir yet.
            Directory.CreateDirectory(Nexus.DllDir);
            string File = Path.Combine(Nexus.DllDir, Name + ".dll");
            // Overwrites any earlier copy, so calling this again for the same name is allowed.
            System.IO.File.Copy(Built[Name], File, true);
            return File;
        }

        /// <summary>
        /// A folder whose saved state registers the applications Names, with their files.
        /// </summary>
        public static string Registered(params string[] Names)
        {
            string Folder = NewFolder();
            // The manager is disposed when the block ends, once the definitions and the state are
            // saved.
            using (Program.start(Folder))
            {
                foreach (string Name in Names)
                {
                    AddApplication(Nexus.Instance, Name);
                    ApplicationDefinition AppDef = new ApplicationDefinition(Nexus.Session, Nexus.Instance, Nexus.DBGUIApp);
                    // The ID follows the "AppDef.Interface." + name pattern under which the tests
                    // later look definitions up in the session.
                    AppDef.setID("AppDef.Interface." + Name);
                    AppDef.ApplicationName = Name;
                    AppDef.Dll = Name + ".dll";
                    Nexus.Instance.Context.save(AppDef);
                }
                Nexus.Instance.save();
            }
            return Folder;
        }

        /// <summary>
        /// The start on Folder, with the Application Manager shown.
        /// </summary>
        public static frmApplicationManager Start(string Folder)
        {
            // The returned manager belongs to the caller, who disposes it.
            frmApplicationManager Manager = Program.start(Folder);
            Manager.Show();
            return Manager;
        }

        public static StructureViewCtrl Tree(frmApplicationManager Manager, string Name)
        {
            return Get<StructureViewCtrl>(Manager, Name);
        }

        public static StructureNode Node(StructureViewCtrl Tree, string Text)
        {
            // Gives null when no row has exactly that text.
            return Nodes(Tree).Find(N => N.Text == Text);
        }

        /// <summary>
        /// A click on the application's row, then New link, answered with the target application and
        /// both relation names.
        /// </summary>
        public static void NewLink(frmApplicationManager Manager, string Source, string Target, string SourceName, string TargetName)
        {
            Tree(Manager, "tvApplications").setActiveNode(Node(Tree(Manager, "tvApplications"), Source));
            // The three steps answer, in order, the target selection and the two relation-name
            // prompts.
            using (new Dialogs(Choose(Target), Type(SourceName), Type(TargetName))) Click(Manager, "NewLink");
        }

        public static T Get<T>(object Owner, string Field)
        {
            // Only private instance fields declared on the form's own type are found; for any
            // other name GetField gives null and the cast line fails with NullReferenceException.
            return (T)Owner.GetType().GetField(Field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Owner);
        }

        public static object Call(object Owner, string Method, params object[] Arguments)
        {
            MethodInfo M = Owner.GetType().GetMethod(Method, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
            try
            {
                // Reflection wraps exceptions thrown by the called method, so the inner one is
                // rethrown and assertion failures reach the test as themselves.
                return M.Invoke(Owner, Arguments);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        /// <summary>
        /// A click of the window's own event handler Method.
        /// </summary>
        public static void Click(Form Form, string Method)
        {
            // The handler is called directly with a null sender, so the button itself is never
            // clicked.
            Call(Form, Method, null, EventArgs.Empty);
        }

        /// <summary>
        /// A mouse click on the tree at (X, Y).
        /// </summary>
        public static void Click(StructureViewCtrl Tree, int X, int Y, MouseButtons Button = MouseButtons.Left)
        {
            MouseEventArgs e = new MouseEventArgs(Button, 1, X, Y, 0);
            // OnMouseUp follows as a real click would.
            Call(Tree, "OnMouseDown", e);
            Call(Tree, "OnMouseUp", e);
        }

        public static List<StructureNode> Nodes(StructureViewCtrl Tree)
        {
            List<StructureNode> Nodes = new List<StructureNode>();
            // Asks for the row at each row's top, y = index × (RowHeight + RowSpacing), until
            // getNode gives null; with 16 and 2 that is y = 0, 18, 36 and so on.
            for (StructureNode N; (N = Tree.getNode(0, Nodes.Count * (Tree.RowHeight + Tree.RowSpacing))) != null; ) Nodes.Add(N);
            return Nodes;
        }

        public static List<string> Texts(StructureViewCtrl Tree)
        {
            return Nodes(Tree).ConvertAll(N => N.Text);
        }

        public static T Find<T>(Control Parent, Func<T, bool> Match) where T : Control
        {
            // Depth first: each control is tested before its children, and the first match wins.
            foreach (Control C in Parent.Controls)
            {
                if (C is T && Match((T)C)) return (T)C;
                T Found = Find(C, Match);
                if (Found != null) return Found;
            }
            return null;
        }

        public static Action<Form> Press(string Button)
        {
            // If no button has exactly that text this throws, and Dialogs records it as a failed
            // step.
            return F => Find<Button>(F, B => B.Text == Button).PerformClick();
        }

        /// <summary>
        /// Answers a message box, which must say Text.
        /// </summary>
        public static Action<Form> Message(string Text, string Button = "OK")
        {
            return F =>
            {
                // The dialog must hold a label whose text equals Text exactly.
                Assert.NotNull(Find<Label>(F, L => L.Text == Text));
                Press(Button)(F);
            };
        }

        /// <summary>
        /// Answers a text prompt with Text and OK.
        /// </summary>
        public static Action<Form> Type(string Text)
        {
            return F =>
            {
                Find<TextBox>(F, T => T.Name == "txtValue").Text = Text;
                Press("OK")(F);
            };
        }

        /// <summary>
        /// Answers a selection dialog with the items of those texts (none for an empty choice).
        /// </summary>
        public static Action<Form> Choose(params string[] Items)
        {
            return F =>
            {
                // Sets the selection of every item, so items that are not named end up unselected.
                foreach (ListViewItem Item in Find<ListView>(F, L => L.Name == "lvItems").Items) Item.Selected = Array.IndexOf(Items, Item.Text) >= 0;
                Press("OK")(F);
            };
        }

        /// <summary>
        /// Answers the file dialog with File.
        /// </summary>
        public static Action<Form> OpenFile(string File)
        {
            return F =>
            {
                // Only a control of exactly type ComboBox, not a subclass, whose text is empty is
                // taken as the file name box.
                Find<ComboBox>(F, C => C.GetType() == typeof(ComboBox) && C.Text == "").Text = File;
                Press("Open")(F);
            };
        }
    }

    /// <summary>
    /// Answers the modal dialogs that open while it is in use, in order, one step each, as a user
    /// would; Dispose fails when a step was left unused or failed.
    /// </summary>
    sealed class Dialogs : IDisposable
    {
        /// <summary>
        /// One step per expected dialog, used in the order given.
        /// </summary>
        private Queue<Action<Form>> Steps;
        /// <summary>
        /// The Windows Forms timer ticks through the message loop, and ShowDialog runs its own
        /// loop, so ticks keep coming while the click that opened the dialog is still blocked.
        /// </summary>
        private Timer Timer = new Timer();
        /// <summary>
        /// The form answered last; it is not answered again while it closes, so the next step waits
        /// for a different form.
        /// </summary>
        private Form Last;
        /// <summary>
        /// Only the first failure is kept; Dispose rethrows it.
        /// </summary>
        private Exception Error;

        public Dialogs(params Action<Form>[] Steps)
        {
            this.Steps = new Queue<Action<Form>>(Steps);
            Timer.Interval = 50;
            Timer.Tick += delegate
            {
                Form Top = null;
                // Takes the last modal, visible form that Application.OpenForms lists.
                foreach (Form F in Application.OpenForms) if (F.Modal && F.Visible) Top = F;
                if (Top == null || Top == Last || this.Steps.Count == 0) return;
                Last = Top;
                try
                {
                    this.Steps.Dequeue()(Top);
                }
                catch (Exception e)
                {
                    Error = Error ?? e;
                    // Closing the dialog lets its ShowDialog return, so the test reaches Dispose
                    // instead of waiting on the form.
                    Top.Close();
                }
            };
            Timer.Start();
        }

        public void Dispose()
        {
            // Stopping the timer first means no step can run after the checks below.
            Timer.Dispose();
            if (Error != null) throw Error;
            // A step left over means a dialog the test expected never opened.
            Assert.Empty(Steps);
        }
    }
}
