/*
 * Turns a ResourceStatusEnum value into display text by passing a fixed key, with the same text as
 * fallback, to MApplication.Translate.
 */
using EvviRel.AppBase;

namespace MOT.Model
{
    public static class ResourceStatusEnumExtension
    {
        public static string GetReourceStatusString(this ResourceStatusEnum resStatusEnum)
        {            
            switch (resStatusEnum)
            {
                case ResourceStatusEnum.Idle:
                    return MApplication.Translate("Idle", "Idle");

                case ResourceStatusEnum.Suspended:
                    return MApplication.Translate("Suspended", "Suspended");

                case ResourceStatusEnum.Working:
                    return MApplication.Translate("Working", "Working");

                case ResourceStatusEnum.Busy:
                    return MApplication.Translate("Busy", "Busy");

                // Any value outside the four listed cases, including an integer cast to the enum,
                // returns the literal "??" without translation.
                default:
                    return "??";
            }
        }
    }
}
