namespace MOT.ViewModel.Login
{
    /// <summary>
    /// An entry of the settings' list of forced layouts (SettingsViewModel.ForceLayoutOptions);
    /// the chosen layout itself is kept in the preferences as a LayoutOptionType.
    /// </summary>
    public class ForceLayoutOption
    {
    }
}
