using EvviRel.AppBase.X;

namespace MOT.ViewModel.Networks
{
    /// <summary>
    /// Screen on which the worker reports an error in the network being run
    /// (/networks/FeedbackErrorNetwork.html, opened by NetworkViewModel.OnFeedBackNetwork).
    /// </summary>
    public class ErrorFeedBackNetworkViewModel : XViewModel
    {
        public static readonly string StackMarker = "FeedbackErrorNetwork";

        private readonly NetworkViewModel _networkVM;

        public string NetworkName { get; set; }

        public ErrorFeedBackNetworkViewModel(NetworkViewModel networkVM)
        {
            _networkVM = networkVM;
            NetworkName = networkVM.Network.NetworkDt.NetworkProcessName;
        }
    }
}
