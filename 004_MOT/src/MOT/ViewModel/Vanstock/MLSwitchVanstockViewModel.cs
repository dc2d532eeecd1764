/*
 * Reuses the change-vanstock screen but takes its list from QrSwitchVanstockOwned records of the
 * logged-in user's resource instead of the paged tbvscache query. The constructor starts one event
 * whose background step loads the records, optionally keeps only those with a given BoId, and
 * whose post step replaces AvailableVanstocks. Confirmation and the change itself go through the
 * base class, and after a change a synchronization is started.
 */
using System.Collections.Generic;
using System.Linq;
using EvviRel.AppBase;
using MOT.Sql.QrSwitchVanstockOwned.sql;

namespace MOT.ViewModel.Vanstock
{
    public class MLSwitchVanstockViewModel : MLChangeVanstockViewModel
    {
        /// <summary>
        /// Null means no filter by BoId.
        /// </summary>
        private int? _filterByBo;

        public MLSwitchVanstockViewModel(int? filterByBo = null)
        {
            _filterByBo = filterByBo;

            MApplication.Instance.Platform.ExecuteEvent(new MEventHandler
            {
                OnEventBackground = OnBackSwitchVanstock,
                OnEventPost = OnPostSwitchVanstock
            });
        }

        /// <summary>
        /// The base constructor, Filter setter, paging commands and post-change reload all call
        /// this, so none of them touch the list here.
        /// </summary>
        protected override void RefreshAvailableVanstocks(int? page)
        {
            //Not relevant in this scenario..
        }

        protected override void OnChangeVanstockPost(MEvent ev, EventResult param)
        {
            base.OnChangeVanstockPost(ev, param);

            // Queued on the UI thread after the base class has updated Vanstock and raised
            // OnVanstochChanged.
            MApplication.Instance.PostponeExecuteInUI(() => MLApplication.MLInstance.MOTModel.SynchronizationManager.ForceNowAsync());
        }

        private EventResult OnBackSwitchVanstock(MEvent ev, EventResult param)
        {
            var qrList = QrSwitchVanstockOwned.GetListSynchrounous<QrSwitchVanstockOwned>(MLApplication.MLInstance.ResourceModel.User.Resource.Id);

            List<VanInfo> ret;

            if (_filterByBo.HasValue)
            {
                // Only records whose BoId equals the given value are kept.
                ret = ConvertQrList(qrList.Where(it => it.BoId == _filterByBo).ToList());
            }
            else
            {
                ret = ConvertQrList(qrList);
            }

            return EventResult.OK(ret);
        }

        private void OnPostSwitchVanstock(MEvent ev, EventResult param)
        {
            var answer = param.ResultValue as List<VanInfo>;
            // A null result leaves the current list as it is.
            if (answer != null)
            {
                AvailableVanstocks.Set(answer);
            }
        }

        /// <summary>
        /// AttachedResourceName stays unset, so the confirmation message never names an assignee
        /// here.
        /// </summary>
        private List<VanInfo> ConvertQrList(List<QrSwitchVanstockOwned> list)
        {
            var ret = new List<VanInfo>();
            foreach (var qrExtObj in list)
            {
                ret.Add(new VanInfo
                {
                    Id = qrExtObj.Id,
                    LicensePlateNr = qrExtObj.LicPlateNr,
                    ExternalId = qrExtObj.ExternalId,
                    LogisticsProvider = qrExtObj.LogisticsProvider
                });
            }

            return ret;
        }

    }
}
