/*
 * Result of sending the selected cash book entries; it holds only a nullable report id, which
 * stays null until one is assigned.
 */
namespace EvveTra.Communication.Datatypes.Cashbook
{
    using EvviRel.AppBase.Model;
    using EvviRel.AppBase.Xml;

    public class MSendSelectedCashbookRentriesResult : BindableBase, IBean
    {
        private long? _ReportId;

        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.whirlpool.monomot.comm.datatypes.Cashbook.MSendSelectedCashbookRentriesResult";
        }

        public long? ReportId
        {
            get => _ReportId;
            set => SetProperty(ref _ReportId, value);
        }
    }
}
