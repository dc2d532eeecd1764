/*
 * Defines when validation runs and which action a validation outcome requests.
 */
namespace EvviRel.AppBase.X;

[System.Flags]
public enum ValidationTriggerType {
    /// <summary>
    /// The single-bit values let triggers combine, so 0b11 means both Deactivating and Activating.
    /// </summary>
    Deactivating = 0b1,
    Activating   = 0b10,
}

public enum ValidationActionType {
    Valid,
    AskConfirm,
    ShowMessage,
    AskYesNoCancelConfirm,
}
