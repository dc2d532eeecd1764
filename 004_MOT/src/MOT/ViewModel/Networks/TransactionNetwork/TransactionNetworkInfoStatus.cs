/*
 * A status entry for a transaction network that adds a Done flag and a Name with its own backing
 * field, both stored through SetProperty.
 */
using EvviRel.AppBase;
using MOT.Helpers;
using MOT.Model;
using MOT.Communication.Datatypes.Transactionnetwork;
using MOT.ViewModel.Networks;
using EvviRel.AppBase.X;
using MOT.ViewModel.Task;
using MOT.Communication.Datatypes.Task;

namespace MOT.ViewModel.Networks.TransactionNetwork
{
    public class TransactionNetworkInfoStatus : MOT.Communication.Datatypes.Transactionnetwork.MSatusTransactionNetworkInfo
    {
        #region members
        private bool _Done;
        public bool Done
        {
            get
            {
                return this._Done;
            }
            set
            {

                SetProperty(ref _Done, value);
            }
        }

        private string _Name;
        /// <summary>
        /// Because this is declared with new, code holding the object as the base type reads the
        /// base Name, not this backing field.
        /// </summary>
        public new string Name
        {
            get
            {
                return this._Name;
            }
            set
            {

                SetProperty(ref _Name, value);

            }
        }

        #endregion

    }
}
