/*
 * Lets the user choose which profile is stored as the default. The constructor loads the profile
 * list from the service and preselects a value. The Save command writes that value to the
 * preferences under DEFAULT_PROFILE and returns to the previous screen.
 */
using System.Collections.Generic;
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Gui.Command;
using EvviRel.AppBase.X;
using MOT.Communication;


namespace MOT.ViewModel.Configuration
{
    internal class MLDefaultProfileSelectionVM : XViewModel
    {
        // -----------------------------------------------------------------------------------------------------------------

        public static readonly string DEFAULT_PROFILE = "DEFAULT_PROFILE";

        // -----------------------------------------------------------------------------------------------------------------

        public const string STACKMARK = "/configuration/DefaultProfileSelection.html";
        public string HtmlView { get { return STACKMARK; } }

        // -----------------------------------------------------------------------------------------------------------------

        public List<string> Profiles { get; private set; }
        public string DefaultProfile { get; private set; }

        private MMenuCommand MiSave = new MMenuCommand(MApplication.GuiTranslate("MLDefaultProfileSelectionVM.Save", "Save"), null);

        public MLDefaultProfileSelectionVM() : base()
        {
            Profiles = MonoService.Instance.GetProfiles();
            // With exactly one profile, e.g. ["A"], that profile becomes the default. With no
            // profiles, several profiles or a null list, the stored preference is used instead.
            DefaultProfile = (Profiles != null && Profiles.Count == 1) ? Profiles[0] :
                             MLApplication.MLInstance.Preferences.GetStoredValue(DEFAULT_PROFILE);

            MiSave.OnEvent.OnEventPre = OnSavePre;


            // Save is visible only when there is more than one profile; a single-entry, empty or
            // null list leaves nothing to choose.
            MiSave.IsVisible = (Profiles != null && Profiles.Count > 1);
        }

        // -----------------------------------------------------------------------------------------------------------------


        private EventResult OnSavePre(MEvent ev)
        {
            // Stores whatever DefaultProfile holds at this moment, then leaves the screen before
            // returning the OK result.
            MLApplication.MLInstance.Preferences.StoreValue(DEFAULT_PROFILE, DefaultProfile);
            XApplication.Instance.BackToPreviousScreen();
            return EventResult.OK(null);
        }

        public override void AssignMenuCommands(XScreen xcs)
        {
            xcs.AddMenuElement(MiSave);
        }
    }
}
