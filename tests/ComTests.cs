/*
 * Tests of NexusClassFactory used through IClassFactory. For both the GUID of the Nexus type and
 * IUnknown's IID it must hand out the running Nexus.Instance. With an outer object (aggregation)
 * or any other IID it must fail with the matching COM HRESULT.
 */
using System;
using System.Runtime.InteropServices;
using Xunit;
using static NexusSpace.Tests.Helpers;

namespace NexusSpace.Tests
{
    public class ComTests
    {
        [Fact]
        public void TheFactoryHandsOutTheRunningNexus()
        {
            using (Start(NewFolder()))
            {
                IClassFactory Factory = new NexusClassFactory();
                // The second GUID is the standard IID of IUnknown.
                foreach (Guid IID in new Guid[] { Marshal.GenerateGuidForType(typeof(Nexus)), new Guid("00000000-0000-0000-C000-000000000046") })
                {
                    // CreateInstance takes the IID by ref, and a foreach variable cannot be passed
                    // that way, so it is copied first.
                    Guid Asked = IID;
                    Assert.Equal(0, Factory.CreateInstance(IntPtr.Zero, ref Asked, out IntPtr Pointer));
                    // Mapping the returned pointer back must give the very same managed object,
                    // not a new Nexus.
                    Assert.Same(Nexus.Instance, Marshal.GetObjectForIUnknown(Pointer));
                }
                // LockServer is expected to answer S_OK (0).
                Assert.Equal(0, Factory.LockServer(true));
            }
        }

        [Fact]
        public void TheFactoryRefusesAggregationAndOtherInterfaces()
        {
            using (Start(NewFolder()))
            {
                IClassFactory Factory = new NexusClassFactory();
                Guid IID = Marshal.GenerateGuidForType(typeof(Nexus));
                // The pointers start non-zero so that a zero afterwards shows the factory cleared
                // them.
                IntPtr Pointer = new IntPtr(1);
                // A non-zero outer pointer asks for aggregation, which must be refused with
                // CLASS_E_NOAGGREGATION.
                Exception Refused = Record.Exception(() => Factory.CreateInstance(new IntPtr(1), ref IID, out Pointer));
                Assert.Equal(unchecked((int)0x80040110), Refused.HResult);

                IID = Guid.NewGuid();
                Pointer = new IntPtr(1);
                Refused = Record.Exception(() => Factory.CreateInstance(IntPtr.Zero, ref IID, out Pointer));
                // A new random IID names an interface the factory cannot give, so it must fail
                // with E_NOINTERFACE and leave the out pointer at zero.
                Assert.Equal(unchecked((int)0x80004002), Refused.HResult);
                Assert.Equal(IntPtr.Zero, Pointer);
            }
        }
    }
}
