using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Scene 0 as its scene file would hold it: the main menu object, its seven panels and their
/// controls, wired to the methods the scene calls.
/// </summary>
public static class MainMenuScene
{
    public static void Build()
    {
        // Common parts come first and the fader last, so it draws over every panel.
        var (canvas, inGameText) = Ui.Common();
        var menuObject = new GameObject("MainMenu");
        var localization = menuObject.AddComponent<LocalizationController>();
        var menu = menuObject.AddComponent<MainMenuController>();
        var root = canvas.transform;
        var title = Ui.Text("Title", root, new Vector2(960, 1000), "Voxel Puzzle");

        var main = Ui.Panel("MainPanel", root);
        // GoMenu takes an int, so each menu type is cast, and the value has to match the MenuType
        // paired with that panel in _menus.
        Ui.Button("PlayLevelMenuButton", main.transform, new Vector2(960, 800), () => menu.GoMenu((int)MenuType.PlayLevel));
        Ui.Button("PlayCampaignMenuButton", main.transform, new Vector2(960, 740), () => menu.GoMenu((int)MenuType.PlayCampaign));
        Ui.Button("CampaignEditorButton", main.transform, new Vector2(960, 680), () => menu.GoMenu((int)MenuType.CampaignEditor));
        Ui.Button("EditorButton", main.transform, new Vector2(960, 620), menu.GoEditorScene);
        Ui.Button("SettingsButton", main.transform, new Vector2(960, 560), () => menu.GoMenu((int)MenuType.Settings));
        Ui.Button("ControlsButton", main.transform, new Vector2(960, 500), () => menu.GoMenu((int)MenuType.Controls));
        Ui.Button("CreditsButton", main.transform, new Vector2(960, 440), () => menu.GoMenu((int)MenuType.Credits));
        Ui.Button("ExitButton", main.transform, new Vector2(960, 380), menu.Exit);

        var playLevel = Ui.Panel("PlayLevelPanel", root);
        var loadLevel = Ui.Dropdown("LoadLevelDropdown", playLevel.transform, new Vector2(960, 700));
        Ui.Button("PlayLevelButton", playLevel.transform, new Vector2(960, 600), menu.LoadLevelOnGameScene);
        BackButton(playLevel, menu);

        var playCampaign = Ui.Panel("PlayCampaignPanel", root);
        var loadCampaign = Ui.Dropdown("LoadCampaignDropdown", playCampaign.transform, new Vector2(960, 700));
        Ui.Button("PlayCampaignButton", playCampaign.transform, new Vector2(960, 600), menu.LoadCampaignOnSceneGame);
        BackButton(playCampaign, menu);

        var settings = Ui.Panel("SettingsPanel", root);
        var language = Ui.Dropdown("LanguageDropdown", settings.transform, new Vector2(960, 700));
        BackButton(settings, menu);

        var controls = Ui.Panel("ControlsPanel", root);
        // This text has to match the keys set in GameAssets' input data.
        Ui.Text("ControlsText", controls.transform, new Vector2(960, 700), "W A S D move, Space interacts, Q E turn the camera, Z X zoom");
        BackButton(controls, menu);

        var credits = Ui.Panel("CreditsPanel", root);
        Ui.Text("CreditsText", credits.transform, new Vector2(960, 700), "A voxel puzzle game");
        BackButton(credits, menu);

        var editor = Ui.Panel("CampaignEditorPanel", root);
        var nameField = Ui.InputField("CampaignNameInput", editor.transform, new Vector2(300, 950));
        // Create, import and export get no listener here; the controller receives them through its
        // fields.
        var create = Ui.Button("CreateCampaignButton", editor.transform, new Vector2(550, 950), null);
        var import = Ui.Button("ImportCampaignButton", editor.transform, new Vector2(750, 950), null);
        var export = Ui.Button("ExportCampaignButton", editor.transform, new Vector2(950, 950), null);
        var campaigns = Ui.Dropdown("CampaignsDropdown", editor.transform, new Vector2(300, 850));
        var campaignRow = Ui.Element("CampaignObject", editor.transform, new Vector2(600, 850), new Vector2(300, 40));
        // The row's text is the campaigns dropdown caption, so it shows whichever campaign is
        // selected there; the next lines fetch this same component.
        Inspector.Set(campaignRow.AddComponent<MainMenuLevelObject>(), "_levelText", campaigns.captionText);
        Inspector.Set(campaignRow.GetComponent<MainMenuLevelObject>(), "_objectType", MainMenuObjectType.CampaignObject);
        Inspector.Set(campaignRow.GetComponent<MainMenuLevelObject>(), "_actionButton", Ui.Button("EraseCampaignButton", campaignRow.transform, new Vector2(150, 0), null));
        // Zero-size parents for rows made from the two row templates in GameAssets.
        var campaignLevels = Ui.Element("CampaignLevels", editor.transform, new Vector2(300, 500), Vector2.zero);
        var globalLevels = Ui.Element("GlobalLevels", editor.transform, new Vector2(1300, 500), Vector2.zero);
        BackButton(editor, menu);

        Inspector.Set(localization, "_languageSelector", language);
        Inspector.Set(menu, "_globalData", GameAssets.GlobalData);
        Inspector.Set(menu, "_inGameTextController", inGameText);
        Inspector.Set(menu, "_levelData", GameAssets.LevelData);
        // Each panel is paired with its MenuType; the back buttons are the only buttons leading to
        // Main.
        Inspector.Set(menu, "_menus", new[]
        {
            MenuEntry(main, MenuType.Main), MenuEntry(playLevel, MenuType.PlayLevel), MenuEntry(playCampaign, MenuType.PlayCampaign),
            MenuEntry(settings, MenuType.Settings), MenuEntry(credits, MenuType.Credits), MenuEntry(controls, MenuType.Controls),
            MenuEntry(editor, MenuType.CampaignEditor),
        });
        Inspector.Set(menu, "_loadLevelDropdown", loadLevel);
        Inspector.Set(menu, "_loadCampaignDropdown", loadCampaign);
        // The title is passed as its object, not as its Text.
        Inspector.Set(menu, "_title", title.gameObject);
        Inspector.Set(menu, "_campaignNameInputField", nameField);
        Inspector.Set(menu, "_createCampaignButton", create);
        Inspector.Set(menu, "_importCampaignButton", import);
        Inspector.Set(menu, "_exportCampaignButton", export);
        Inspector.Set(menu, "_campaignsDropdown", campaigns);
        Inspector.Set(menu, "_campaignLevelsParent", campaignLevels.transform);
        Inspector.Set(menu, "_campaignLevelObject", GameAssets.CampaignLevelRow);
        Inspector.Set(menu, "_globalLevelsParent", globalLevels.transform);
        Inspector.Set(menu, "_globalLevelObject", GameAssets.GlobalLevelRow);
        Ui.Fader(root);
    }

    private static Menu MenuEntry(GameObject panel, MenuType type) => new Menu { MenuObject = panel, MenuType = type };

    private static void BackButton(GameObject panel, MainMenuController menu)
    {
        // Every panel's back button has the same name and spot, so Device has to reach one through
        // its panel, as in "SettingsPanel/BackButton".
        Ui.Button("BackButton", panel.transform, new Vector2(960, 200), () => menu.GoMenu((int)MenuType.Main));
    }
}
