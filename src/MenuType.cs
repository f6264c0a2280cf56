/// <summary>
/// The main menu's panels; GoMenu hides the title for CampaignEditor (6).
/// </summary>
public enum MenuType
{
    Main,
    PlayLevel,
    PlayCampaign,
    Settings,
    Credits,
    Controls,
    CampaignEditor
}
