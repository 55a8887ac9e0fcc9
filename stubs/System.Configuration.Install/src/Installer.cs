// Stand-in for .NET Framework's System.Configuration.Install, which .NET 10 lacks, so that the
// net48 CustomInstaller.dll can be loaded by the tests on .NET 10 (its class derives from Installer).
// Only the members CustomInstaller uses: Installer.Context, OnAfterInstall, OnAfterUninstall,
// InstallContext.Parameters and InstallException(string). Nothing here runs an installation.
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;

namespace System.Configuration.Install
{
    public class InstallContext
    {
        public StringDictionary Parameters { get; } = new StringDictionary();
    }

    public class Installer : Component
    {
        public InstallContext Context { get; set; }

        protected virtual void OnAfterInstall(IDictionary savedState)
        {
        }

        protected virtual void OnAfterUninstall(IDictionary savedState)
        {
        }
    }

    public class InstallException : SystemException
    {
        public InstallException(string message) : base(message)
        {
        }
    }
}
