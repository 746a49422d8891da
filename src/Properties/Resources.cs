/*
 * Gets the Nexus icon on each access from this assembly's NexusSpace.Properties.Resources
 * resources through one shared ResourceManager.
 */
using System.Drawing;
using System.Resources;

namespace NexusSpace.Properties
{
    internal class Resources
    {
        private static ResourceManager Manager = new ResourceManager("NexusSpace.Properties.Resources", typeof(Resources).Assembly);

        internal static Icon Nexus
        {
            get { return (Icon)Manager.GetObject("Nexus"); }
        }
    }
}
