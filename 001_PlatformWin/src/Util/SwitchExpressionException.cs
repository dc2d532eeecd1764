namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// Thrown for a value that no branch of a switch handles. .NET Framework 4.8 lacks this class
    /// of later .NET versions, so this platform holds its own.
    /// </summary>
    internal sealed class SwitchExpressionException : InvalidOperationException
    {
        public SwitchExpressionException(object unmatchedValue)
            : base("Unmatched value: " + unmatchedValue)
        {
            UnmatchedValue = unmatchedValue;
        }

        public object UnmatchedValue { get; }
    }
}
