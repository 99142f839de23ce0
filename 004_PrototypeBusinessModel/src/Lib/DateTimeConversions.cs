/*
 * Millisecond counts for one second, one minute and one hour.
 */
using System;

namespace Prototype.Business.Model.Lib
{
    public class DateTimeConversions
    {
        public const Int32 oneSecond = 1000;
        public const Int32 oneMinute = 60000;
        public const Int32 oneHour = 3600000;
        public DateTimeConversions() { }
    }
}
