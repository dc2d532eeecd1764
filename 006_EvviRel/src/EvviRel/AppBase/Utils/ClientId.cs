/*
 * Derives a non-positive id from current milliseconds, wrapped below int.MaxValue.
 */
namespace EvviRel.AppBase.Utils
{
    using System;

    public static class ClientId
    {
        public static int Generate()
        {
            return -(int)(DateTime.Now.Ticks / 10000 % int.MaxValue);
        }
    }
}
