/*
 * Holds a measurement's text value with separate valid and error flags.
 */
namespace LordaTia.ViewModel.Measurements;
public class MeasurementResult
{
    public string Value { get; set; }
    public bool Valid { get; set; }
    public bool Error { get; set; }
}
