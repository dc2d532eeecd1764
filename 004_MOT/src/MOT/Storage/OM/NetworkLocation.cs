/*
 * Database entity for a row in tbnetworklocation, made up of an Id, a location name, a station and
 * an active flag. It can be filled from the SQL-side QrNetworkLocations type or copied from
 * another NetworkLocation. Each property raises a notification through SetProperty when set.
 */
using System;
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;

namespace MOT.Storage.OM
{
    [IgnoreAsBean]
    [TableName(TableName)]
    [AutoIncrementalId(false)]
    public class NetworkLocation : BindableBase
    {

        public const string TableName = "tbnetworklocation";

        public const int Version = 1;
        
        int _id;

        string _station;

        string _locationName;

        bool _active;

        public NetworkLocation()
        {

        }

        /// <summary>
        /// Throws ArgumentNullException on a null source; otherwise it copies the four values one
        /// by one through their setters.
        /// </summary>
        public NetworkLocation(MOT.Sql.sync.QrNetworkLocations nl)
        {
            if (nl == null)
            {
                throw new ArgumentNullException("sm", "Failed to create a db entity");
            }

            Id = nl.Id;
            Active = nl.Active;
            LocationName = nl.LocationName;
            Station = nl.Station;
        }

        /// <summary>
        /// Copy constructor. Both this check and the one in Assign reject a null source.
        /// </summary>
        public NetworkLocation(NetworkLocation sm)
        {
            if (sm == null)
            {
                throw new ArgumentNullException("sm", "Failed to create a db entity");
            }

            Assign(sm);
        }

        /// <summary>
        /// Copies Id, LocationName, Station and Active.
        /// </summary>
        public void Assign(NetworkLocation sm)
        {
            if (sm == null)
            {
                throw new ArgumentNullException("sm", "Failed to create a db entity");
            }
            // Each value goes through its property setter, so the copy raises change notifications
            // the same way that direct edits do.
            Id = sm.Id;
            Active = sm.Active;
            LocationName = sm.LocationName;
            Station = sm.Station;
            
        }


        [Column("id")]
        public int Id
        {
            get
            {
                return _id;
            }

            set
            {
                SetProperty(ref _id, value);
            }
        }

        public string LocationName
        {
            get
            {
                return _locationName;
            }
            set
            {
                SetProperty(ref _locationName, value);
            }
        }

        public string Station
        {
            get
            {
                return _station;
            }
            set
            {
                SetProperty(ref _station, value);

            }
        }
        public bool Active
        {
            get
            {
                return _active;
            }
            set
            {
                SetProperty(ref _active, value);

            }
        }


    }
}
