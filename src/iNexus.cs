using System.Collections;
using ApplicationSupport;
using DBCAPI;

namespace NexusSpace
{
    /// <summary>
    /// The interface of an application that Nexus loads: its link sets, its session and its
    /// database.
    /// </summary>
    public interface iNexus
    {
        ArrayList getLinkSets();
        Session getSession();
        DataBase getDB();
    }
}
