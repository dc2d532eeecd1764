/*
 * Wraps a private bind-mode enum in a class exposed through three static instances (None, OneWay,
 * TwoWay). Bindings hold one of these instances, and ToKOBindMode turns it into the matching
 * KOBindmodeType value.
 */
using EvviRel.AppBase.UIXView.KOBinding.KOItems;
using EvviRel.AppBase.UIXView.KOBinding;

namespace AppBase.UIXView.DependecyProperty
{
    public class LOBindMode
	{
		public enum LOBindModeValue
		{
			None,
			OneWay,
			TwoWay
		}
		
		LOBindModeValue _value = LOBindModeValue.None;
        public static LOBindMode None = new LOBindMode { _value = LOBindModeValue.None };
        public static LOBindMode OneWay = new LOBindMode { _value = LOBindModeValue.OneWay };
        public static LOBindMode TwoWay = new LOBindMode { _value = LOBindModeValue.TwoWay };

        /// <summary>
        /// An instance built here keeps the field default, so it maps to KOBindmodeType.none.
        /// </summary>
        public LOBindMode() { }

        public KOBindmodeType ToKOBindMode()
        {
            switch (_value)
            {
                case LOBindModeValue.None:
                    return KOBindmodeType.none;
                case LOBindModeValue.OneWay:
                    return KOBindmodeType.oneway;
                case LOBindModeValue.TwoWay:
                    return KOBindmodeType.twoway;
                // Any enum value not listed above falls back to none rather than throwing.
                default:
                    return KOBindmodeType.none;
            }
        }

	}
}
