using System;
using System.Collections.Generic;
using System.DirectoryServices;

namespace Prototype.Business.Module.Mgmt.Security
{
    /// <summary>
    /// Signs users in against a data store's LDAP directory (server, port and naming context) and
    /// reads its groups, containers and user entries, binding as the given user.
    /// </summary>
    public class LdapAuthenticator
    {
        private DirectoryEntry Bind(string server, string port, string context, string userName, string password)
        {
            string path = "LDAP://" + server;
            if (!string.IsNullOrEmpty(port))
                path += ":" + port;
            if (!string.IsNullOrEmpty(context))
                path += "/" + context;
            return new DirectoryEntry(path, userName, password, AuthenticationTypes.Secure);
        }

        /// <summary>
        /// True when the directory accepts the user name and password.
        /// </summary>
        public bool Authenticate(string server, string port, string context, string userName, string password)
        {
            try
            {
                using (DirectoryEntry root = Bind(server, port, context, userName, password))
                {
                    object nativeObject = root.NativeObject;
                    return nativeObject != null;
                }
            }
            catch (PlatformNotSupportedException)
            {
                throw;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// True when the directory has a user entry with the given account name.
        /// </summary>
        public bool VerifyEntry(string server, string port, string context, string container, string userName, string password, string accountName)
        {
            using (DirectoryEntry root = Bind(server, port, context, userName, password))
            using (DirectorySearcher searcher = new DirectorySearcher(root))
            {
                searcher.Filter = "(&(objectCategory=person)(sAMAccountName=" + Escape(accountName) + "))";
                return searcher.FindOne() != null;
            }
        }

        public List<string> GetGroupNames(string server, string port, string context, string userName, string password)
        {
            return FindNames(server, port, context, userName, password, "(objectCategory=group)");
        }

        public List<string> GetContainerNames(string server, string port, string context, string userName, string password)
        {
            return FindNames(server, port, context, userName, password, "(|(objectCategory=organizationalUnit)(objectCategory=container))");
        }

        private List<string> FindNames(string server, string port, string context, string userName, string password, string filter)
        {
            List<string> names = new List<string>();
            using (DirectoryEntry root = Bind(server, port, context, userName, password))
            using (DirectorySearcher searcher = new DirectorySearcher(root))
            {
                searcher.Filter = filter;
                searcher.PropertiesToLoad.Add("distinguishedName");
                using (SearchResultCollection results = searcher.FindAll())
                {
                    foreach (SearchResult result in results)
                        names.Add(GetValue(result, "distinguishedName"));
                }
            }
            return names;
        }

        /// <summary>
        /// The user entries below the given containers (or the whole context when none is given),
        /// members of one of the given groups when any is given, whose name contains the search text.
        /// </summary>
        public List<LdapEntry> SearchEntries(string server, string port, string context, string userName, string password,
                                             List<string> containers, List<string> groups, string searchText)
        {
            List<LdapEntry> entries = new List<LdapEntry>();
            string filter = "(objectCategory=person)(objectClass=user)";
            if (!string.IsNullOrEmpty(searchText))
                filter += "(|(sAMAccountName=*" + Escape(searchText) + "*)(displayName=*" + Escape(searchText) + "*))";
            if (groups.Count > 0)
            {
                string groupFilter = string.Empty;
                for (int i = 0; i < groups.Count; i++)
                    groupFilter += "(memberOf=" + Escape(groups[i]) + ")";
                filter += "(|" + groupFilter + ")";
            }
            filter = "(&" + filter + ")";

            List<string> bases = new List<string>(containers);
            if (bases.Count == 0)
                bases.Add(context);
            for (int b = 0; b < bases.Count; b++)
            {
                using (DirectoryEntry root = Bind(server, port, bases[b], userName, password))
                using (DirectorySearcher searcher = new DirectorySearcher(root))
                {
                    searcher.Filter = filter;
                    using (SearchResultCollection results = searcher.FindAll())
                    {
                        foreach (SearchResult result in results)
                        {
                            entries.Add(new LdapEntry(GetValue(result, "sAMAccountName"), GetValue(result, "givenName"), GetValue(result, "sn"),
                                                      GetValue(result, "displayName"), GetValue(result, "mail"), GetValue(result, "telephoneNumber"),
                                                      GetValue(result, "department"), GetValue(result, "title"), GetValue(result, "distinguishedName")));
                        }
                    }
                }
            }
            return entries;
        }

        private static string GetValue(SearchResult result, string name)
        {
            if (result.Properties.Contains(name) && result.Properties[name].Count > 0)
                return Convert.ToString(result.Properties[name][0]);
            return string.Empty;
        }

        private static string Escape(string value)
        {
            return (value ?? string.Empty).Replace("\\", "\\5c").Replace("*", "\\2a").Replace("(", "\\28").Replace(")", "\\29");
        }
    }
}
