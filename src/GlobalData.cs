/*
 * Shared runtime store for loaded levels and campaigns, the campaign and level index chosen for
 * play, and the share campaign being imported. Other classes read and replace these values
 * directly.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "GlobalData", menuName = "ScriptableObjects/GlobalData", order = 0)]
public class GlobalData : ScriptableObject
{
    public string CampaignToPlay
    {
        get => _campaignToPlay;
        set => _campaignToPlay = value;
    }
    public List<LevelSerialized> Levels = new List<LevelSerialized>();
    public List<CampaignSerialized> Campaigns = new List<CampaignSerialized>();
    /// <summary>
    /// Unity does not save private fields without SerializeField into the asset, so these three
    /// exist only at runtime.
    /// </summary>
    private string _campaignToPlay = string.Empty;
    private int _campaignLevelIndex;
    private ShareCampaignSerialized _templateShareCampaign;
    public int CampaignLevelIndex
    {
        get => _campaignLevelIndex;
        set => _campaignLevelIndex = value;
    }

    public ShareCampaignSerialized TemplateShareCampaign
    {
        get => _templateShareCampaign;
        set => _templateShareCampaign = value;
    }
}
