/*
 * Declares the integer constant MOT with the value 10.
 */
using EvviRel.AppBase.Utils;
using MOT.Communication;
using MOT.Communication.Datatypes;

namespace MOT
{
    public class ApplicationSubType
    {
        public const int MOT = 10;
    }
}
