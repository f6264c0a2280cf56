/// <summary>
/// Kind of saved data; each saved class sets its own value in its constructor.
/// </summary>
public enum DataType
{
    Level,
    Campaign,
    ShareCampaign
}
