/*
 * Declares the COM class factory interface; the order of its methods fixes their vtable slots.
 */
using System;
using System.Runtime.InteropServices;

namespace NexusSpace
{
    /// <summary>
    /// The COM class factory interface.
    /// </summary>
    [ComImport]
    [Guid("00000001-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    interface IClassFactory
    {
        /// <summary>
        /// PreserveSig returns the raw HRESULT instead of throwing.
        /// </summary>
        [PreserveSig]
        int CreateInstance(IntPtr pUnkOuter, ref Guid riid, out IntPtr ppvObject);

        [PreserveSig]
        int LockServer(bool lockIt);
    }
}
