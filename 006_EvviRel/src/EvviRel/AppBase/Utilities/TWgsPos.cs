/*
 * Pairs two TPos values, one for north and one for east.
 */
namespace EvviRel.AppBase.Utilities
{
    public struct TWgsPos
    {
        public TPos xNorth;
        public TPos xEast;
    };
}
