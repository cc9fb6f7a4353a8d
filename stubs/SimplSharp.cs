// Stand-in for the control system's runtime (Crestron.SimplSharp and the namespaces the module
// names in its using lines): only the members that the module calls, over .NET's own types.
using System.Threading;

namespace Crestron.SimplSharp
{
    public class CCriticalSection
    {
    }

    public class CEvent
    {
        readonly AutoResetEvent handle = new AutoResetEvent(false);

        public void Close() { handle.Close(); }
        public bool Reset() { return handle.Reset(); }
        public bool Set() { return handle.Set(); }
        public bool Wait(int timeOutInMs) { return handle.WaitOne(timeOutInMs); }
    }

    public class CMutex
    {
        readonly Mutex handle = new Mutex();

        public void Close() { handle.Close(); }
        public void ReleaseMutex() { handle.ReleaseMutex(); }
        public bool WaitForMutex() { return handle.WaitOne(); }
    }
}

// The module names these namespaces but uses nothing in them.
namespace Crestron.SimplSharpPro { internal class NamespaceMarker { } }
namespace Crestron.SimplSharpPro.CrestronThread { internal class NamespaceMarker { } }
namespace Crestron.SimplSharpPro.Diagnostics { internal class NamespaceMarker { } }
namespace Crestron.SimplSharpPro.DeviceSupport { internal class NamespaceMarker { } }
