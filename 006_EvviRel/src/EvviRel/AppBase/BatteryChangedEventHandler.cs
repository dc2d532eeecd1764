/*
 * Delegate signature for battery change events, taking the sender and a BatteryChangedEventArgs.
 */
namespace EvviRel.AppBase;

public delegate void BatteryChangedEventHandler(object sender, BatteryChangedEventArgs e);
