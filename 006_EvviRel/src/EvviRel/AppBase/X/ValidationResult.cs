/*
 * Mutable holder for a validation outcome: the action to take, a feedback title, message and type,
 * and optional callbacks for a yes or a no answer.
 */
namespace EvviRel.AppBase.X;

using System;

public class ValidationResult
{
    private ValidationActionType _ValidationAction;
    private string _FeedbackTitle;
    private string _FeedbackMessage;
    private MessageType _FeedbackType;
    /// <summary>
    /// Either callback may stay null, since nothing here requires a value.
    /// </summary>
    private Action _YesAction;
    private Action _NoAction;

    public ValidationActionType ValidationAction { get => _ValidationAction; set => _ValidationAction = value; }
    public string FeedbackTitle { get => _FeedbackTitle; set => _FeedbackTitle = value; }
    public string FeedbackMessage { get => _FeedbackMessage; set => _FeedbackMessage = value; }
    public MessageType FeedbackType { get => _FeedbackType; set => _FeedbackType = value; }
    public Action YesAction { get => _YesAction; set => _YesAction = value; }
    public Action NoAction { get => _NoAction; set => _NoAction = value; }
}
