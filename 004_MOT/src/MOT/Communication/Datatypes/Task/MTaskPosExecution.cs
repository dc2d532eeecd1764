/*
 * Describes where and how a task position is carried out: address parts, location name and label,
 * position text, description, external id, additional info and an MLocation. Both static
 * CalculateLocationKey overloads pass six address values, in the same order, to one shared
 * TaskModel method reached through the global MLApplication.MLInstance. This means keys built from
 * an MExecutionLocation and from an MTaskPosExecution follow the same form. Both overloads need
 * that global instance and its MOTModel.TaskModel to exist when they are called.
 */
using System.Xml.Serialization;
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes.Task
{
    public class MTaskPosExecution : BindableBase, IBean
    {
        

       
        public string AdditionalInfo { get { return _additionalInfo; } set { SetProperty(ref _additionalInfo, value); } }
        
        public MLocation Location { get { return _Location; } set { SetProperty(ref _Location, value); } }

        public static string CalculateLocationKey(MExecutionLocation el)
        {
            // A null el passes six nulls. A non-null el whose CustomerInformation is null throws,
            // because ?. only guards el itself.
            return MLApplication.MLInstance.MOTModel.TaskModel.CalculateLocationKey(el?.LocationName, el?.CustomerInformation.Street, el?.CustomerInformation.HouseNr, el?.CustomerInformation.HouseNrInternal, el?.CustomerInformation.Zipcode,
                el?.CustomerInformation.City);
        }

        public static string CalculateLocationKey(MTaskPosExecution tpe)
        {
            // LocNr and LocNr2 fill the same argument slots that the other overload fills with
            // HouseNr and HouseNrInternal. A null tpe passes six nulls.
            return MLApplication.MLInstance.MOTModel.TaskModel.CalculateLocationKey(tpe?.LocationName, tpe?.Street, tpe?.LocNr, tpe?.LocNr2, tpe?.ZipCode, tpe?.City);
        }
        public virtual string getJavaEntityClassName()
        {
            return
                "ch.evvirel.mlogistics.monomot.comm.datatypes.task.MTaskPosExecution";
        }

        private string _additionalInfo;
        private MLocation _Location;
        private string _City;
        private string _Description;
        private string _ExternalId;
        private int _Id;
        /// <summary>
        /// LocNr and LocNr2 are plain strings with no format check. Their meaning comes from the
        /// slots they fill in CalculateLocationKey.
        /// </summary>
        private string _LocNr;
        private string _LocNr2;
        private string _LocationLabel;
        private string _LocationName;
        private string _PosText;
        private string _Street;
        private string _ZipCode;
        
        public string City { get { return _City; } set { SetProperty(ref _City, value); } }
        public string Description { get { return _Description; } set { SetProperty(ref _Description, value); } }
        public string ExternalId { get { return _ExternalId; } set { SetProperty(ref _ExternalId, value); } }
        public int Id { get { return _Id; } set { SetProperty(ref _Id, value); } }
        public string LocNr { get { return _LocNr; } set { SetProperty(ref _LocNr, value); } }
        public string LocNr2 { get { return _LocNr2; } set { SetProperty(ref _LocNr2, value); } }
        public string LocationLabel { get { return _LocationLabel; } set { SetProperty(ref _LocationLabel, value); } }
        public string LocationName { get { return _LocationName; } set { SetProperty(ref _LocationName, value); } }
        public string PosText { get { return _PosText; } set { SetProperty(ref _PosText, value); } }
        public string Street { get { return _Street; } set { SetProperty(ref _Street, value); } }
        public string ZipCode { get { return _ZipCode; } set { SetProperty(ref _ZipCode, value); } }
    }
}
