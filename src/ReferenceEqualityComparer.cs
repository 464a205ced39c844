using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace StackableItems;

/// <summary>
/// Compares objects by reference, for netstandard2.1, which has no ReferenceEqualityComparer.
/// </summary>
public sealed class ReferenceEqualityComparer : IEqualityComparer<object>
{
    public static ReferenceEqualityComparer Instance { get; } = new ReferenceEqualityComparer();

    public new bool Equals(object x, object y) => ReferenceEquals(x, y);

    public int GetHashCode(object obj) => RuntimeHelpers.GetHashCode(obj);
}
