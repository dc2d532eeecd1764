/*
 * Wraps an MAlarmLocation as a row of tbalarmlocation. Id, Name, City, Preferred and OrderSequence
 * are copied out as plain columns that can be queried, and the whole source object is kept in
 * Value as a serialized blob.
 */
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using MOT.Communication.Datatypes.Alarming;

namespace MOT.Storage.OM
{
    [IgnoreAsBean]
    [TableName(AlarmLocation.TableName)]
    [AutoIncrementalId(false)]
    public class AlarmLocation
    {
        public const string TableName = "tbalarmlocation";

        public int Id { get; set; }
        public string Name { get; set; }
        public string City { get; set; }
        public bool Preferred { get; set; }
        public int OrderSequence { get; set; }
        [BlobSerialized]
        public MAlarmLocation Value { get; set; }

        public AlarmLocation()
        { }

        public AlarmLocation(MAlarmLocation mal)
        {
            Id = mal.Id;
            Name = mal.Name;
            // "-" is the City when the source has no address list or the list is empty; otherwise
            // the city of the first address is used, and any later addresses are ignored.
            City = "-";
            if (mal.Addresses != null && mal.Addresses.Count > 0)
                City = mal.Addresses[0].City;
            Preferred = mal.Preferred;
            OrderSequence = mal.OrderSequence;
            Value = mal;
        }
    }
}
