/// <summary>
/// Pairs a string id with an integer sub-id as one value.
/// </summary>
public struct DataKey
{
    public string id;
    public int sub_id;

    public DataKey(string _id, int _sub_id)
    {
        id = _id;
        sub_id = _sub_id;
    }
}
