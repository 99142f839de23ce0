// Stand-in for System.Data.OleDb.OleDbParameter, OleDbParameterCollection and OleDbType: parameters
// are bound by position, as the Access provider binds them.
using System;
using System.Collections.Generic;

namespace System.Data.OleDb
{
    public enum OleDbType
    {
        Empty = 0,
        SmallInt = 2,
        Integer = 3,
        Double = 5,
        Currency = 6,
        Date = 7,
        Boolean = 11,
        Variant = 12,
        VarWChar = 202,
        DBTimeStamp = 135
    }

    public sealed class OleDbParameter
    {
        public OleDbParameter(string name, object value)
        {
            ParameterName = name;
            Value = value;
        }

        public OleDbParameter(string name, OleDbType dataType)
        {
            ParameterName = name;
            OleDbType = dataType;
        }

        public string ParameterName { get; set; }
        public OleDbType OleDbType { get; set; }
        public object Value { get; set; }
    }

    public sealed class OleDbParameterCollection
    {
        private readonly List<OleDbParameter> items = new List<OleDbParameter>();

        public int Count
        {
            get { return items.Count; }
        }

        public OleDbParameter this[int index]
        {
            get { return items[index]; }
        }

        public OleDbParameter Add(OleDbParameter value)
        {
            items.Add(value);
            return value;
        }
    }
}
