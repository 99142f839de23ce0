namespace Prototype.Business.Model.Data
{
    /// <summary>
    /// The type a DatabaseParameter is bound as. The date and time names all stand for one
    /// date-time value.
    /// </summary>
    public enum DatabaseParamType
    {
        TYPE_STRING,
        Short,
        Int,
        Boolean,
        DateTime,
        DB_PARAM_DATETIME = DateTime,
        DateTimeType = DateTime,
        IsDateTime = DateTime,
        TimeStamp = DateTime,
        Date = DateTime,
        DATE = DateTime,
        Time = DateTime,
        TIME = DateTime
    }
}
