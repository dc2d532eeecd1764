/*
 * Fetches the measurements stored for one task and splits each record's packed Payload into
 * Status, SarText and MeasurePayload.
 */
using EvviRel.AppBase.X;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using EvveTra.Communication.Datatypes.Task;
using LordaTia;
using MLMobile = EvviRel.AppBase.MApplication;
namespace LordaTia.ViewModel.Measurements
{
    class MeasurementHistory : XViewModel
    {
        public IEnumerable<MWCMeasurementInfo> Measurements { get; private set; }

        public MeasurementHistory(int taskId)
        {
            // For "STATUS=OK;SAR_TEXT=x;MEASURE_PAYLOAD=a;b" the groups give "OK", "x" and "a;b",
            // because the last group takes the rest, semicolons included. A payload that does not
            // match is copied whole into MeasurePayload. Select is deferred, so the parsing reruns
            // on every enumeration.
            var re = new Regex("STATUS=([^;]*);SAR_TEXT=([^;]*);MEASURE_PAYLOAD=(.*)");
            Measurements = LordaTiaApplication.LordaTiaInstance.MonoServiceEvveTra.RetriveMeasurements(taskId).Select(m => {
                var match = re.Match(m.Payload);
                if (match.Success)
                {
                    m.Status = match.Groups[1].Value;
                    m.SarText = match.Groups[2].Value;
                    m.MeasurePayload = match.Groups[3].Value;
                }
                else
                {
                    m.MeasurePayload = m.Payload;
                }
                return m;
            });
        }
    }
}
