/*
 * Holds five string constants naming Lov kinds for forms; the class is internal and has no
 * behavior, only compile-time values.
 */
using System;

namespace MOT.Managers.Form
{
    class FormLovTypes
    {
        public const String CODE = "Code";
        public const String CODETEXT = "CodeText";
        public const String ENVCODE = "EnvCode";
        public const String INCIDENT = "IncidentCode";
        public const String CUSTOM = "Custom";
    }
}
