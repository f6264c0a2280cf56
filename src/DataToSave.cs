/// <summary>
/// Wraps the one piece of data that a save writes.
/// </summary>
public class DataToSave
{
    private DataSerialized _data;
    public DataSerialized Data => _data;

    public DataToSave(DataSerialized data)
    {
        _data = data;
    }
}
