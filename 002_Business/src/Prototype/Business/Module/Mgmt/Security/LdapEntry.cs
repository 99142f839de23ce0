using System;

namespace Prototype.Business.Module.Mgmt.Security
{
    /// <summary>
    /// One user entry found in a data store's LDAP directory.
    /// </summary>
    public class LdapEntry
    {
        private string loginName;
        private string firstName;
        private string lastName;
        private string displayName;
        private string email;
        private string phone;
        private string department;
        private string title;
        private string distinguishedName;

        public LdapEntry(string loginName, string firstName, string lastName, string displayName, string email,
                         string phone, string department, string title, string distinguishedName)
        {
            this.loginName = loginName;
            this.firstName = firstName;
            this.lastName = lastName;
            this.displayName = displayName;
            this.email = email;
            this.phone = phone;
            this.department = department;
            this.title = title;
            this.distinguishedName = distinguishedName;
        }

        public string GetLoginName() { return loginName; }
        public string GetFirstName() { return firstName; }
        public string GetLastName() { return lastName; }
        public string GetDisplayName() { return displayName; }
        public string GetEmail() { return email; }
        public string GetPhone() { return phone; }
        public string GetDepartment() { return department; }
        public string GetTitle() { return title; }
        public string GetDistinguishedName() { return distinguishedName; }
    }
}
