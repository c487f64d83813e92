/// <summary>
/// Pairs a value with a validity flag that starts false; setting Value leaves the flag unchanged.
/// </summary>
public class Optional<T>
{
    public Optional()
    {
        Invalide();
    }

    public bool IsValid { get { return mFlag; } }

    public void Valid() { mFlag = true; }

    public void Invalide() { mFlag = false; }

    public T Value { get; set; }

    private bool mFlag;
}
