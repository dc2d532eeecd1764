/*
 * Combo info with an extra string Key that raises a property change when it is set; otherwise it
 * is the same as ComboInfo.
 */
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Gui.Command;
using EvviRel.AppBase.X;
using EvviRel.AppBase.Utils;
using MOT.Communication.Datatypes.Lov;
using AppbaseX = EvviRel.AppBase.X;
using MOT.ViewModel.Utility;

namespace EvveTra.ViewModel.Utility
{
    public class WCMultipleComboInfo: ComboInfo
    {
        private string _key;
        
        public string Key
        {
            get => _key;
            set => SetProperty(ref _key, value, nameof(Key));
        }
    }
}
