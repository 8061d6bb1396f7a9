/*
 * A manually driven countdown. It never ticks by itself, so its owner must call Update with each
 * frame's delta time. time is clamped to the range zero to duration, complete and active describe
 * the run state, and the callbacks report start, stop, each tick, each finish and each reset. A
 * finished non-looping timer stays inert until Reset clears complete, while a looping timer
 * rewinds to zero on every finish and stays active.
 */
using UnityEngine;
using System;

namespace Utils
{
  /// <summary>
  /// Basic timing utility.
  /// </summary>
  public class Timer
  {
    public Action<Timer> onComplete;
    public Action<Timer> onUpdate;
    public Action<Timer> onStop;
    public Action<Timer> onStart;
    public Action<Timer> onReset;

    /// <summary>
    /// Written only through the time setter, so it never leaves the range zero to duration.
    /// </summary>
    float _time;

    /// <summary>
    /// Creates an insteance of Timer.
    /// </summary>
    /// <param name="duration">Duration.</param>
    /// <param name="autoStart">If set to <c>true</c> automatically starts running on creation.</param>
    /// <param name="loop">If set to <c>true</c> loop.</param>
    public Timer(float duration, bool autoStart = false, bool loop = false)
    {
      // duration is assigned before time because the time setter clamps against duration.
      this.duration = duration;
      this.loop = loop;
      this.active = autoStart;
      this.time = 0;
      this.complete = false;
    }

    /// <summary>
    /// Gets or sets the time.
    /// </summary>
    /// <value>The time.</value>
    public float time
    {
      get { return _time; }
      set { _time = value > duration ? duration : (value < 0 ? 0 : value); }
    }

    /// <summary>
    /// Gets a value indicating whether timer has complete.
    /// </summary>
    /// <value><c>true</c> if complete; otherwise, <c>false</c>.</value>
    public bool complete
    {
      get;
      private set;
    }

    /// <summary>
    /// Gets a value indicating whether timer is active.
    /// </summary>
    /// <value><c>true</c> if active; otherwise, <c>false</c>.</value>
    public bool active
    {
      get;
      private set;
    }

    /// <summary>
    /// Gets a value indicating whether timer is set to loop.
    /// </summary>
    /// <value><c>true</c> if loop; otherwise, <c>false</c>.</value>
    public bool loop
    {
      get;
      private set;
    }

    /// <summary>
    /// Gets the duration.
    /// </summary>
    /// <value>The duration.</value>
    public float duration
    {
      get;
      private set;
    }

    /// <summary>
    /// Gets the percent complete.
    /// </summary>
    /// <value>The percent complete.</value>
    public float percent
    {
      // A zero duration reports 0 instead of dividing by zero. Example: time 0.5 with duration 2
      // gives 0.25.
      get { return (duration == 0) ? 0 : time / duration; }
    }

    /// <summary>
    /// Updates the timer.
    /// </summary>
    /// <param name="deltaTime">Delta time.</param>
    public void Update(float deltaTime)
    {
      if(active == false)
      {
        return;
      }

      if(complete == true)
      {
        return;
      }

      // Growth is capped at duration, so any overshoot is dropped rather than carried into the
      // next loop. Example: with duration 1, time 0.9 and delta 0.3, time becomes 1; a looping
      // timer then restarts at 0 and the extra 0.2 is lost.
      time = (time + deltaTime) < duration ? (time + deltaTime) : duration;
      if(onUpdate != null)
      {
        // onUpdate runs before the finish check, so on the final tick it sees time equal to
        // duration, before any loop rewind.
        onUpdate(this);
      }

      if(time == duration)
      {
        if(loop == true)
        {
          time = 0;
        }
        else
        {
          complete = true;
          active = false;
        }

        // onComplete fires on every loop cycle as well as on a one-shot finish. For a looping
        // timer, time is already back at 0 when it runs.
        if(onComplete != null)
        {
          onComplete(this);
        }

      }
    }

    /// <summary>
    /// Starts the timer.
    /// </summary>
    public void Start()
    {
      // Callbacks fire only when the state actually changes, so repeated Start or Stop calls are
      // silent.
      if(active == false)
      {
        active = true;
        if(onStart != null)
        {
          onStart(this);
        }
      }
    }

    /// <summary>
    /// Stops the timer.
    /// </summary>
    public void Stop()
    {
      if(active == true)
      {
        active = false;
        if(onStop != null)
        {
          onStop(this);
        }
      }
    }

    /// <summary>
    /// Resets the timer.
    /// </summary>
    public void Reset()
    {
      // Reset leaves active untouched. A running timer keeps running from zero, while one that
      // finished on its own was made inactive and needs Start again.
      time = 0;
      complete = false;
      if(onReset != null)
      {
        onReset(this);
      }
    }

    /// <summary>
    /// Resets the timer.
    /// </summary>
    /// <param name="duration">Duration.</param>
    /// <param name="loop">If set to <c>true</c> loop.</param>
    public void Reset(float duration, bool loop = false)
    {
      // duration is replaced before time is zeroed, in the same order as the constructor.
      this.duration = duration;
      this.loop = loop;
      time = 0;
      complete = false;
      if(onReset != null)
      {
        onReset(this);
      }
    }
  }
}
