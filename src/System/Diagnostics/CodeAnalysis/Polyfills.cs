/*
 * Declares attribute types in the System.Diagnostics.CodeAnalysis namespace, marked internal to
 * this assembly. The C# compiler and analyzers recognise these attributes by their full name, so
 * declaring them here lets this assembly's code use constant-argument hints, experimental markers,
 * nullable flow hints and required-member constructors. None of them carry behaviour; each only
 * holds the values given where it is applied, and each is kept out of code coverage.
 */
namespace System.Diagnostics.CodeAnalysis
{
    /// <summary>Marks a parameter that must be a compile-time constant.</summary>
    [AttributeUsage(AttributeTargets.Parameter, Inherited = false)]
    [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    internal sealed class ConstantExpectedAttribute : Attribute
    {
        /// <summary>
        /// Optional bounds for the constant argument, typed object so a constant of any type fits.
        /// </summary>
        public object? Min { get; set; }
        public object? Max { get; set; }
    }

    /// <summary>Marks an API as experimental.</summary>
    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Module | AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Interface | AttributeTargets.Delegate, Inherited = false)]
    [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    internal sealed class ExperimentalAttribute : Attribute
    {
        /// <summary>
        /// The diagnostic ID is the code reported where the marked API is used.
        /// </summary>
        public ExperimentalAttribute(string diagnosticId) => DiagnosticId = diagnosticId;
        public string DiagnosticId { get; }
        public string? UrlFormat { get; set; }
    }

    /// <summary>States members the method guarantees are non-null.</summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property, Inherited = false, AllowMultiple = true)]
    [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    internal sealed class MemberNotNullAttribute : Attribute
    {
        public MemberNotNullAttribute(string member) => Members = new[] { member };
        /// <summary>
        /// Both constructors fill Members; the single-name form wraps its name in a one-element
        /// array.
        /// </summary>
        public MemberNotNullAttribute(params string[] members) => Members = members;
        public string[] Members { get; }
    }

    /// <summary>States members the method guarantees are non-null when it returns.</summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property, Inherited = false, AllowMultiple = true)]
    [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    internal sealed class MemberNotNullWhenAttribute : Attribute
    {
        /// <summary>
        /// ReturnValue is the bool result after which the listed members are known to be non-null.
        /// </summary>
        public MemberNotNullWhenAttribute(bool returnValue, string member) { ReturnValue = returnValue; Members = new[] { member }; }
        public MemberNotNullWhenAttribute(bool returnValue, params string[] members) { ReturnValue = returnValue; Members = members; }
        public bool ReturnValue { get; }
        public string[] Members { get; }
    }

    /// <summary>Marks a constructor that initializes every `required` member.</summary>
    [AttributeUsage(AttributeTargets.Constructor, AllowMultiple = false, Inherited = false)]
    [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    internal sealed class SetsRequiredMembersAttribute : Attribute
    {
    }
}
