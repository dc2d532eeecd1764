/*
 * Carries the outcome of one event stage: an Ok or Canceled flag plus an optional value, built
 * through the two static factories.
 */
namespace EvviRel.AppBase
{
    public class EventResult
    {
        public enum ResultFlag
        {
            Ok,
            Canceled
        }

        public ResultFlag Result { get; set; }

        public object ResultValue { get; set; }

        public static EventResult OK(object res = null)
        {
            return new EventResult() { Result = ResultFlag.Ok, ResultValue = res };
        }

        public static EventResult Canceled()
        {
            // A canceled result never carries a value.
            return new EventResult() { Result = ResultFlag.Canceled, ResultValue = null };
        }

    }
}
