/*
 * Decides whether a Windows identity may use the server remotely and whether it may read a given
 * path. UserHasRemoteAccessRights runs a fixed chain of account checks and stops at the first
 * failure. The private extension helpers reduce the identity to its bare account name for the
 * local account and Home Server setting lookups. UserHasReadPermission instead probes the path
 * while impersonating the identity. Both expect a WindowsIdentity.
 */
using System;
using System.DirectoryServices;
using System.IO;
using System.Reflection;
using System.Security.Principal;
using log4net;
using Microsoft.HomeServer.Common;
using Microsoft.HomeServer.Common.Client;

namespace JalraNo.Feedsource.Web.Utils
{
    public static class Security
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public static bool UserHasReadPermission(string path, IIdentity identity)
        {
            try
            {
                // The cast throws for a non-Windows identity, and the outer catch turns that, like
                // any failure here, into false.
                var principal = new WindowsPrincipal((WindowsIdentity)identity);

                if ( principal.IsInRole(WindowsBuiltInRole.User) )
                {
                    // Everything inside runs under the user's token, so the existence and listing
                    // checks reflect that user's own rights. Disposal reverts to the process
                    // identity even on an early return.
                    using ( ( (WindowsIdentity)identity ).Impersonate() )
                    {
                        if ( Directory.Exists(path) )
                        {
                            try
                            {
                                // Listing the entries is the actual read probe, and its result is
                                // discarded. Only an UnauthorizedAccessException counts as denial
                                // here; other errors reach the outer catch.
                                Directory.GetFileSystemEntries(path);
                            }
                            catch ( UnauthorizedAccessException )
                            {
                                if ( Log.IsDebugEnabled )
                                {
                                    Log.Debug(string.Format("Access denied: User {0} is unauthorized to read {1}", identity.Name, path));
                                }

                                return false;
                            }

                            return true;
                        }

                        // A file is accepted once it is visible under impersonation; its contents
                        // are not opened.
                        if ( File.Exists(path) )
                        {   
                            return true;
                        }

                        if ( Log.IsDebugEnabled )
                        {
                            Log.Debug(string.Format("Access denied: User {0} cannot read {1}", identity.Name, path));
                        }
                    }
                }
            }
            catch ( Exception e )
            {
                if ( Log.IsDebugEnabled )
                {
                    Log.Debug(string.Format("Access denied: UserHasReadPermission failed for user {0} at {1}. {2}", identity.Name, path, e));
                }   
            }

            return false;
        }

        public static bool UserHasRemoteAccessRights(IIdentity identity)
        {
            try
            {
                // Checks run in this order, and the first failing one returns false with a debug
                // message, so administrators are refused even if the later checks would pass.
                // IsEnabled catches its own lookup errors, so a name without a backslash ends here
                // as disabled.
                if ( !identity.IsEnabled() )
                {
                    if ( Log.IsDebugEnabled )
                    {
                        Log.Debug(string.Format("Access denied: User {0} is disabled", identity.Name));
                    }

                    return false;
                }

                var principal = new WindowsPrincipal((WindowsIdentity)identity);

                if ( principal.IsInRole(WindowsBuiltInRole.Administrator) )
                {
                    if ( Log.IsDebugEnabled )
                    {
                        Log.Debug(string.Format("Access denied: User {0} is in role Administrators", identity.Name));
                    }

                    return false;
                }

                if ( !principal.IsInRole(WhsUsersGroup) )
                {
                    if ( Log.IsDebugEnabled )
                    {
                        Log.Debug(string.Format("Access denied: User {0} is not in Windows Home Server Users group", identity.Name));
                    }

                    return false;
                }

                if ( !principal.IsInRole(RemoteDesktopUsersGroup) )
                {
                    if ( Log.IsDebugEnabled )
                    {
                        Log.Debug(string.Format("Access denied: User {0} is not in Remote Desktop Users group", identity.Name));
                    }

                    return false;
                }

                if ( identity.PasswordStrength() != Microsoft.HomeServer.Common.PasswordFilter.PolicyStrengthType.Strong )
                {
                    if ( Log.IsDebugEnabled )
                    {
                        Log.Debug(string.Format("Access denied: User {0} password is not strong", identity.Name));
                    }

                    return false;
                }

                // Only the two listed views allow access; any other setting is refused.
                if ( identity.RemoteAccessView() != GlobalSettings.RemoteAccessView.BackupsAndFiles &&
                     identity.RemoteAccessView() != GlobalSettings.RemoteAccessView.BackupsOnly )
                {
                    if ( Log.IsDebugEnabled )
                    {
                        Log.Debug(string.Format("Access denied: User {0} RemoteAccessView {1} does not allow access", identity.Name, identity.RemoteAccessView()));
                    }

                    return false;
                }

                return true;
            }
            catch ( Exception e )
            {
                if ( Log.IsDebugEnabled )
                {
                    Log.Debug(string.Format("Access denied: User {0}", identity.Name));
                }

                if ( Log.IsDebugEnabled )
                {
                    Log.Debug(e);
                }
                
                // Unlike UserHasReadPermission, failures here are logged and rethrown rather than
                // reported as a denial, so callers must handle them.
                throw;
            }
        }

        private static string RemoteDesktopUsersGroup
        {
            get
            {
                // Resolves the built-in group's well-known SID to its account name on each access,
                // so the name handed to IsInRole is whatever the local system calls that group.
                var remoteDesktopUsersSid = new SecurityIdentifier(WellKnownSidType.BuiltinRemoteDesktopUsersSid, null);
                var remoteDesktopUsersAccount = (NTAccount)remoteDesktopUsersSid.Translate(typeof (NTAccount));
                return remoteDesktopUsersAccount.Value;
            }
        }

        private static string WhsUsersGroup
        {
            get
            {
                return GlobalSettings.WHSUsersGroupName;
            }
        }

        private static string Account(this IIdentity identity)
        {
            // Drops the domain or machine prefix, so "MACHINE\\name" gives "name". A name with no
            // backslash has no second element and throws IndexOutOfRangeException.
            return identity.Name.Split('\\')[1];    
        }

        private static GlobalSettings.RemoteAccessView RemoteAccessView(this IIdentity identity)
        {
            return GlobalSettings.GetRemoteAccessView(identity.Account());
        }

        private static Microsoft.HomeServer.Common.PasswordFilter.PolicyStrengthType PasswordStrength(this IIdentity identity)
        {
            return Microsoft.HomeServer.Common.PasswordFilter.PasswordFilterHelper.GetUserPasswordStrength(identity.Account());
        }

        private static bool IsEnabled(this IIdentity identity) 
        {
        try
        {
            // Finds the user among the local machine's accounts through the WinNT provider. A
            // missing user or property throws and is reported as disabled.
            using ( var de = new DirectoryEntry("WinNT://" + Environment.MachineName + ",computer") )
            using ( DirectoryEntry deUser = de.Children.Find(identity.Account(), "user") )
            {
                int flags = Convert.ToInt32(deUser.Properties["UserFlags"][0]);

                // The account counts as enabled only when bit 0x0002 of UserFlags is clear. For
                // example, flags 0x0202 have it set and give false, while 0x0200 give true.
                return ( flags & 0x0002 ) == 0;
            }
        }
        catch ( Exception e )
        {
            if ( Log.IsDebugEnabled )
            {
                Log.Debug(e.Message);
            }
            
            return false;
        }
        }
    }
}
