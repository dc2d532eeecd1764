/*
 * Stores an id and a latitude/longitude pair, and derives a Swiss grid position from them on
 * demand. SwissLocation converts the pair through GeoUtilHighPrecision.WgsToCh and caches the
 * result, and SwissLocationStr formats that position with translated axis labels.
 */
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using EvviRel.AppBase.Db;
using System;
using System.Xml.Serialization;
using System.Runtime.CompilerServices;
using EvviRel.AppBase;
using EvviRel.AppBase.Utilities;
using System.Linq.Expressions;

namespace MOT.Communication.Datatypes
{
    public class MLocation: BindableBase, IBean
    {
        // MLocation attributes
        private int _Id;
        private double _Latitude;
        private double _Longitude;


        /// <summary>
        /// Cache for SwissLocation. It is null until the first read, and stays null when WgsToCh
        /// returns null, so the conversion then runs again on each read.
        /// </summary>
        private TSwissPos? _SwissLocation;
        
        [EvviRel.AppBase.Db.Transient]
        public TSwissPos? SwissLocation
        {
            get 
            {
                // Converts only on the first read. Later changes to Latitude or Longitude do not
                // clear this field, so it keeps the position computed from the earlier
                // coordinates.
                if(_SwissLocation == null)
                    _SwissLocation = GeoUtilHighPrecision.WgsToCh(Latitude, Longitude);

                return _SwissLocation; 
            }
        }

        [EvviRel.AppBase.Db.Transient]
        public string SwissLocationStr
        {
            get 
            {
                string location = "";
                var _swissLocation = SwissLocation;

                // With no position the result is the empty string. Otherwise it has a leading
                // space and the shape " label: North, label: East".
                if(_swissLocation != null)
                    location = 
                        String.Format(" {0}: {1}, {2}: {3}", 
                            MApplication.Translate("North", "Nord"), _swissLocation.Value.North,
                            MApplication.Translate("Ovest", "Ost"), _swissLocation.Value.East);

                return location; 
            }
        }        

        public int Id
        {
            get { return _Id; }
            set { SetProperty(ref _Id, value); }
        }
        public double Latitude
        {
            get { return _Latitude; }
            set { SetProperty(ref _Latitude, value); }
        }
        public double Longitude
        {
            get { return _Longitude; }
            set { SetProperty(ref _Longitude, value); }
        }

        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.MLocation";
        }
    }
}
