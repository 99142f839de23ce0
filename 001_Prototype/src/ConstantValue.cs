namespace Prototype
{
    /// <summary>
    /// Request names, request keys, list separators and texts of the product, registered product
    /// and repository dialogs.
    /// </summary>
    public static class ConstantValue
    {
        // requests
        public const string MODULE_NAME_REG_PRODUCT = "RegProduct";
        public const string MODULE_NAME_REPOSITORY = "Repository";

        // request keys
        public const string ACTION_ITEM_ADD_EDIT = "AddEdit";
        public const string ACTION_ITEM_PROD_ID = "ProdID";
        public const string ACTION_ITEM_NAME = "Name";
        public const string ACTION_ITEM_VENDOR_PREFIX = "Vendor";
        public const string ACTION_ITEM_VENDOR_COUNT = "VendorCount";
        public const string ACTION_ITEM_REPO_ID = "RepoID";
        public const string ACTION_ITEM_REPO_DISPLAY_NAME = "RepoName";
        public const string ACTION_ITEM_PATH = "Path";
        public const string ACTION_ITEM_IS_ACTIVE = "IsActive";
        public const string ADD_STATE = "Add";
        public const string EDIT_STATE = "Edit";

        // the property the item lists show
        public const string COLUMN_NAME = "Name";

        // separators
        public const string CHAR_COMMA = ",";
        public const string CHAR_SEMICOLON = ";";
        public const string CHAR_SPACE = " ";
        public const string CHAR_BACK_SLASH = "\\";
        public const string CHAR_FWD_SLASH = "/";

        // product types
        public const string PROD_MANAGEMENT = "Management";
        public const string PROD_REPORT = "Report";
        public const string PROD_SUPPLICANT = "Supplicant";
        public const string PROD_PATCH_PARSER = "Patch Parser";

        // texts
        public const string ADD_TITLE = "Add";
        public const string EDIT_TITLE = "Edit";
        public const string ERR_MESSAGE_SELECT = "Please select an item.";
        public const string ERR_MESSAGE_VENDOR_ADD = "Please add at least one vendor.";
        public const string ERR_MESSAGE_PROD_SEL = "Please select a product.";
        public const string ERR_MESSAGE_VER_ADD = "Please enter a version.";
        public const string ERR_MESSAGE_PROD_EXIST = "This product already exists.";
        public const string ERR_MESSAGE_DESP_NAME = "Please enter a name.";
        public const string ERR_MESSAGE_DESP_NAME_INVALID = "The name must not contain spaces, slashes or semicolons.";
        public const string ERR_MESSAGE_PATH = "Please enter a path.";
    }
}
