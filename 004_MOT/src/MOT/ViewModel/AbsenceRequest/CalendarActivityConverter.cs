/*
 * Turns a calendar activity into a list-of-values entry whose Additionalinfo is
 * "AddInfo;DefaultDuration". When all four fixed start and end fields are set, the first segment
 * becomes a zero-padded time range.
 */
using MOT.Communication.Datatypes.Lov;
using MOT.Sql.calendar;

namespace MOT.ViewModel.AbsenceRequest
{
    public class CalendarActivityConverter
    {
        public virtual MLOVEntry Convert(QrCalendarActivity ca)
        {
            MLOVEntry entry = new MLOVEntry
            {
                Additionalinfo = ca.AddInfo + ";" + ca.DefaultDuration,
                Code = ca.Code.ToString(),
                Restrictioncode = 0,
                ShowSequence = ca.ShowSequence,
                SubLOVList = null,
                Text = ca.Text
            };

            // A value of -1 in any fixed hour or minute field keeps the plain AddInfo text.
            if (ca.FixStartHour == -1 || ca.FixStartMin == -1 || ca.FixEndHour == -1 || ca.FixEndMin == -1)
            {
                return entry;
            }

            // Only segment 0 is replaced. Example: AddInfo "x", duration 4, fixed 8:00 to 17:30
            // gives "08:00-17:30;4".
            string[] additional = entry.Additionalinfo.Split(new[] {';'}, System.StringSplitOptions.None);

            if (additional != null)
            {
                additional[0] = addZero(ca.FixStartHour) + ":" + addZero(ca.FixStartMin) + "-" +
                                addZero(ca.FixEndHour) + ":" + addZero(ca.FixEndMin);

                string result = "";
                for (int i = 0; i < additional.Length; i++)
                {
                    if (i != 0)
                    {
                        result += ";";
                    }

                    result += additional[i];
                }

                entry.Additionalinfo = result;
            }

            return entry;
        }

        /// <summary>
        /// Pads values below 10 to two digits, so 5 becomes "05" and 30 stays "30".
        /// </summary>
        private string addZero(int n)
        {
            if (n < 10)
            {
                return "0" + n;
            }
            else
            {
                return n.ToString();
            }
        }
    }
}
