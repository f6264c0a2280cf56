/// <summary>
/// Base of every saved file: its name and what kind of data it holds.
/// </summary>
[System.Serializable]
public class DataSerialized
{
    public string Name;
    public DataType DataType;
}
