/*
 * Tells forward activation apart from going back, as two enum values.
 */
namespace EvviRel.AppBase;

public enum ActivationDirection
{
	Forward,
	Back
}
