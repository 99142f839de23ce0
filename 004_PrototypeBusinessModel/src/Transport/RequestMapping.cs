/*
 * Converts the action and module enums to the names written into request XML, and converts those
 * names back to enum values. RequestGenerator writes the module and action tags with the
 * enum-to-name methods, and RequestReader and ResponseReader read them back with the name-to-enum
 * methods. Each method is a chain of if/else tests over six values, so the names in each pair of
 * overloads must match exactly; a name written by one side but not listed on the other reads back
 * as that side's default.
 */
namespace Prototype.Business.Model.Transport
{
    using System;

    using Prototype.Business.Model.Lib;



    /// <summary>Request Mapping headers class</summary>
    public class RequestMapping
    {
        /// <summary>Constructor</summary>
        public RequestMapping()
        {
        }

        /// <summary>Returns PrototypeAction as string</summary>
        /// <param name="action"> Prototype Action enum</param>
        /// <returns>String for the Prototype enum</returns>
        public string GetAction(PrototypeAction action)
        {
            // Stays empty for any action outside the six tested values, so the request then
            // carries an empty action tag.
            string retValue = string.Empty;
            if(action == PrototypeAction.ADD)
            {
                retValue = "ADD";
            }
            else if(action == PrototypeAction.EDIT)
            {
                retValue = "EDIT";
            }
            else if(action == PrototypeAction.READ)
            {
                retValue = "READ";
            }
            else if(action == PrototypeAction.PROCESS)
            {
                retValue = "PROCESS";
            }
            else if(action == PrototypeAction.DELETE)
            {
                retValue = "DELETE";
            }
            else if(action == PrototypeAction.SPECIAL)
            {
                retValue = "SPECIAL";
            }
            // The returned name becomes the action tag text that GetAction(string) maps back on
            // the receiving side.
            return retValue;
        }

        /// <summary>Returns PrototypeAction for the Action string</summary>
        /// <param name="action"> String for the action</param>
        /// <returns>Prototype Action enum</returns>
        public PrototypeAction GetAction(string action)
        {
            // Starts as READ, so a string that matches none of the six names ends as READ rather
            // than raising an error; for example "ARCHIVE" yields READ.
            PrototypeAction retValue = PrototypeAction.READ;
            if(TextOption.TextEquals(action, "ADD")){
                retValue = PrototypeAction.ADD;
            }
            else if(TextOption.TextEquals(action, "EDIT")){
                retValue = PrototypeAction.EDIT;
            }
            else if(TextOption.TextEquals(action, "READ")){
                // Matching READ explicitly gives the same result as the default, but it keeps the
                // six names parallel with the enum-to-name overload.
                retValue = PrototypeAction.READ;
            }
            else if(TextOption.TextEquals(action, "PROCESS")){
                retValue = PrototypeAction.PROCESS;
            }
            else if(TextOption.TextEquals(action, "DELETE")){
                retValue = PrototypeAction.DELETE;
            }
            else if(TextOption.TextEquals(action, "SPECIAL")){
                retValue = PrototypeAction.SPECIAL;
            }
            return retValue;
        }

        /// <summary>Returns PrototypeModule as string</summary>
        /// <param name="module"> Prototype Module enum</param>
        /// <returns>String for the Prototype enum</returns>
        public string GetModule(PrototypeModules module)
        {
            // Stays empty for any module outside the six tested values, mirroring the action
            // overload above.
            string retValue = string.Empty;
            if(module == PrototypeModules.ADMIN)
            {
                retValue = "ADMIN";
            }
            else if(module == PrototypeModules.CONFIG)
            {
                retValue = "CONFIG";
            }
            else if(module == PrototypeModules.GENERAL)
            {
                retValue = "GENERAL";
            }
            else if(module == PrototypeModules.PUBLISHER)
            {
                retValue = "PUBLISHER";
            }
            else if(module == PrototypeModules.VALIDATOR)
            {
                retValue = "VALIDATOR";
            }
            else if(module == PrototypeModules.VIEWER)
            {
                retValue = "VIEWER";
            }

            return retValue;
        }

        /// <summary>Returns PrototypeModule for the module string</summary>
        /// <param name="module"> String for the module</param>
        /// <returns>Prototype Module enum</returns>
        public PrototypeModules GetModule(string module)
        {
            // Starts as GENERAL, so an unmatched module name such as "REPORTS" reads back as
            // GENERAL instead of failing.
            PrototypeModules retValue = PrototypeModules.GENERAL;
            if(TextOption.TextEquals(module, "ADMIN")){
                retValue = PrototypeModules.ADMIN;
            }
            else if(TextOption.TextEquals(module, "CONFIG")){
                retValue = PrototypeModules.CONFIG;
            }
            else if(TextOption.TextEquals(module, "GENERAL")){
                retValue = PrototypeModules.GENERAL;
            }
            else if(TextOption.TextEquals(module, "PUBLISHER")){
                retValue = PrototypeModules.PUBLISHER;
            }
            else if(TextOption.TextEquals(module, "VALIDATOR")){
                retValue = PrototypeModules.VALIDATOR;
            }
            else if(TextOption.TextEquals(module, "VIEWER")){
                retValue = PrototypeModules.VIEWER;
            }
            // Only the six listed names give anything but GENERAL, so a module added to the enum
            // needs a branch here and in the enum-to-name overload.
            return retValue;
        }
    }
}
