/*
 * Extends the calendar item with absence fields held in bindable properties, and adds StatusLabel,
 * a read-only property that turns the numeric Status into a translated label.
 */
using EvviRel.AppBase.Db;
using System;
using static EvviRel.AppBase.MApplication;

namespace MOT.Communication.Datatypes.Calendar
{
  public class MAbsenceRequestCalendarItem : MCalendarItem
  {
    string _AbsenceDescription;
    int _AbsenceType;
    string _Comment;
    int _OperationType;
    int _Status;

    /// <summary>
    /// StatusLabel is computed on each read and has no backing field.
    /// </summary>
    public string StatusLabel
    {
      get
      {
        // Any status with no case below leaves this empty string. That includes 2 and the default
        // 0, so a Status of 2 reads as "".
        var retval = "";
        switch (Status)
        {
          case 3:
            // Each Translate call passes a lookup key and the English word next to it. For
            // example, Status 3 goes through the AbsenceRequestCalendarStatusAccepted key.
            retval = Translate("AbsenceRequestCalendarStatusAccepted", "Accepted");
            break;
          case 5:
            retval = Translate("AbsenceRequestCalendarStatusObsolete", "Obsolete");
            break;
          case 1:
            retval = Translate("AbsenceRequestCalendarStatusPending", "Pending");
            break;
          case 4:
            retval = Translate("AbsenceRequestCalendarStatusRejected", "Rejected");
            break;
        }
        return retval;
      }
    }

    /// <summary>
    /// Overrides the base item's name so this subtype reports its own Java class.
    /// </summary>
    public override string getJavaEntityClassName()
    {
      return "ch.evvirel.mlogistics.monomot.comm.datatypes.calendar.MAbsenceRequestCalendarItem";
    }

    public string AbsenceDescription
    {
      get { return _AbsenceDescription; }
      set { SetProperty(ref _AbsenceDescription, value, nameof(AbsenceDescription)); }
    }

    public int AbsenceType
    {
      get { return _AbsenceType; }
      set { SetProperty(ref _AbsenceType, value, nameof(AbsenceType)); }
    }

    public string Comment
    {
      get { return _Comment; }
      set { SetProperty(ref _Comment, value, nameof(Comment)); }
    }

    public int OperationType
    {
      get { return _OperationType; }
      set { SetProperty(ref _OperationType, value, nameof(OperationType)); }
    }

    public int Status
    {
      get { return _Status; }
      set { SetProperty(ref _Status, value, nameof(Status)); }
    }
  }
}
