/*
 * Three photo resolution levels, Low, Medium and High, with implicit values 0 to 2.
 */
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.Xml;
using MOT.Communication;

namespace MOT
{
    public enum PhotoResolutionConst
    {
        Low,
        Medium,
        High
    }
}
