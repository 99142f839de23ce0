/*
 * Builds a user record from the attributes of an XML node and raises PropertyChanged when bound
 * values change. The constructor reads the node's attributes through the property setters, so each
 * read raises its change event. When an AddressRuleSet is given, the constructor also resolves a
 * role name and a member list. The member list is comma-separated group names, looked up from the
 * keys in the raw member input. The rule set is stored so that later calls to SetMemberInput can
 * rebuild the member list.
 */
using Prototype.Business.Model.Lib;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;

public sealed class UserRecord : INotifyPropertyChanged {
 private string userId;
 private string userName;
 private string displayName;
 private string comments;
 private string phone;
 private string firstName;
 private string lastName;
 private string title;
 private string email;
 private string roleKey;
 private bool active;
 private bool locked;
 private bool selected;
 private string module;
 private string roleName;
 private string department;
 private string memberInput;
 private string memberListText;
 private string extraText;
 private string status;
 private AddressRuleSet ruleSet = null;
 /// <summary>
 /// A null node leaves every field at its default. Only ruleSet is assigned in that case. ruleSet
 /// is stored first because SetMemberInput below reads it.
 /// </summary>
 public UserRecord(XmlNode node, AddressRuleSet rules) {
  ruleSet = rules;
  bool hasNode = node != null;
  if (hasNode) {
   SetUserId(XMLQuery.GetAttribute(node, "AdminUserId"));
   UserName = XMLQuery.GetAttribute(node, "UserName");
   FirstName = XMLQuery.GetAttribute(node, "FirstName");
   LastName = XMLQuery.GetAttribute(node, "LastName");
   // For example, UserName "u1", FirstName "F" and an empty LastName give "u1 (F)". If both name
   // parts are empty, the display name is just "u1".
   string fullName = FirstName + " " + LastName;
   fullName = fullName.Trim();
   bool hasFullName = fullName.Length > 0;
   if (hasFullName) {
    fullName = " (" + fullName + ")";
    SetDisplayName(UserName + fullName);
   } else {
    SetDisplayName(UserName);
   }

   Title = XMLQuery.GetAttribute(node, "Title");
   Comments = XMLQuery.GetAttribute(node, "Comments");
   Phone = XMLQuery.GetAttribute(node, "Phone");
   Department = XMLQuery.GetAttribute(node, "Department");
   Email = XMLQuery.GetAttribute(node, "Email");
   SetRoleKey(XMLQuery.GetAttribute(node, "Password"));
   // Boolean.Parse throws unless the attribute text is "true" or "false", in any letter case.
   Active = Boolean.Parse(XMLQuery.GetAttribute(node, "Active"));
   Locked = Boolean.Parse(XMLQuery.GetAttribute(node, "Locked"));
   Module = XMLQuery.GetAttribute(node, "Module");
   bool hasRules = rules != null;
   if (hasRules) {
    SetMemberInput(XMLQuery.GetAttribute(node, "RoleListText"));
    // The role key is lower-cased and trimmed before the lookup, so the dictionary keys must be in
    // that form. RoleName stays empty when no key matches.
    string key = GetRoleKey().ToLower().Trim();
    RoleName = string.Empty;
    bool found = rules.HashRoleName.ContainsKey(key);
    if (found) {
     RoleName = rules.HashRoleName[key];
    }
   }
  }
 }
 public string GetExtraText() {
  string value = extraText ?? string.Empty;
  return value;
 }
 public void SetExtraText(string text) {
  extraText = text ?? string.Empty;
 }
 public string GetMemberInput() {
  string value = memberInput ?? string.Empty;
  return value;
 }
 /// <summary>
 /// The input is stored lower-cased, and the member list text is rebuilt at once. This needs
 /// ruleSet to be set.
 /// </summary>
 public void SetMemberInput(string text) {
  memberInput = text ?? string.Empty;
  memberInput = memberInput.ToLower();
  UpdateMemberListText();
 }
 public string MemberListText {
  get {
   string result = memberListText ?? string.Empty;
   return result;
  }
  set {
   memberListText = value;
   OnPropertyChanged("MemberListText");
  }
 }
 public event PropertyChangedEventHandler PropertyChanged;
 /// <summary>
 /// Notifications carry the property name as a string, so bindings must use these exact names.
 /// </summary>
 private void OnPropertyChanged(string propertyName) {
  bool hasHandler = PropertyChanged != null;
  if (hasHandler) {
   PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
  }
 }
 public bool Active {
  get {
   return active;
  }
  set {
   active = value;
   OnPropertyChanged("Active");
  }
 }
 public bool Locked {
  get {
   return locked;
  }
  set {
   locked = value;
   OnPropertyChanged("Locked");
  }
 }
 /// <summary>
 /// Selected and Status are never read from the XML. They start as false and null.
 /// </summary>
 public bool Selected {
  get {
   return selected;
  }
  set {
   selected = value;
   OnPropertyChanged("Selected");
  }
 }
 public string Status {
  get {
   return status;
  }
  set {
   status = value;
   OnPropertyChanged("Status");
  }
 }
 public string GetUserId() {
  return userId;
 }
 public void SetUserId(string id) {
  userId = id;
 }
 public string UserName {
  get {
   return userName;
  }
  set {
   userName = value;
   OnPropertyChanged("UserName");
  }
 }
 public string GetDisplayName() {
  return displayName;
 }
 /// <summary>
 /// This raises the change under the name "FullName", so listeners must watch that name, not
 /// "DisplayName".
 /// </summary>
 public void SetDisplayName(string name) {
  displayName = name;
  OnPropertyChanged("FullName");
 }
 public string FirstName {
  get {
   return firstName;
  }
  set {
   firstName = value;
   OnPropertyChanged("FirstName");
  }
 }
 public string LastName {
  get {
   return lastName;
  }
  set {
   lastName = value;
   OnPropertyChanged("LastName");
  }
 }
 public string Title {
  get {
   return title;
  }
  set {
   title = value;
   OnPropertyChanged("Title");
  }
 }
 public string Comments {
  get {
   return comments;
  }
  set {
   comments = value;
   OnPropertyChanged("Comments");
  }
 }
 public string Phone {
  get {
   return phone;
  }
  set {
   phone = value;
   OnPropertyChanged("Phone");
  }
 }
 public string Department {
  get {
   return department;
  }
  set {
   department = value;
   OnPropertyChanged("Department");
  }
 }
 public string Email {
  get {
   return email;
  }
  set {
   email = value;
   OnPropertyChanged("Email");
  }
 }
 public string GetRoleKey() {
  return roleKey;
 }
 /// <summary>
 /// This raises the change under the name "Password".
 /// </summary>
 public void SetRoleKey(string key) {
  roleKey = key;
  OnPropertyChanged("Password");
 }
 public string RoleName {
  get {
   return roleName;
  }
  set {
   roleName = value;
   OnPropertyChanged("RoleName");
  }
 }
 public string Module {
  get {
   return module;
  }
  set {
   module = value;
   OnPropertyChanged("Module");
  }
 }

 /// <summary>
 /// This repeats the constructor's role lookup against the rules passed in, not the stored ruleSet.
 /// The role key must be non-null, because ToLower is called on it.
 /// </summary>
 public void LoadRoleName(AddressRuleSet rules) {
  RoleName = string.Empty;
  string key = GetRoleKey().ToLower().Trim();
  bool found = rules.HashRoleName.ContainsKey(key);
  if (found) {
   RoleName = rules.HashRoleName[key];
  }
 }
 /// <summary>
 /// Commas and semicolons become "|", and outer pipes are trimmed. The result is wrapped in single
 /// pipes, so "admin;ops," becomes "|admin|ops|" before it is split.
 /// </summary>
 private void UpdateMemberListText() {
  string input = GetMemberInput().ToLower().Trim();
  input = input.Replace(',', '|');
  input = input.Replace(';', '|');
  input = input.Trim(new char[] { '|' });
  input = "|" + input.Trim() + "|";
  string text = string.Empty;
  List<string> parts = TextOption.ParseStringComponentsFromDelimeter(input, "|", true);
  int index = 0;
  while (index < parts.Count) {
   string part = parts[index];
   // Keys not found in ruleSet.HashUserGroupName are skipped silently. ruleSet must be set here, so calling
   // SetMemberInput on a record built with null rules throws.
   bool found = ruleSet.HashUserGroupName.ContainsKey(part);
   if (found) {
    string name = ruleSet.HashUserGroupName[part];
    text = text + ", " + name;
   }
   index++;
  }
  // For example, group names "A" and "B" first give ", A, B". Trimming only commas leaves " A, B"
  // with a leading space. If no key matches, the text is empty.
  text = text.Trim(new char[] { ',' });
  MemberListText = text;
 }
}
