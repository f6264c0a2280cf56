using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Reads saved JSON files into GlobalData. A file with no data in it, such as one just created and
/// not yet written, is passed over.
/// </summary>
public class DeserializeData
{
    public void AssingLevelsToGlobalData(GlobalData globalData, List<string> paths)
    {
        foreach (string path in paths)
        {
            LevelSerialized level = JsonUtility.FromJson<LevelSerialized>(File.ReadAllText(path));
            if (level != null)
            {
                globalData.Levels.Add(level);
            }
        }
    }

    public void AssingCampaignsToGlobalData(GlobalData globalData, List<string> paths)
    {
        foreach (string path in paths)
        {
            CampaignSerialized campaign = JsonUtility.FromJson<CampaignSerialized>(File.ReadAllText(path));
            if (campaign != null)
            {
                globalData.Campaigns.Add(campaign);
            }
        }
    }

    public IEnumerator AssingShareCampaignToGlobalData(GlobalData globalData, string path)
    {
        globalData.TemplateShareCampaign = JsonUtility.FromJson<ShareCampaignSerialized>(File.ReadAllText(path));
        yield break;
    }
}
