/*
 * Lets the user choose which bin locations to include in an inventory count. The constructor loads
 * every bin location, sorted by name, as unchecked selection rows and builds a single Confirm menu
 * command, which AssignMenuCommands adds to a screen. On confirm, the back handler collects the
 * checked rows, stores them in temporary storage and returns a new counting view model. The post
 * handler expects the result value to be an inventory counting view model, which it turns into a
 * screen and navigates to.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.X;
using MOT;
using MOT.Managers;
using MOT.Storage;
using MOT.Storage.OM;
using System.Collections.Generic;
using System.Linq;

namespace LordaTia.ViewModel.InventoryCounting
{
    /// <summary>
    /// 选择盘点范围
    /// </summary>
    internal class EvveTraBinLocationSelectionViewModel : XViewModel
    {
        private List<BinLocationSelectionInfo>? _binLocations;
        private readonly MMenuCommand _confirmCommand;

        /// <summary>
        /// 可供盘点的储位
        /// </summary>
        public List<BinLocationSelectionInfo>? BinLocations
        {
            get => _binLocations;
            set => SetProperty(ref _binLocations, value);
        }

        /// <summary>
        /// Every row starts unchecked, so nothing is selected until the user ticks it.
        /// </summary>
        public EvveTraBinLocationSelectionViewModel()
        {
            // 初始化储位列表
            _binLocations = BinLocationManager.GetAll()
                .OrderBy(bl => bl.Name)
                .Select(bl => new BinLocationSelectionInfo
                {
                    BinLocation = bl,
                    Checked = false
                }).ToList();

            _confirmCommand = new MMenuCommand(
                MApplication.GuiTranslate("Confirm", "Confirm"),
                null,
                OnConfirmBack,
                OnConfirmPost);
        }

        private EventResult OnConfirmBack(MEvent ev, EventResult param)
        {
            // 暂存选中的储位
            BinLocation[] binLocs = _binLocations!
                .Where(bl => bl.Checked)
                .Select(bl => bl.BinLocation!)
                .ToArray();
            new TempEntityStorage().Store("PARTIAL_INVENTORY_BINLOCS", binLocs);

            // The selection goes to the counting view model with the flag true, and its bin
            // location field is enabled.
            return EventResult.OK(new EvveTraInventoryCountingViewModel(binLocs, true)
            {
                BinLocationEnabled = true
            });
        }

        private void OnConfirmPost(MEvent ev, EventResult param)
        {
            MOT.ViewModel.InventoryCounting.InventoryCountingViewModel viewModel =
                (MOT.ViewModel.InventoryCounting.InventoryCountingViewModel)param.ResultValue!;
            XScreen xcs = MLApplication.MLInstance.XViewFatory.CreateInventoryCountingView(viewModel);
            // The counting screen is shown with Back navigation rather than a forward push.
            XApplication.Instance.NavigateTo(xcs, NavigationType.Back);
        }

        public override void AssignMenuCommands(XScreen xcs)
        {
            xcs.AddMenuElement(_confirmCommand);
        }

        internal class BinLocationSelectionInfo
        {
            /// <summary>
            /// 储位对象
            /// </summary>
            public BinLocation? BinLocation { get; set; }
            /// <summary>
            /// 是否选中
            /// </summary>
            public bool Checked { get; set; }
        }
    }
}
