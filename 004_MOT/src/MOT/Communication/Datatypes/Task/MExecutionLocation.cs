/*
 * Describes where a task is carried out: an id, a type, a name and description, a geo-localized
 * flag, an MLocation, an MNetworkLocation and the contact data of the customer on site. The
 * constructor creates an empty MContactInformation, so CustomerInformation is non-null on a new
 * instance. The other references start as null.
 */
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes.Task
{
    public class MExecutionLocation : BindableBase, IBean
    {
        private MContactInformation _CustomerInformation;
        private string _Description;
        private bool _GeoLocalized;
        private MLocation _Location;
        private int _LocationId;
        private string _LocationName;
        private int _LocationType;
        private MNetworkLocation _NetworkLocation;

        /// <summary>
        /// Assigns the field directly rather than through SetProperty. A later assignment through
        /// the setter may still store null, so callers cannot rely on a non-null value after one.
        /// </summary>
        public MExecutionLocation()
        {
            _CustomerInformation = new MContactInformation();
        }

        /// <summary>
        /// ContactLocation and ContactAdditionalline are auto-properties that bypass SetProperty;
        /// they are kept apart from the Location and AdditionalLine values inside
        /// CustomerInformation.
        /// </summary>
        public string ContactLocation { get; set; }

        public string ContactAdditionalline { get; set; }

        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.task.MExecutionLocation";
        }

        public MContactInformation CustomerInformation
        {
            get
            {
                return _CustomerInformation;
            }

            set
            {
                SetProperty(ref _CustomerInformation, value);
            }
        }

        public string Description
        {
            get
            {
                return _Description;
            }

            set
            {
                SetProperty(ref _Description, value);
            }
        }

        /// <summary>
        /// False on a new instance until a value is set.
        /// </summary>
        public bool GeoLocalized
        {
            get
            {
                return _GeoLocalized;
            }

            set
            {
                SetProperty(ref _GeoLocalized, value);
            }
        }

        public MLocation Location
        {
            get
            {
                return _Location;
            }

            set
            {
                SetProperty(ref _Location, value);
            }
        }

        public int LocationId
        {
            get
            {
                return _LocationId;
            }

            set
            {
                SetProperty(ref _LocationId, value);
            }
        }

        public string LocationName
        {
            get
            {
                return _LocationName;
            }

            set
            {
                SetProperty(ref _LocationName, value);
            }
        }

        /// <summary>
        /// Plain int, 0 on a new instance; the setter stores any value without checking it.
        /// </summary>
        public int LocationType
        {
            get
            {
                return _LocationType;
            }

            set
            {
                SetProperty(ref _LocationType, value);
            }
        }

        public MNetworkLocation NetworkLocation
        {
            get
            {
                return _NetworkLocation;
            }

            set
            {
                SetProperty(ref _NetworkLocation, value);
            }
        }
    }
}
