/*
 * Position component with short split fields, a double and a long total.
 */
namespace EvviRel.AppBase.Utilities
{
    public struct TPos
    {
        public short sDeg;
        public short sMin;
        public short sSec;
        public short sMillisec;
        public double dDeg;
        public long lDegAllMillisec;
    };
}
