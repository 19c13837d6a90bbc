/*
 * Runs a command line through /bin/sh -c with elevated rights via
 * Authorization.ExecuteWithPrivileges, returning its status code.
 */
using Security;

namespace SystemToolsMac {
    public static class Auth
    {
        private static Authorization _auth;

        public static int ExecuteSHPrivileged(string cmd, string args)
        {
            CreateAuth();
            string str = string.Format("\"\"{0} {1}\"\"", cmd, args);
            return _auth.ExecuteWithPrivileges("/bin/sh", AuthorizationFlags.Defaults, new[] { "-c", str });
        }

        private static void CreateAuth()
        {
            // The authorization is created on first use and reused by every later call.
            if (_auth != null) return;
            _auth = Authorization.Create(AuthorizationFlags.Defaults);
        }
    }
}
