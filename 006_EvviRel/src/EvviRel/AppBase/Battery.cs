/*
 * Battery change notification types: event args carrying level, status, power source and a low
 * flag, an abstract battery source that raises BatteryChanged, and a holder for the active
 * implementation. Subclasses supply Start and the readings and call OnBatteryChanged to notify
 * subscribers.
 */
using System;
using System.Collections.Generic;
using System.Net.Mail;

namespace EvviRel.AppBase
{
  public class BatteryChangedEventArgs : EventArgs
  {
    private bool          isLow;
    private int           batteryLevel;
    private BatteryStatus status;
    private PowerSource   powerSource;

    public bool IsLow
    {
      get { return isLow; }
      set { isLow = value; }
    }

    public int BatteryLevel
    {
      get { return batteryLevel; }
      set { batteryLevel = value; }
    }

    public BatteryStatus Status
    {
      get { return status; }
      set { status = value; }
    }

    public PowerSource PowerSource
    {
      get { return powerSource; }
      set { powerSource = value; }
    }
  }

  public abstract class BaseBattery: IDisposable
  {
    private BatteryChangedEventHandler batteryChanged;
    private bool                       hasDisposed;

    public abstract void Start();
    public abstract int BatteryLevel { get; }
    public abstract BatteryStatus Status { get; }
    public abstract PowerSource PowerSource { get; }

    protected virtual void OnBatteryChanged(BatteryChangedEventArgs e)
    {
      // With no subscribers there is nothing to raise.
      if(batteryChanged == null) return;

      batteryChanged(this, e);
    }

    public event BatteryChangedEventHandler BatteryChanged
    {
      add
      {
        BatteryChangedEventHandler currentEventHandler, updatedEventHandler;

        // Lock-free update: combine with the handler list read at the start of the pass and retry
        // if another thread changed the field before CompareExchange stored the result.
        do
        {
          currentEventHandler = batteryChanged;
          updatedEventHandler = (BatteryChangedEventHandler)Delegate.Combine(currentEventHandler, value);
        } while (currentEventHandler != System.Threading.Interlocked.CompareExchange(ref batteryChanged, updatedEventHandler, currentEventHandler));
      }
      remove
      {
        BatteryChangedEventHandler currentEventHandler, updatedEventHandler;

        // Same retry loop as add, removing the handler instead.
        do
        {
          currentEventHandler = batteryChanged;
          updatedEventHandler = (BatteryChangedEventHandler)Delegate.Remove(currentEventHandler, value);
        } while (currentEventHandler != System.Threading.Interlocked.CompareExchange(ref batteryChanged, updatedEventHandler, currentEventHandler));
      }
    }

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Runs only for instances never disposed explicitly, since Dispose suppresses finalization.
    /// </summary>
    ~BaseBattery()
    {
      Dispose(false);
    }

    protected virtual void Dispose(bool disposing)
    {
      // Only records that disposal happened; subclasses override this to release their own
      // resources.
      if (!hasDisposed)
      {
        hasDisposed = true;
      }
    }
  }

  public class Battery
  {
    /// <summary>
    /// Null until a BaseBattery is assigned.
    /// </summary>
    private BaseBattery implementation;

    public BaseBattery Implementation
    {
      get { return implementation; }
      set { implementation = value; }
    }
  }
}
