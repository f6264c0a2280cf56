/// <summary>
/// Holds a value or nothing.
/// </summary>
public class Optional<T>
{
    private readonly T _value;
    private readonly bool _hasValue;

    public T Value => _value;

    public Optional()
    {
    }

    public Optional(T value)
    {
        _value = value;
        // A null value counts as empty, so new Optional(null) behaves as new Optional().
        _hasValue = value != null;
    }

    public bool IfPresent()
    {
        return _hasValue;
    }
}
