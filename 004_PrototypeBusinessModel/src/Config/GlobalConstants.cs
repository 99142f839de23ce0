/*
 * Holds process-wide application constants, user-facing prompt texts and the current edition.
 * Other code reads these static fields directly, and ConfigUtil builds its per-user folder from
 * appShortFolder. The edition starts as Desktop, and only the edition enum picks the product title
 * and answers the edition queries.
 */
using System.Xml.XPath;
using Prototype.Business.Model.Lib;

#pragma warning disable 1591

namespace Prototype.Business.Model.Config
{
    public partial class GlobalConstants
    {
        public const int MAX_VALIDATION_HISTORY_COUNT = 7;

        /// <summary>
        /// Only two editions exist, so exactly one of IsDesktopEdition and IsServerEdition is true.
        /// </summary>
        internal enum eEdition { Desktop, Server };
        internal static eEdition mEdition = eEdition.Desktop;

        public static string appTitle = "Northwind Research Standards Compliance Validator";
        public static string appTitleDetailsDesktopEdition = "Northwind Research Standards Compliance Validator";
        public static string appTitleDetailsServerEdition = "Northwind Research Standards Compliance Validation Server";
        /// <summary>
        /// Changing this after ConfigUtil.SetInstallationExecutablePath has run does not move
        /// folders already resolved.
        /// </summary>
        public static string appShortFolder = "CYLEBEX";
        public static string applyUserAccessMandatoryMsg = "Please select a role.";
        public static string applyStagingMandatoryMsg = "Please select a staging area.";
        public static string curatorChooseSEQMandatoryMsg = "Please select a sequence.";
        public static string applyRepoMapMandatoryMsg = "Please select a product family.";
        public static string applyRepoMandatoryMsg = "Please select a product.";
        public static string applyRepoEntityMandatoryMsg = "Please select an indication.";

        /// <summary>
        /// Independent of mEdition; nothing here keeps the two in step.
        /// </summary>
        public static bool IsDesktopValidator = true;

        /// <summary>
        /// Returns the server title unless the edition is Desktop.
        /// </summary>
        public static string GetProductDescription()
        {            
            string appTitleDetails = appTitleDetailsServerEdition;
            if (IsDesktopEdition())
            {
                appTitleDetails = appTitleDetailsDesktopEdition;
            }
            return appTitleDetails;
        }

        /// <summary>
        /// Also resets appShortFolder, so call it before the folder setup for the folder name to
        /// take effect.
        /// </summary>
        public static void SetDesktopEdition() 
        { 
            mEdition = eEdition.Desktop;
            appShortFolder = "CYLEBEX";
        }

        public static bool IsDesktopEdition()
        {
            bool retVal = false;
            if (mEdition == eEdition.Desktop)
            {
                retVal = true;
            }
            return retVal;
        }

        public static bool IsServerEdition()
        {
            bool retVal = false;
            if (mEdition == eEdition.Server)
            {
                retVal = true;
            }
            return retVal;
        }
    }
}
