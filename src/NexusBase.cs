/*
 * Connects a hosted application's iNexus interface to the GUI and COM layers. ApplicationHelper
 * wraps one application's Interface. It finds that application's link sets by ID and builds a GUI
 * icon from the icon Nexus returns for the session's application name. NexusLinkSet groups class
 * and view definitions under an ID. NexusClassFactory gives COM clients the IDispatch of the
 * shared Nexus.Instance and never creates a new object.
 */
namespace NexusSpace {
  using System;
  using System.Drawing;
  using System.Drawing.Imaging;
  using System.Windows.Forms;
  using System.Collections;
  using System.Runtime.InteropServices;

  using System.Reflection;
  using Microsoft.Win32;
  using System.Security.Cryptography;

  using DBGUI;
  using DBCAPI;
  using Structure;

  using ApplicationSupport;

  #region  application class ...
  [HellFuscateMe]
  public class ApplicationHelper : DBGUI.iIconProvider {
    public string ApplicationPath = "";
    public string NameSpaceAndType = "";
    public string ApplicationName = "";
    public iNexus Interface;

    [HellFuscateMeNot]
    public NexusLinkSet getLinkSet(string ID) {
      // Returns null when no Interface is set or it reports no link sets; the first set with a
      // matching ID wins, so any later duplicate is never returned.
      if (Interface == null) return null;
      ArrayList lSets = Interface.getLinkSets();
      if (lSets == null) return null;
      foreach (NexusLinkSet lSet in lSets)
        if (lSet.ID == ID)
          return lSet;
      return null;
    }
    [HellFuscateMeNot]
    public override string ToString() {
      return ApplicationName;
    }
    //iIconProvider
    public System.Reflection.Assembly InterfaceAssembly;
    public Type InterfaceType;
    [HellFuscateMeNot]
    public DBGUIIcon getIcon() {
      if (Interface != null) {
        // The lookup uses the session's application name, not the ApplicationName field; if Nexus
        // finds no icon, null is returned.
        System.Drawing.Icon icn = Nexus.getIcon(Interface.getSession().ApplicationName);
        if (icn != null) {
          DBGUIIcon icon = new DBGUIIcon(Nexus.Session);
          icon.Picture = new DBGUIPicture(Nexus.Session, Nexus.DBGUIApp);
          // The Win32 icon is converted because the GUI picture stores a bitmap.
          icon.Picture.Picture.Bmp = icn.ToBitmap();
          return icon;
        }
      }
      return null;
    }
  }
  #endregion

  #region  link set class ...
  [HellFuscateMeNot]
  public class NexusLinkSet {
    public string ID = "";
    public ArrayList ClassDefinitions = new ArrayList();
    public ArrayList ViewDefinitions = new ArrayList();
    public override string ToString() {
      return ID;
    }
  }

  #endregion


  #region  ÖÖNexusClassFactory ... class factory for Nexus ... ÖÖ
  [ComVisible(false)]
  [HellFuscateMe]
  class NexusClassFactory : IClassFactory {
    public int CreateInstance(
      IntPtr pUnkOuter, ref Guid riid,
      out IntPtr ppvObject
      ) {
      ppvObject = IntPtr.Zero;

      // If a controlling IUnknown is provided, fail the call,
      // since this class is not designed to be aggregated.
      if (pUnkOuter != IntPtr.Zero) {
        Marshal.ThrowExceptionForHR(unchecked((int)0x80040110/*E_NOAGGREGATION*/));
      }


      // Only these two GUIDs are accepted; any other riid throws E_NOINTERFACE, so returning 0
      // means success.
      if (riid ==
        Marshal.GenerateGuidForType(typeof(Nexus)) ||
        riid == new Guid("{00000000-0000-0000-C000-000000000046}")
        ) {
        // Every successful call hands out the same Nexus.Instance.
        ppvObject = Marshal.GetIDispatchForObject(Nexus.Instance);
      } else {
        Marshal.ThrowExceptionForHR(unchecked((int)0x80004002/*E_NOINTERFACE*/));
      }
      return 0;

    }

    //
    //Required by IClassFactory
    //
    public int LockServer(bool lockIt) {
      //Do nothing silently succeed.
      return 0;
    }

  }
  #endregion

}
