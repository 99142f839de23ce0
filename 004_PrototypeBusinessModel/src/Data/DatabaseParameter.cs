/*
 * Carries a named query parameter and its value, typed as a string unless another type is given.
 */
using System.Data;
using System.Data.OleDb;

namespace Prototype.Business.Model.Data
{
    /// <summary>
    /// This class defines database parameters used to query the standards database.
    /// </summary>
    public class DatabaseParameter
    {
        /// <summary>
        /// The two-argument form always sets the type to TYPE_STRING, even though Value is stored
        /// as object.
        /// </summary>
        public DatabaseParameter(string name, string value)
        {
            Name = name;
            Value = value;
            DbType = DatabaseParamType.TYPE_STRING;
        }
        /// <summary>
        /// Value is stored as given, with no check that it fits type.
        /// </summary>
        public DatabaseParameter(string name, object value, DatabaseParamType type)
        {
            Name = name;
            Value = value;
            DbType = type;
        }
        private DatabaseParamType _type;
        public DatabaseParamType DbType
        {
            get { return _type; }
            set { _type = value; }
        }
        private string _name;
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }
        private object _value;
        public object Value
        {
            get { return _value; }
            set { _value = value; }
        }
    }
}
