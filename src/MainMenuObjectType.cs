/// <summary>
/// Kinds of entries the main menu lists: campaigns, campaign levels, global levels.
/// </summary>
public enum MainMenuObjectType
{
    CampaignObject,
    CampaignLevelObject,
    GlobalLevelObject
}
