/*
 * Lists battery charge states, from charging and full through to unknown.
 */
namespace EvviRel.AppBase;

public enum BatteryStatus
{
	Charging,
	Discharging,
	Full,
	NotCharging,
	Unknown
}
