namespace Prototype_Main.Actions
{
    /// <summary>
    /// User interface texts of the ICH product, excipient, indication and galenic form dialogs.
    /// </summary>
    public static class ctlUIItem
    {
        // titles
        public const string Add = "Add";
        public const string Add2 = "Add";
        public const string Edit = "Edit";

        // labels
        public const string Folder_Name = "Folder name: ";
        public const string ItemName_Itsml_Identifier = "Identifier: ";

        // the property a galenic form entry shows
        public const string Ich4AdaGalenicFormDesc = "Text";

        // messages
        public const string msg_IchActiveIngerdient = "Please enter the active ingredient.";
        public const string msg_IchActiveIngerdientTextLong = "The active ingredient must not be longer than 255 characters.";
        public const string msg_IchActiveIngerdientList = "This product is already in the list.";
        public const string msg_IchStrength = "Please enter the strength.";
        public const string msg_IchStrengthTextLong = "The strength must not be longer than 255 characters.";
        public const string msg_IchCompositionDescription = "Please enter the composition.";
        public const string msg_IchCompositionDescriptionTextLong = "The composition must not be longer than 255 characters.";
        public const string msg_MlpCmpCodeSpec = "Please enter a folder name.";
        public const string msg_EditIchProductCMDCodeUse = "This folder name is already used by another product.";
        public const string msg_EditIchExcipient = "Please enter the excipient.";
        public const string msg_ExcipientTextLong = "The excipient must not be longer than 255 characters.";
        public const string msg_ExcipientCmdCode = "Please enter a folder name.";
        public const string msg_ExcipientCmdCodeUse = "This folder name is already used by another excipient.";
        public const string msg_IchExcipientTxtDouble = "This excipient is already in the list.";
        public const string msg_IchTherapeuticIndicationText = "Please enter the indication.";
        public const string msg_IchTherapeuticIndicationTextLong = "The indication must not be longer than 255 characters.";
        public const string msg_IchTherapeuticIndicationCode = "Please enter a folder name.";
        public const string msg_IchTherapeuticIndicationCodeUsed = "This folder name is already used by another indication.";
        public const string msg_EditIchGalenicFormCode = "Please enter the galenic form code.";
        public const string msg_EditIchGalenicFormAuthNumMed = "Please enter the authorisation number for human medicine.";
        public const string msg_EditIchGalenicFormAuthNumVet = "Please enter the authorisation number for veterinary medicine.";
        public const string msg_EditIchGalenicFormSel = "Please select the galenic form.";
    }
}
