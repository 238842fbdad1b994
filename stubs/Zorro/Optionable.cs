// Stand-in for Zorro's Optionable<T> (Zorro.Core), written for PeakSuite's callers.
using System;
using System.Collections.Generic;

namespace Zorro.Core
{
    /// <summary>A value that may be absent; default is None.</summary>
    public struct Optionable<T> : IEquatable<Optionable<T>>
    {
        /// <summary>
        /// default is None, and Value on None returns default(T) without throwing. Two values are
        /// equal when both are None, or both hold values equal by
        /// EqualityComparer&lt;T&gt;.Default.
        /// </summary>
        private readonly bool hasValue;
        private readonly T value;

        private Optionable(T value)
        {
            hasValue = true;
            this.value = value;
        }

        public static Optionable<T> None => default;

        public static Optionable<T> Some(T value) => new Optionable<T>(value);

        public bool IsSome => hasValue;

        public bool IsNone => !hasValue;

        public T Value => value;

        public bool Equals(Optionable<T> other) =>
            hasValue == other.hasValue && (!hasValue || EqualityComparer<T>.Default.Equals(value, other.value));

        public override bool Equals(object obj) => obj is Optionable<T> other && Equals(other);

        public override int GetHashCode() => hasValue ? EqualityComparer<T>.Default.GetHashCode(value) : 0;

        public static bool operator ==(Optionable<T> left, Optionable<T> right) => left.Equals(right);

        public static bool operator !=(Optionable<T> left, Optionable<T> right) => !left.Equals(right);

        public override string ToString() => hasValue ? "Some(" + value + ")" : "None";
    }
}
