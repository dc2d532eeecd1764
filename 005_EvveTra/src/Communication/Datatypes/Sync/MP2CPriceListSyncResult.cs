/*
 * Extends MSyncResult with the price-list rows returned by a sync; SyncValues is written as
 * repeated SyncValues elements, one for each MP2CPriceListElement.
 */
using MOT.Communication.Datatypes.Sync;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace EvveTra.Communication.Datatypes.Sync
{
    public class MP2CPriceListSyncResult : MSyncResult
    {
        private List<MP2CPriceListElement> _SyncValues;
        [XmlElement(ElementName = "SyncValues")]
        public List<MP2CPriceListElement> SyncValues
        {
            get { return _SyncValues; }
            set { SetProperty(ref _SyncValues, value); }
        }
        #region abstract Java Entity - Class Name
        /// <summary>
        /// Overrides the base name so this result reports its own Java-style class name.
        /// </summary>
        public override String getJavaEntityClassName()
        {
            return "ch.evvirel.peltaren.monomot.comm.datatypes.sync.MP2CPriceListSyncResult";
        }
        #endregion
    }
}
