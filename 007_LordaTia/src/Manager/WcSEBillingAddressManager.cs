/*
 * Loads the account's billing contacts from the mono service in the background. Initialize
 * schedules a first attempt 15 seconds later. A failed call is logged and scheduled again, up to
 * three more times, so there are four attempts in all. A missing service ends the attempt with no
 * retry. BillingAddresses returns the last loaded list and is null until a load succeeds.
 */
using EvviRel.AppBase.Log;
using MOT;
using System.Collections.Generic;
using System.Threading.Tasks;
using System;
using EvveTra.Communication.Datatypes.Task;
using EvviRel.AppBase;
using System.Threading;

namespace LordaTia.Manager
{
    public class WcSEBillingAddressManager
    {
        private List<MWCTaskContact> _billingAddress;
        public List<MWCTaskContact> BillingAddresses { get => _billingAddress; private set => _ = value; }

        public void Initialize()
        {
            tryLoadingBillingCodesMultipleTimes(3);
        }

        void tryLoadingBillingCodesMultipleTimes(int val)
        {
            // Each attempt waits 15 seconds in a continuation, so Initialize returns at once and
            // the list is filled later.
            Task.Delay(TimeSpan.FromSeconds(15)).ContinueWith(x =>
            {
                if (LordaTiaApplication.LordaTiaInstance.MonoServiceEvveTra == null)
                    return;
                try
                {
                    _billingAddress = LordaTiaApplication.LordaTiaInstance.MonoServiceEvveTra.RetriveAccountContact();
                }
                catch (Exception ex)
                {
                    Logger.error(ex);
                    // With 3 passed at the start, the retries pass 2, 1 and 0; a failure at 0
                    // stops the chain.
                    if (val > 0)
                    {
                        tryLoadingBillingCodesMultipleTimes(val - 1);
                    }
                }

            });
        }

        public async void GetBillingAddress()
        {
            await Task.Factory.StartNew(
                () =>
                {
                    CancellationToken? ct = null;
                    return LordaTiaApplication.LordaTiaInstance.MonoServiceEvveTra.RetriveAccountContact(cancellationToken: ct);
                });
        }

    }
}
