// Stand-in for the maker's DBGUI resources: blank placeholder icons.
using System.Drawing;
using System.Resources;

namespace DBGUI.Properties
{
    public class Resources
    {
        private static ResourceManager Manager = new ResourceManager("DBGUI.Properties.Resources", typeof(Resources).Assembly);

        public static Icon True
        {
            get { return (Icon)Manager.GetObject("True"); }
        }

        public static Icon False
        {
            get { return (Icon)Manager.GetObject("False"); }
        }
    }
}
