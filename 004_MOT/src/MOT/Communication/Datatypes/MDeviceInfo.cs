/*
 * Copies the platform's device details into a bindable IBean. The parameterless constructor leaves
 * every field null for code that fills the properties itself. The PlatformInfos constructor copies
 * eight values in one step.
 */
using System;
using System.Collections.Generic;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using EvviRel.AppBase;

namespace MOT.Communication.Datatypes
{
    /// <summary>
    /// The device that the application runs on, as the platform reports it.
    /// </summary>
    public class MDeviceInfo : BindableBase, IBean
    {
        /// <summary>
        /// Keeps a parameterless constructor available, which declaring the other constructor would
        /// otherwise remove.
        /// </summary>
        public MDeviceInfo()
        {
        }

        public MDeviceInfo(PlatformInfos infos)
        {
            // Writes the backing fields directly, so no change notification is raised while the
            // object is built. infos must not be null.
            _ESN = infos.ESN;
            _IMEI = infos.IMEI;
            _IMSI = infos.IMSI;
            _Manufacturer = infos.Manufacturer;
            _Model = infos.Model;
            // The FirmawareVersion spelling matches the PlatformInfos member it is copied from.
            _FirmawareVersion = infos.FirmawareVersion;
            _OSName = infos.OSName;
            _OSVersion = infos.OSVersion;
        }

        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.MDeviceInfo";
        }

        private string _ESN;

        public string ESN
        {
            get => _ESN;
            set => SetProperty(ref _ESN, value);
        }

        private string _IMEI;

        public string IMEI
        {
            get => _IMEI;
            set => SetProperty(ref _IMEI, value);
        }

        private string _IMSI;

        public string IMSI
        {
            get => _IMSI;
            set => SetProperty(ref _IMSI, value);
        }

        private string _Manufacturer;

        public string Manufacturer
        {
            get => _Manufacturer;
            set => SetProperty(ref _Manufacturer, value);
        }

        private string _Model;

        public string Model
        {
            get => _Model;
            set => SetProperty(ref _Model, value);
        }

        private string _FirmawareVersion;

        public string FirmawareVersion
        {
            get => _FirmawareVersion;
            set => SetProperty(ref _FirmawareVersion, value);
        }

        private string _OSName;

        public string OSName
        {
            get => _OSName;
            set => SetProperty(ref _OSName, value);
        }

        private string _OSVersion;

        public string OSVersion
        {
            get => _OSVersion;
            set => SetProperty(ref _OSVersion, value);
        }
    }
}
