namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// The compiler's overload priority (C# 13), which the net48 reference assemblies lack: among
    /// the applicable overloads of one type only those of the highest priority are kept.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Constructor | AttributeTargets.Property, AllowMultiple = false, Inherited = false)]
    internal sealed class OverloadResolutionPriorityAttribute : Attribute
    {
        public OverloadResolutionPriorityAttribute(int priority)
        {
            Priority = priority;
        }

        public int Priority { get; }
    }
}
