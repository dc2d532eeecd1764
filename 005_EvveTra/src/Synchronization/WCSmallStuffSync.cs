/*
 * Extends the small-stuff sync with two more queries sent in the same batched request: the count
 * of materials to return and the current user's resource extra info. Each first result is stored
 * under one of the two key constants, and then the base handling runs.
 */
using MOT.Model;
using MOT.Query;
using MOT.Storage;
using MOT.Synchronization;
using MOT.ViewModel;
using System.Linq;
using EvveTra.Sql.SE;
using EvveTra.Sql.sync.SmallStuffs;
using static MOT.MLApplication;

namespace EvveTra.Synchronization
{
    public class WCSmallStuffSync : SmallStuffSync
    {
        public const string MaterialToReturnCounter = "MaterialToReturnCounter";
        public const string ActivateRetMaterialList = "ActivateRetMaterialList";
        protected override void AddMultipleQueries(MultipleQueryRequest mqr, bool syncTimeExpired)
        {
            mqr.AddSubRequest<QrMaterialToReturnCount>(QrMaterialToReturnCount.GetQueryRequest());            
            // The resource query needs the logged-in user's resource id, so a null User or
            // Resource throws here before any query is sent.
            mqr.AddSubRequest<QrResourceExtraInfo>(QrResourceExtraInfo.GetQueryRequest(MLInstance.ResourceModel.User.Resource.Id));
           
            base.AddMultipleQueries(mqr, syncTimeExpired);
        }

        protected override void ParseAndStoreResult(MultipleQueryRequest mqr, bool syncExpired)
        {
            var qlpc = mqr.GetQueryList<QrMaterialToReturnCount>();
            // FirstOrDefault with ?. stores null when the query returned no rows, rather than
            // throwing.
            SmallStuffStorage.Instance.Store(MaterialToReturnCounter,0, qlpc.FirstOrDefault()?.Counter);

            var qlre = mqr.GetQueryList<QrResourceExtraInfo>();
            SmallStuffStorage.Instance.Store(ActivateRetMaterialList, 0, qlre.FirstOrDefault()?.retMaterialList);
                
            base.ParseAndStoreResult(mqr, syncExpired);
        }
    }
}
