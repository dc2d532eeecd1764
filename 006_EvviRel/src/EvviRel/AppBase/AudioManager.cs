/*
 * Abstract audio base that keeps record and play state in bindable properties and runs a periodic
 * tick that subclasses handle in OnTimerEllapsed. Record, play, pause, resume and stop here only
 * switch Status and start or stop that timer, while subclasses do the audio work in their
 * overrides. Alarm repetition is handed to a RepeatingAlarmContext, optionally after a cancellable
 * delay. Snooze sets a future awake time that IsMuted checks, and schedules resetSnooze to run the
 * caller's action once.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Utils;

namespace EvviRel.AppBase
{
  public abstract class AudioManager : BindableBase, IDisposable
  {
    private RepeatingAlarmContext repeatingAlarmContext;
    private double     duration;
    private double     currentTime;
    private AudioManagerStatus status;
    /// <summary>
    /// Cancels a delayed alarm start that has not fired yet; a new source is created for each
    /// delayed start.
    /// </summary>
    private CancellationTokenSource cts = new CancellationTokenSource();
    /// <summary>
    /// Tick period in milliseconds given to the timer.
    /// </summary>
    protected int TimerInterval        = 1000;

    private PCLTimer timer;
    /// <summary>
    /// End of the current snooze; null when not snoozed.
    /// </summary>
    private DateTime? awakeTime;

    /// <summary>
    /// Runs once when a snooze ends, then is cleared.
    /// </summary>
    private Action resetAction;

    private CancellationTokenSource snoozeCts;

    protected abstract void OnTimerEllapsed();

    public abstract void PlaySingle();
    public abstract void PlayAlarm();
    public abstract void PlayLowToneAlarm();
    public abstract string RecordingFileExtension { get; }

    public virtual string StartRecording()
    {
      Status = AudioManagerStatus.Recording;

      StartTimer();
      return null;
    }

    public virtual RecordedAudio StopRecording()
    {
      Status = AudioManagerStatus.Idle;

      StopTimer();
      return null;
    }

    public virtual string Play(byte[] audio, string extension = null)
    {
      Status = AudioManagerStatus.Playing;

      StartTimer();
      return null;
    }

    public virtual void Pause()
    {
      Status = AudioManagerStatus.Paused;

      StopTimer();
    }

    public virtual void Resume()
    {
      Status = AudioManagerStatus.Playing;

      StartTimer();
    }

    public virtual void Stop()
    {
      Status = AudioManagerStatus.Idle;

      StopTimer();
    }

    public double Duration
    {
      get { return duration; }
      protected set { SetProperty(ref duration, value); }
    }

    public double CurrentTime
    {
      get { return currentTime; }
      protected set { SetProperty(ref currentTime, value); }
    }

    public AudioManagerStatus Status
    {
      get { return status; }
      protected set { SetProperty(ref status, value); }
    }

    private void TimerCallback(object obj)
    {
      OnTimerEllapsed();
    }

    protected void StartTimer()
    {
      // TimerCallback forwards each tick to OnTimerEllapsed; 0 and TimerInterval are the timer's
      // timing arguments.
      timer = new PCLTimer(TimerCallback, null, 0, TimerInterval);
    }

    protected void StopTimer()
    {
      if (timer == null)
        return;

      timer.Dispose();
      timer = null;
      // A last OnTimerEllapsed call after the timer is gone gives the subclass one more update at
      // the stopped state.
      OnTimerEllapsed();
    }

    protected virtual void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (timer != null)
        {
          timer.Dispose();
          timer = null;
        }
      }
    }

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    public virtual void StopAlarmRepeat()
    {
      resetSnooze();
      repeatingAlarmContext?.Stop();
      cts?.Cancel();
    }

    public virtual void RepeatingAlarm(int interval, int count, int delayedStartInterval = 0, bool isLowTone = false)
    {
      lock (this)
      {
        // Any running repetition is stopped first, so the new call starts from a single context.
        repeatingAlarmContext?.Stop();

        if (delayedStartInterval > 0)
        {
          // Cancelling the previous token drops an earlier delayed start that is still waiting.
          cts?.Cancel();
          cts = new CancellationTokenSource();
          var token = cts.Token;
          Task.Delay(delayedStartInterval, token).ContinueWith(a =>
          {
            // If StopAlarmRepeat or a newer delayed call cancelled this token during the wait, no
            // context is created.
            if (!token.IsCancellationRequested)
              repeatingAlarmContext = new RepeatingAlarmContext(this, interval, count, isLowTone);
          });
          return;
        }

        repeatingAlarmContext = new RepeatingAlarmContext(this, interval, count, isLowTone);
      }
    }

    public bool IsMuted()
    {
      // Muted during an active call when muting on calls is enabled, otherwise only while the
      // snooze end lies in the future.
      if (MApplication.Instance.IsMuteOnPhoneCall() && MApplication.Instance.IsPhoneCallActive())
        return true;

      if (awakeTime != null)
        return (awakeTime.Value - DateTime.Now).TotalMilliseconds > 0;

      return false;
    }

    public virtual void Snooze(int intervalInSeconds, Action action)
    {
      // A running snooze is cancelled before being replaced.
      if (awakeTime != null)
        snoozeCts?.Cancel();

      awakeTime     = DateTime.Now.AddSeconds(intervalInSeconds);
      snoozeCts     = new CancellationTokenSource();
      resetAction   = action;

      var time = (awakeTime.Value - DateTime.Now);
      var currentCts = snoozeCts;
      Task.Delay((int)time.TotalMilliseconds, currentCts.Token).ContinueWith(a =>
      {
        // The continuation also runs when the delay is cancelled, so this identity check lets only
        // the latest snooze reset; e.g. Snooze(30) then Snooze(60) ten seconds later cancels the
        // first delay, whose continuation sees a newer source and does nothing.
        if (snoozeCts == currentCts)
          resetSnooze();
      });
      // A wait of zero or less resets at once.
      if (time.TotalMilliseconds <= 0)
        resetSnooze();
    }

    public virtual void Awake()
    {
      awakeTime = null;
      // Cancelling ends the pending delay, and its continuation still sees this source as current,
      // so resetSnooze runs and invokes the stored action.
      snoozeCts?.Cancel();
    }

    public virtual void resetSnooze()
    {
      Logger.info("resetSnooze!");
      awakeTime = null;
      snoozeCts?.Cancel();
      snoozeCts = null;
      // Cleared right after invoking, so each snooze action runs at most once.
      resetAction?.Invoke();
      resetAction = null;
    }
  }
}
