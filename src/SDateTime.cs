/*
 * Holds date and time parts as separate small integers, with milliseconds kept in an unsigned
 * field.
 */
namespace LANNOLOR.DB4CLR
{
    [System.CLSCompliant(false)]
    internal struct SDateTime
    {
        public short nYear;
        public sbyte nMonth;
        public sbyte nDay;
        public sbyte nHour;
        public sbyte nMinute;
        public sbyte nSecond;
        public ushort nMilli;
    }
}
