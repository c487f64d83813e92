/// <summary>
/// パラメータのサブID.
/// </summary>
public static class eParam
{
    public const int VALUE = 0;     // 値(サブIDの区別がないパラメータ).
}
