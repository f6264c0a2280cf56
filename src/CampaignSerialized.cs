using System.Collections.Generic;

/// <summary>
/// A campaign holds the names of its levels, in the order they are played.
/// </summary>
[System.Serializable]
public class CampaignSerialized : DataSerialized
{
    public List<string> Levels = new List<string>();

    public CampaignSerialized()
    {
        DataType = DataType.Campaign;
    }

    public void AddLevelToCampaign(string levelName)
    {
        Levels.Add(levelName);
    }
}
