using System;

namespace Prototype.Business.Model
{
    /// <summary>
    /// Events of the viewer special controller.
    /// </summary>
    public static class _eCTDDOCActionType
    {
        public static readonly string DoCVData = StringTable.aip(-20702121);
        public const string DoSubstitution = "drill_file";
        public const string DoeCTDCVTOC = "DoeCTDCVTOC";
    }
}
