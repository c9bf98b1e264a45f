/*
 * Stand-in for the shared kernel's Enumeration<T>: a smart enum whose members are the public static
 * readonly fields of the derived class, each with a name and a number.
 */
using System.Reflection;

namespace RichillCapital.SharedKernel;

public abstract class Enumeration<TEnum>
    where TEnum : Enumeration<TEnum>
{
    private static readonly Lazy<IReadOnlyCollection<TEnum>> LazyMembers = new(() =>
        typeof(TEnum)
            .GetFields(BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly)
            .Where(field => field.FieldType == typeof(TEnum))
            .Select(field => (TEnum)field.GetValue(null)!)
            .ToList());

    protected Enumeration(string name, int value)
    {
        Name = name;
        Value = value;
    }

    public string Name { get; }
    public int Value { get; }

    public static IReadOnlyCollection<TEnum> Members => LazyMembers.Value;

    public override string ToString() => Name;
}
