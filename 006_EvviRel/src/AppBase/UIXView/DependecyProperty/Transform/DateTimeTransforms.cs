/*
 * These transforms wrap an evaluated binding expression in a call to a client-side utils date
 * helper and return the result as script text. DateTimeTrasforms keeps shared instances so that
 * bindings can reuse them.
 */
using AppBase.UIXView.KOBinding.JS;

namespace AppBase.UIXView.DependecyProperty.Transform
{
    public class DateTimeTrasforms
    {
        /// <summary>
        /// Concatenate changes the object it is called on, so calling it on one of these shared
        /// instances sets the follow-up transform for every binding that uses it.
        /// </summary>
        public static readonly LOUIXPropertyBindTransform ToReadableHourMinutes = new ReadableHourMinutesTransform();
        public static readonly LOUIXPropertyBindTransform ToHourMinutes = new ToHourMinutesTransform();
        public static readonly LOUIXPropertyBindTransform ToDateTransform = new ReadableDateTransform();
    }

    public class ReadableDateTransform : LOUIXPropertyBindTransform
    {
        public override string Apply(IPredicate p)
        {
            // The expression is inserted without quotes, so the script evaluates it. For example,
            // "start()" becomes "utils.readableDate(start())".
            return "utils.readableDate(" + p.Evaluate() + ")";
        }
    }

    public class ReadableHourMinutesTransform : LOUIXPropertyBindTransform
    {
        public override string Apply(IPredicate p)
        {
            return "utils.readableHourMinutes(" + p.Evaluate() + ")";
        }
    }

    public class ToHourMinutesTransform : LOUIXPropertyBindTransform
    {
        public override string Apply(IPredicate p)
        {
            return "utils.hourMinutes(" + p.Evaluate() + ")";
        }
    }
}
