/*
 * Declares dialog kinds, plus contracts for rendering dialogs, validating view models by trigger,
 * assigning dialog menu commands and holding a screen proxy.
 */
namespace EvviRel.AppBase.X;

public enum DialogType {
    Normal,
    YesNo,
    YesNoCancel,
    Mobiscroll
}

public interface IXDialog : IXView {
    /// <summary>
    /// The new keyword hides the inherited Render with a version returning XDialog.
    /// </summary>
    new XDialog Render(XViewModel viewModel);
}

public interface IViewModelValidator {
    ValidationResult Validate(ValidationTriggerType trigger);
    ValidationTriggerType ValidationTrigger { get; }
}

public interface IXDialogMenuCommandProvider {
    void AssignMenuCommands(XDialog xcs);
}

public interface IXMenuScreen {
    EvviRel.AppBase.Proxy.IBaseScreenProxy Proxy { get; set; }
}
