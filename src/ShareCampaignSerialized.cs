using System.Collections.Generic;

/// <summary>
/// A campaign with its whole levels inside, so it can be shared as one file; LevelsOrder keeps the
/// play order by level name.
/// </summary>
[System.Serializable]
public class ShareCampaignSerialized : DataSerialized
{
    public List<LevelSerialized> Levels = new List<LevelSerialized>();
    public List<string> LevelsOrder = new List<string>();

    public ShareCampaignSerialized()
    {
        DataType = DataType.ShareCampaign;
    }
}
