// Stand-in for the Windows Home Server SDK (Microsoft.HomeServer.Common), which no registry serves
// and which needs a home server to answer. Only the members that Security.cs calls are here, and
// they grant nothing: every account has no remote access and a password that is not strong.

namespace Microsoft.HomeServer.Common.Client
{
    public static class GlobalSettings
    {
        public enum RemoteAccessView
        {
            NoAccess,
            BackupsAndFiles,
            BackupsOnly
        }

        public static string WHSUsersGroupName
        {
            get { return "Windows Home Server Users"; }
        }

        public static RemoteAccessView GetRemoteAccessView(string account)
        {
            return RemoteAccessView.NoAccess;
        }
    }
}

namespace Microsoft.HomeServer.Common.PasswordFilter
{
    public enum PolicyStrengthType
    {
        Weak,
        Strong
    }

    public static class PasswordFilterHelper
    {
        public static PolicyStrengthType GetUserPasswordStrength(string account)
        {
            return PolicyStrengthType.Weak;
        }
    }
}
