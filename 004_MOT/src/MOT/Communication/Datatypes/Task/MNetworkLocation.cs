/*
 * Holds the address and identity data of a network location as bindable properties, and each
 * setter passes its value and its own name to SetProperty. The only computed member, ZipCity,
 * joins ZipCode and City on read. It is flagged transient for both communication and database and
 * has no backing field or setter.
 */
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using System;

namespace MOT.Communication.Datatypes.Task
{
    public class MNetworkLocation : BindableBase, IBean
    {
        private String _Building;
        private String _City;
        private String _CompanyCodeId;
        private String _ExternalId;
        private String _Floor;
        private String _HouseNr;
        private Int32 _Id;
        private String _Name;
        private String _Room;
        private String _ShortName;
        private String _Street;
        private String _ZipCode;


        /// <summary>
        /// Worked cases: ZipCode "8000" and City "Bern" give "8000 Bern". A null or empty ZipCode
        /// skips the space, so only City remains. A null City leaves "8000 ", and Trim drops the
        /// trailing space. Both null concatenate to an empty string, so the getter never returns
        /// null.
        /// </summary>
        [Transient(CommTransient = true, DBTransient = true)]
        public String ZipCity
        {
            get
            {
                String szCity = ZipCode;
                if (!String.IsNullOrEmpty(szCity))
                    szCity += " ";
                szCity += City;
                // Trim also strips any leading or trailing whitespace that ZipCode or City carry
                // themselves.
                return szCity.Trim();
            }
        }

        public virtual String getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.task.MNetworkLocation";
        }

        public String Building
        {
            get { return _Building; }
            set { SetProperty(ref _Building, value, "Building"); }

        }

        public String City
        {
            get { return _City; }
            set { SetProperty(ref _City, value, "City"); }

        }

        public String CompanyCodeId
        {
            get { return _CompanyCodeId; }
            set { SetProperty(ref _CompanyCodeId, value, "CompanyCodeId"); }

        }

        public String ExternalId
        {
            get { return _ExternalId; }
            set { SetProperty(ref _ExternalId, value, "ExternalId"); }

        }

        public String Floor
        {
            get { return _Floor; }
            set { SetProperty(ref _Floor, value, "Floor"); }

        }

        public String HouseNr
        {
            get { return _HouseNr; }
            set { SetProperty(ref _HouseNr, value, "HouseNr"); }

        }

        /// <summary>
        /// Id is a value type and reads 0 until set, while every string property here starts as
        /// null.
        /// </summary>
        public Int32 Id
        {
            get { return _Id; }
            set { SetProperty(ref _Id, value, "Id"); }

        }

        public String Name
        {
            get { return _Name; }
            set { SetProperty(ref _Name, value, "Name"); }

        }

        public String Room
        {
            get { return _Room; }
            set { SetProperty(ref _Room, value, "Room"); }

        }

        public String ShortName
        {
            get { return _ShortName; }
            set { SetProperty(ref _ShortName, value, "ShortName"); }

        }

        public String Street
        {
            get { return _Street; }
            set { SetProperty(ref _Street, value, "Street"); }

        }

        public String ZipCode
        {
            get { return _ZipCode; }
            set { SetProperty(ref _ZipCode, value, "ZipCode"); }
        }
    }

}
