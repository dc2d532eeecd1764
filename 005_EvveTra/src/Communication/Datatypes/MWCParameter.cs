/*
 * Extends MParameter with string constants used as parameter keys, and overrides the Java entity
 * name that it reports.
 */
using System;
using EvviRel.AppBase;
using MOT.Communication.Datatypes;

namespace EvveTra.Communication.Datatypes {
    public class MWCParameter : MParameter
    {
		/// <summary>
		/// Overrides the base method so that an instance reports this subclass's qualified name
		/// instead of the one MParameter gives.
		/// </summary>
		public override String getJavaEntityClassName() { return "ch.evvirel.whirlpool.monomot.comm.datatypes.MWCParameter" ; }

        /// <summary>
        /// Each constant's value is the same text as its own identifier, so the key string and the
        /// constant name can be used interchangeably.
        /// </summary>
        public const String FR_FIXEDPRICE_ACTIVE = "FR_FIXEDPRICE_ACTIVE";
        public const String DE_FIXEDPRICE_ACTIVE = "DE_FIXEDPRICE_ACTIVE";
        public const String NL_FIXEDPRICE_ACTIVE = "NL_FIXEDPRICE_ACTIVE";
        public const String BE_FIXEDPRICE_ACTIVE = "BE_FIXEDPRICE_ACTIVE";
        public const String CH_FIXEDPRICE_ACTIVE = "CH_FIXEDPRICE_ACTIVE";
        public const String AT_FIXEDPRICE_ACTIVE = "AT_FIXEDPRICE_ACTIVE";
        public const String MIN_SAR_VALUE_NL = "MIN_SAR_VALUE_NL";
        public const String MIN_SAR_VALUE_BE = "MIN_SAR_VALUE_BE";
        public  const string MATERIALALLOWED_EXTERNALKEYS_SPARE_PART = "MATERIALALLOWED_EXTERNALKEYS_SPARE_PART";
    }
}
