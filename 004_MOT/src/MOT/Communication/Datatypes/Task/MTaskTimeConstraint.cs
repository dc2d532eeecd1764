/*
 * Holds one time constraint for a task: a Type code from the six integer constants and an optional
 * TimeLimit, each stored through the base class's SetProperty. TypeString turns the code into a
 * translated label, passing an English default text to MApplication.Translate. Any other code gets
 * a plain text that shows the raw number.
 */
using System;
using System.Threading.Tasks;

namespace MOT.Communication.Datatypes.Task
{
    public class MTaskTimeConstraint : EvviRel.AppBase.Model.BindableBase, EvviRel.AppBase.Xml.IBean
    {
        /// <summary>
        /// The type codes are spaced by ten, from 10 to 60. TypeString matches on these exact
        /// values, so a new code needs its own case there or it shows through the default text.
        /// </summary>
        public const int FIXED_START_TIME = 10;
        public const int MIN_START_TIME = 20;

        public const int AS_SOON_AS_POSSIBLE = 30;

        public const int LATEST_ON = 40;

        public const int EXPRESS_DISPATCH = 50;

        public const int OVERLAP_PARKED_TIME = 60;

        public MTaskTimeConstraint() : base() { }

        [EvviRel.AppBase.Db.Transient]
        public string TypeString
        {
            get
            {
                switch (Type)
                {
                    case FIXED_START_TIME:
                        return EvviRel.AppBase.MApplication.Translate("TaskTimeConstraint_FixedStartTime", "Fixed start time");
                    case MIN_START_TIME:
                        return EvviRel.AppBase.MApplication.Translate("TaskTimeConstraint_MinStartTime", "Min start time");
                    case AS_SOON_AS_POSSIBLE:
                        return EvviRel.AppBase.MApplication.Translate("TaskTimeConstraint_AsSoonAsPossible", "As soon as possible");
                    case LATEST_ON:
                        return EvviRel.AppBase.MApplication.Translate("TaskTimeConstraint_LatestOn", "Latest on");
                    case EXPRESS_DISPATCH:
                        return EvviRel.AppBase.MApplication.Translate("TaskTimeConstraint_ExpressDispatch", "Express dispatch");
                    case OVERLAP_PARKED_TIME:
                        return EvviRel.AppBase.MApplication.Translate("TaskTimeConstraint_OverlapParkedTime", "Overlap parked time");
                    default:
                        // Unknown codes, including 0 on a freshly constructed object, give an
                        // untranslated text such as "Constraint type 0".
                        return "Constraint type " + Type;
                }
            }
        }

        /// <summary>
        /// Returns a fixed Java-style qualified class name; it is virtual, so a subclass can report
        /// a different one.
        /// </summary>
        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.task.MTaskTimeConstraint";
        }

        #region bindable properties


        /// <summary>
        /// Nullable, so a constraint can exist without a limit; nothing here ties whether it is set
        /// to the value of Type.
        /// </summary>
        private DateTime? _TimeLimit;
        private int _Type;

        public DateTime? TimeLimit
        {
            get
            {
                return _TimeLimit;
            }
            set
            {
                SetProperty(ref _TimeLimit, value);
            }
        }

        public int Type
        {
            get
            {
                return _Type;
            }
            set
            {
                SetProperty(ref _Type, value);
            }
        }
        #endregion
    }
}
