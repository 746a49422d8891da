using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using ApplicationSupport;
using DBCAPI;
using DBGUI;

namespace NexusSpace
{
    /// <summary>
    /// The core of the program: loads the applications and keeps their helpers, keeps its state
    /// (the Nexus context with the application definitions, links and users, the link definitions
    /// and the startup flags) in Nexus.xml in its folder, beside the folder of applications
    /// (DllDir) and the database files.
    /// </summary>
    public class Nexus
    {
        public static Nexus Instance;
        public static Session Session;
        public static DBGUIApp DBGUIApp;
        public DBCAPIApp DBCAPIApp;
        public string Folder;
        public string DllDir;
        public Hashtable Applications = new Hashtable();
        public ArrayList AttachedTables = new ArrayList();
        public frmProgress ProgressDialog = new frmProgress();
        private ArrayList LoadOnStartupNames = new ArrayList();
        private ArrayList OpenOnStartupNames = new ArrayList();

        public Nexus(Session Session, DBGUIApp DBGUIApp, DBCAPIApp DBCAPIApp, string Folder)
        {
            Instance = this;
            Nexus.Session = Session;
            Nexus.DBGUIApp = DBGUIApp;
            this.DBCAPIApp = DBCAPIApp;
            Session.DBGUIApp = DBGUIApp;
            Session.DBCAPIApp = DBCAPIApp;
            this.Folder = Folder;
            DllDir = Path.Combine(Folder, "Applications") + Path.DirectorySeparatorChar;
            DataBase.Folder = Folder;
            Directory.CreateDirectory(Folder);
        }

        public Context Context
        {
            get { return Session.Context; }
        }

        public Scheme Scheme
        {
            get { return DBGUIApp.Scheme; }
        }

        public bool login()
        {
            return Session.CurrentUser != null || Session.login(Environment.UserName);
        }

        /// <summary>
        /// Reads the saved state, when there is one, loads the applications marked load-on-startup
        /// and binds the links to their definitions.
        /// </summary>
        public void load()
        {
            string File = Path.Combine(Folder, "Nexus.xml");
            if (System.IO.File.Exists(File))
            {
                XElement X = XElement.Load(File);
                Context.read(X.Element("Context"), create);
                DBCAPIApp.Context.read(X.Element("DBCAPI"), create);
                DBCAPIApp.LinkDefinitions.AddRange(DBCAPIApp.Context.getSaveables());
                foreach (XElement E in X.Elements("LoadOnStartup")) LoadOnStartupNames.Add(E.Value);
                foreach (XElement E in X.Elements("OpenOnStartup")) OpenOnStartupNames.Add(E.Value);
            }
            foreach (iSaveable S in Context.getSaveables())
            {
                if (S is ApplicationDefinition && loadOnStartup(((ApplicationDefinition)S).getApplicationName()))
                {
                    bool Success = false;
                    ((ApplicationDefinition)S).createApplicationHelper(ref Success);
                }
            }
            initContexts();
        }

        private iSaveable create(string Type)
        {
            if (Type == typeof(ApplicationDefinition).FullName) return new ApplicationDefinition(Session, this, DBGUIApp);
            if (Type == typeof(ApplicationLink).FullName) return new ApplicationLink(Session);
            if (Type == typeof(DBLinkDefinition).FullName) return new DBLinkDefinition(Session, DBCAPIApp, DBGUIApp);
            // the users
            return new User();
        }

        public void save()
        {
            XElement X = new XElement("Nexus", Context.write("Context"), DBCAPIApp.Context.write("DBCAPI"));
            foreach (string Name in LoadOnStartupNames) X.Add(new XElement("LoadOnStartup", Name));
            foreach (string Name in OpenOnStartupNames) X.Add(new XElement("OpenOnStartup", Name));
            X.Save(Path.Combine(Folder, "Nexus.xml"));
        }

        /// <summary>
        /// Binds each ApplicationLink to the link definition of the same database and table, and
        /// lists the link tables of the bound definitions in AttachedTables.
        /// </summary>
        public void initContexts()
        {
            AttachedTables.Clear();
            ArrayList Bound = new ArrayList();
            foreach (iSaveable S in Context.getSaveables())
            {
                if (S is ApplicationLink)
                {
                    ApplicationLink AL = (ApplicationLink)S;
                    foreach (DBLinkDefinition LD in DBCAPIApp.LinkDefinitions)
                    {
                        if (LD.DataBase == AL.DataBase && LD.DataTable == AL.DataTable)
                        {
                            AL.Link = LD;
                            if (!Bound.Contains(LD))
                            {
                                Bound.Add(LD);
                                LD.build();
                                AttachedTables.Add(LD.Table);
                            }
                            break;
                        }
                    }
                }
            }
        }

        public bool loadOnStartup(string ApplicationName)
        {
            return LoadOnStartupNames.Contains(ApplicationName.ToUpper());
        }

        public void setLoadOnStartup(string ApplicationName, bool Load)
        {
            LoadOnStartupNames.Remove(ApplicationName.ToUpper());
            if (Load) LoadOnStartupNames.Add(ApplicationName.ToUpper());
        }

        public void setOpenOnStartup(string ApplicationName, bool Open)
        {
            OpenOnStartupNames.Remove(ApplicationName.ToUpper());
            if (Open) OpenOnStartupNames.Add(ApplicationName.ToUpper());
        }

        /// <summary>
        /// Loads the application file and creates its iNexus class (the one named NameSpaceAndType
        /// when given). The helper is kept in Applications even when that fails, but then null is
        /// returned.
        /// </summary>
        public ApplicationHelper initApplication(string File, string NameSpaceAndType, ref bool Success)
        {
            ApplicationHelper AppHelper = new ApplicationHelper();
            AppHelper.ApplicationPath = File;
            AppHelper.ApplicationName = Utilities.getFileNameWithoutExtension(File);
            Applications[AppHelper.ApplicationName.ToUpper()] = AppHelper;
            try
            {
                AppHelper.InterfaceAssembly = Assembly.LoadFrom(File);
                foreach (Type T in AppHelper.InterfaceAssembly.GetExportedTypes())
                {
                    if (typeof(iNexus).IsAssignableFrom(T) && !T.IsAbstract && (NameSpaceAndType == null || T.FullName == NameSpaceAndType))
                    {
                        AppHelper.InterfaceType = T;
                        AppHelper.NameSpaceAndType = T.FullName;
                        AppHelper.Interface = (iNexus)Activator.CreateInstance(T);
                        break;
                    }
                }
            }
            catch (Exception)
            {
            }
            Success = AppHelper.Interface != null;
            return Success ? AppHelper : null;
        }

        /// <summary>
        /// The loaded helper of that application, names compared case-insensitively; null when it is
        /// not loaded.
        /// </summary>
        public ApplicationHelper getApplicationHelper(string ApplicationName)
        {
            ApplicationHelper AppHelper = (ApplicationHelper)Applications[ApplicationName.ToUpper()];
            return AppHelper != null && AppHelper.Interface != null ? AppHelper : null;
        }

        /// <summary>
        /// The icon of the loaded application's file, else null.
        /// </summary>
        public static Icon getIcon(string ApplicationName)
        {
            ApplicationHelper AppHelper = Instance.getApplicationHelper(ApplicationName);
            return AppHelper == null ? null : Icon.ExtractAssociatedIcon(AppHelper.ApplicationPath);
        }

        public void setColors()
        {
            foreach (System.Windows.Forms.Form F in new ArrayList(Application.OpenForms))
            {
                Scheme.colorize(F);
            }
        }
    }
}
