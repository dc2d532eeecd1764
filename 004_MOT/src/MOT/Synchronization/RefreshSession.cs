/*
 * Keeps a long-lived login session going by trading the stored refresh token for new session data
 * once the current data is older than 45 minutes. The work runs inside CreateSyncRequest, which
 * never returns a request, and only when InfiniteSession is on, a refresh token is stored under
 * SessionInfoKey and the connection is online. A successful refresh stamps the new data with the
 * current time, passes it to SetSessionHeader and the resource model, then forces a
 * synchronization.
 */
using EvviRel.AppBase;
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Sync;
using MOT.Communication.Datatypes.Sync.Request;
using MOT.Storage;
using MOT.Utils;
using System;
using Log = EvviRel.AppBase.Log;

namespace MOT.Synchronization
{
    public class RefreshSession : ISynchronizationHandler
    {
        /// <summary>
        /// Age of the session data, counted from CreateDT, after which a refresh is attempted.
        /// </summary>
        public const int SESSION_REFRESH_MINUTES = 45;
        public const string SessionInfoKey = "SessionInfo";


        public string GetDisplayLabel()
        {
            return MApplication.Translate("RefreshSession.RefreshSession", "Refresh Session");
        }

        public string GetKey() { return "RefreshSession"; }

        public MSyncRequest CreateSyncRequest()
        {
            // The refresh happens as a side effect; null is returned on every path.
            Refresh();
            return null;
        }

        void Refresh()
        {
            try
            {
                if (!MLApplication.MLInstance.InfiniteSession())
                    return;

                MSessionInfo sessionInfo = TempEntityStorage.Get<MSessionInfo>(SessionInfoKey, null);
                string token = sessionInfo?.RefreshToken;

                if (token != null)
                {

                    // The age is measured from CreateDT, not from Expires: data created 46 minutes
                    // ago is refreshed, data created 30 minutes ago only produces a log line.
                    if (DateTime.Now - sessionInfo.CreateDT > TimeSpan.FromMinutes(SESSION_REFRESH_MINUTES))
                    {
                        if (MLApplication.MLInstance.MainCommunicationManager.Status == MOT.Communication.CommunicationManager.ConnectionStatus.Online)
                        {
                            Log.Logger.info($"Refresh Session. Token Expires: {sessionInfo.Expires} RefreshToken is new: {sessionInfo.RefreshToken != sessionInfo.SessionToken}");
                            var sessionInfoRefresh = MLApplication.MLInstance.MonoService.RefreshSession(token);
                            // Stamping the local time here restarts the 45-minute window from this
                            // refresh.
                            sessionInfoRefresh.CreateDT = DateTime.Now;
                            SetSessionHeader(sessionInfoRefresh);
                            // The current UserInfo is passed back in together with the refreshed
                            // session data.
                            MLApplication.MLInstance.ResourceModel.SetUserInfo(MLApplication.MLInstance.ResourceModel.UserInfo, true, sessionInfoRefresh);
                            MLApplication.MLInstance.ForceSynchronize();
                            Log.Logger.info($"Session Refreshed. Expires: {sessionInfoRefresh.Expires}");
                        }
                        else
                        {
                            Log.Logger.info($"Session is valid until: {sessionInfo.Expires}. Refresh later. Connection not available!");
                        }
                    }
                    else
                    {
                        Log.Logger.info($"Session is valid until: {sessionInfo.Expires}. Refresh later!");
                    }
                }

            }
            catch (Exception)
            {
                // Any exception is swallowed with this log line, and the next cycle runs the same
                // checks again.
                Log.Logger.info("Refresh Session not invoked.");
            }
        }

        /// <summary>
        /// Empty hook that receives the refreshed session before the resource model does;
        /// subclasses can override it to use the new data.
        /// </summary>
        protected virtual void SetSessionHeader(MSessionInfo sessionInfo)
        {
        }


        public MSyncRequest Accept(MSyncResult value)
        {
            return null;
        }

        public int Frequency() { return 1; }
    }
}
