using System;

/// <summary>
/// A self-defined time-range based on the DateTime-structure.
/// </summary>
[Obsolete("Unused", true)]
class TimeRange
{
    public DateTime Start { get; set; }

    public DateTime End { get; set; }


    public TimeRange() { }

    public TimeRange(DateTime start, DateTime end)
    {
        this.Start = start;
        this.End = end;
    }

    /// <summary>
    /// Returns the overlapping time-duration in ticks as a long; if the ranges do not overlap the result is 0.
    /// </summary>
    /// <param name="other"></param>
    /// <returns></returns>
    public long GetOverlapTicks(TimeRange other)
    {
        long ownTicks = this.Start.Ticks;
        long otherTicks = other.Start.Ticks;
        // The overlap runs from the later start to the earlier end; for ranges 10 to 30 and 20 to
        // 50 in ticks this gives 20 to 30, an overlap of 10.
        long overlapStart = (ownTicks > otherTicks) ? ownTicks : otherTicks;
        ownTicks = this.End.Ticks;
        otherTicks = other.End.Ticks;
        long overlapEnd = (ownTicks < otherTicks) ? ownTicks : otherTicks;
        long overlap = overlapEnd - overlapStart;
        // Disjoint ranges give a negative difference, clamped to 0; touching ranges also give 0.
        return (overlap < 0L) ? 0L : overlap;
    }
}
