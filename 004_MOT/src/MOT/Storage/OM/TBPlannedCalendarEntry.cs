/*
 * Stores a snapshot of a calendar item as a row of "TBPlannedCalendarEntry", with report templates
 * and extra data kept in blobs. The plain constructor copies the item's scalar fields, and the
 * reportable-item constructor chains to it before adding reports and the filled-report counter.
 */
using System;
using System.Collections.Generic;
using ch.evvirel.mlogistics.core;
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Serialization;
using MOT.Communication.Datatypes.Report;
using MOT.Sql;
using MOT.Sql.calendar;

namespace MOT.Storage.OM
{
  #region TBPlannedCalendarEntry

  [TableName(TableName)]
  [AutoIncrementalId(false)]
  public class TBPlannedCalendarEntry
  {
    public const string TableName = "TBPlannedCalendarEntry";

    public const int Version = 3;

    public int Id { get; set; }
    public int Cid { get; set; }
    public string Title { get; set; }
    public DateTime? Begin { get; set; }
    public DateTime? End { get; set; }
    public string Color { get; set; }
    public bool IsAdditionalCalendar { get; set; }

    public string Description { get; set; }

    public long Hash { get; set; }
    [BlobSerialized] public List<MReportTemplate> Reports { get; set; }

    public int FilledReportsCounter { get; set; }

    [BlobSerialized] public List<BaseClass> AdditionalData { get; set; }

    public TBPlannedCalendarEntry()
    {
    }

    public TBPlannedCalendarEntry(ICalendarItem rci, QueryList<BaseClass> additionalData = null,
      bool isAdditionalCalendar = false)
    {
      // rci is dereferenced without a null check.
      Id = rci.Id;
      Cid = rci.Cid;
      Title = rci.Title;
      Begin = rci.Begin;
      End = rci.End;
      Color = rci.Color;
      IsAdditionalCalendar = isAdditionalCalendar;
      // Description stays null when ToCalendarInfos returns null.
      Description = rci.ToCalendarInfos()?.Comments; 
      // The hash comes from the item's own GetHashCode, so it only reflects content if that type
      // overrides it; the int result is widened to long.
      Hash = rci.GetHashCode();
      // The passed list instance itself is stored; when none is given, AdditionalData stays null.
      if (additionalData != null) AdditionalData = additionalData;
    }

    /// <summary>
    /// The cast makes overload resolution pick the ICalendarItem constructor rather than this one.
    /// </summary>
    public TBPlannedCalendarEntry(IReportableCalendarItem rci, QueryList<BaseClass> additionalData = null,
      bool isAdditionalCalendar = false) : this((ICalendarItem) rci, additionalData, isAdditionalCalendar)
    {
      Reports = rci.Reports;
      FilledReportsCounter = rci.FilledReportsCounter;
    }
  }

  #endregion
}
