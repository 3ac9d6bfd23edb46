using System;
using System.Threading;

namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// .NET Framework 4.8 has no ModuleInitializerAttribute; the compiler needs only its name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, Inherited = false)]
    internal sealed class ModuleInitializerAttribute : Attribute { }
}

namespace BrineTia.Tests
{
    /// <summary>
    /// Linked into every test assembly (tests/Directory.Build.props). Mono writes a changed registry
    /// key to disk 3 s after the change, from a one-shot System.Threading.Timer. The tests change keys
    /// up to their last moment: FormBase saves the size and place of each form closed, RegistryHelper
    /// creates and sets keys, the licence tests set theirs. Those timers then fire while xunit unloads
    /// the test domain, and when the unload's thread abort reaches the domain's timer scheduler as it
    /// sorts its timers, Array.Sort turns the abort into an unhandled InvalidOperationException whose
    /// handler in the runner (Environment.Exit) deadlocks with the unload. So the domain waits, before
    /// its threads are aborted, for Mono's flush delay and a margin: every key changed by then is written
    /// and no timer of the registry is left to fire during the abort.
    /// </summary>
    internal static class RegistryFlushBeforeUnload
    {
        private const int MonoRegistryFlushDelay = 3000;

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Register()
        {
            AppDomain.CurrentDomain.DomainUnload += (s, e) => Thread.Sleep(MonoRegistryFlushDelay + 500);
        }
    }
}
