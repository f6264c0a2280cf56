/*
 * Drives the main menu through the device and checks the results: dropdowns, level rows, panels,
 * the fader, the scene index, and the JSON files on disk. The level and campaign files are written
 * to the temporary save folder first. Each test saves its files before OpenMenu, because the lists
 * tested first are the ones the menu fills when it opens. Later tests check the lists again after
 * actions that create, erase, import or delete data. Campaign files are read back as raw JSON, so
 * the assertions see the saved shape and not the game's in-memory copy.
 */
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Localization.Settings;
using UnityEngine.UI;
using Xunit;

public class MainMenuTests : GameTest
{
    /// <summary>
    /// Sorts the option texts so that levels saved as A then B compare equal, whatever order the
    /// folder listing gives.
    /// </summary>
    private static string[] Options(string dropdown) => Get<Dropdown>(dropdown).options.Select(o => o.text).OrderBy(t => t).ToArray();

    /// <summary>
    /// Reads and parses the campaign file straight from disk, so a check fails if the game changed
    /// only its in-memory list.
    /// </summary>
    private JObject CampaignFile(string name) => JObject.Parse(File.ReadAllText(Path.Combine(CampaignsFolder, name + ".json")));

    [Fact]
    public void OpenFillsTheListsSwitchesPanelsAndFadesIn()
    {
        SaveLevel("A", Floor(2, 2));
        SaveLevel("B", Floor(2, 2));
        // Campaign C lists only level A. So the campaign row list below holds one row, while the
        // global row list holds both levels.
        SaveCampaign("C", "A");
        OpenMenu();

        Assert.Equal(new[] { "A", "B" }, Options("LoadLevelDropdown"));
        Assert.Equal(new[] { "C" }, Options("LoadCampaignDropdown"));
        Assert.Equal("C", Get<Dropdown>("CampaignsDropdown").captionText.text);
        // Global rows are sorted by their LevelText before comparing. The campaign rows are read
        // by child index, because their order is the campaign's level order.
        Assert.Equal(new[] { "A", "B" }, Find("GlobalLevels").transform.Cast<Transform>().Select(t => t.Find("LevelText").GetComponent<Text>().text).OrderBy(t => t));
        Assert.Equal("A", Find("CampaignLevels").transform.GetChild(0).Find("LevelText").GetComponent<Text>().text);
        // Alpha 0 after the 65 frames of OpenMenu means the fade-in has already finished.
        Assert.Equal(0f, Get<Image>("Fader").color.a);

        Run("click PlayLevelMenuButton");
        Assert.True(Find("PlayLevelPanel").activeSelf);
        Assert.False(Find("MainPanel").activeSelf);
        // The panel's BackButton must be clicked before the campaign editor button is reachable.
        // The editor panel is expected to hide the title as well as show itself.
        Run("click PlayLevelPanel/BackButton", "click CampaignEditorButton");
        Assert.True(Find("CampaignEditorPanel").activeSelf);
        Assert.False(Find("Title").activeSelf);
    }

    [Fact]
    public void PlayLevelFadesOutAndPlaysTheChosenLevel()
    {
        SaveLevel("A", Floor(2, 2));
        SaveLevel("B", Floor(3, 3).Append(Voxel(VoxelType.PlayerSpawner, 1, 1, 1)).ToArray());
        OpenMenu();
        Run("click PlayLevelMenuButton", "choose LoadLevelDropdown B", "click PlayLevelButton", "frames 30");
        // After 30 frames the menu is still in scene 0, because the fade-out runs before the load.
        // Between 31 and 65 frames the level scene (index 2) must be active.
        Assert.Equal(0, Engine.ActiveScene);
        Run("frames 35");

        Assert.Equal(2, Engine.ActiveScene);
        Assert.Equal("B", GameAssets.LevelData.LevelSerialized.Name);
    }

    [Fact]
    public void PlayCampaignStartsAtItsFirstLevelAndRefusesAnEmptyOne()
    {
        SaveLevel("A", Floor(2, 2));
        SaveLevel("B", Floor(2, 2));
        SaveCampaign("Empty");
        SaveCampaign("Tour", "B", "A");
        OpenMenu();
        // The empty campaign is refused with a log line, and scene 0 stays active even after 65
        // frames.
        Run("click PlayCampaignMenuButton", "choose LoadCampaignDropdown Empty", "click PlayCampaignButton", "frames 65");
        Assert.Contains("No levels in this campaign", Log);
        Assert.Equal(0, Engine.ActiveScene);

        Run("choose LoadCampaignDropdown Tour", "click PlayCampaignButton", "frames 65");
        Assert.Equal(2, Engine.ActiveScene);
        Assert.Equal("Tour", GameAssets.GlobalData.CampaignToPlay);
        // Tour lists B before A. Loading B shows that the campaign's own order is used, not the
        // alphabetical first level.
        Assert.Equal("B", GameAssets.LevelData.LevelSerialized.Name);
    }

    [Fact]
    public void CreateCampaignSavesItAndIgnoresBlankOrTakenNames()
    {
        OpenMenu();
        Run("click CampaignEditorButton", "type CampaignNameInput Tour", "click CreateCampaignButton");
        Assert.Equal("Tour", CampaignFile("Tour")["Name"].ToString());
        Assert.Equal(new[] { "Tour" }, Options("CampaignsDropdown"));

        // The first name is only spaces and the second repeats Tour. Neither adds a file or a
        // campaign, and the repeated name logs its message.
        Run("type CampaignNameInput    ", "click CreateCampaignButton", "type CampaignNameInput Tour", "click CreateCampaignButton");
        Assert.Single(Directory.GetFiles(CampaignsFolder));
        Assert.Single(GameAssets.GlobalData.Campaigns);
        Assert.Contains("One campaign exits with this name", Log);
    }

    [Fact]
    public void AddAndRemoveLevelsOfTheChosenCampaign()
    {
        SaveLevel("A", Floor(2, 2));
        SaveCampaign("Tour");
        SaveCampaign("Loop");
        OpenMenu();
        // A refill selects the first campaign, and the dropdown shows it.
        Run("click CampaignEditorButton", "choose CampaignsDropdown 1", "type CampaignNameInput Trip", "click CreateCampaignButton");
        var dropdown = Get<Dropdown>("CampaignsDropdown");
        Assert.Equal(dropdown.options[0].text, dropdown.captionText.text);
        // The option is taken by index after the refill, so the test does not depend on where
        // Tour, Loop or Trip land in the list.
        var chosen = dropdown.options[1].text;
        // The single global row's button is clicked twice, and both clicks add A. A repeated level
        // is kept, so the file lists A, A.
        Run("choose CampaignsDropdown 1", "click GlobalLevels/GlobalLevelRow(Clone)/ActionButton", "click GlobalLevels/GlobalLevelRow(Clone)/ActionButton");
        Assert.Equal(new[] { "A", "A" }, CampaignFile(chosen)["Levels"].Select(l => l.ToString()));
        Assert.Equal(2, Find("CampaignLevels").transform.childCount);

        // [1] picks the second campaign row. Removing it leaves one A, both in the file and in the
        // row list.
        Run("click CampaignLevels/CampaignLevelRow(Clone)[1]/ActionButton");
        Assert.Equal(new[] { "A" }, CampaignFile(chosen)["Levels"].Select(l => l.ToString()));
        Assert.Equal(1, Find("CampaignLevels").transform.childCount);
    }

    [Fact]
    public void EraseTheChosenCampaignOnlyOnceShown()
    {
        SaveLevel("A", Floor(1, 1));
        SaveCampaign("One", "A");
        SaveCampaign("Two", "A");
        OpenMenu();
        // The panel is opened, left and reopened before erasing. The campaign erased is the one
        // shown in the caption after the second opening.
        Run("click CampaignEditorButton", "click CampaignEditorPanel/BackButton", "click CampaignEditorButton");
        string chosen = Get<Dropdown>("CampaignsDropdown").captionText.text;
        Run("click EraseCampaignButton");

        Assert.False(File.Exists(Path.Combine(CampaignsFolder, chosen + ".json")));
        Assert.Single(Directory.GetFiles(CampaignsFolder));
        Assert.Single(GameAssets.GlobalData.Campaigns);

        // With the last one erased none is chosen: its level rows go and adding a level saves nothing.
        Run("click EraseCampaignButton", "click GlobalLevels/GlobalLevelRow(Clone)/ActionButton", "frames 1");
        Assert.Empty(Directory.GetFiles(CampaignsFolder));
        // Rows may remain as inactive children, so the check is that none is active rather than
        // that none exists.
        Assert.DoesNotContain(Find("CampaignLevels").transform.Cast<Transform>(), row => row.gameObject.activeSelf);
    }

    [Fact]
    public void ExportWritesTheShareFileAndCancelDoesNothing()
    {
        SaveLevel("A", Floor(1, 1));
        SaveLevel("B", Floor(2, 1));
        SaveCampaign("Tour", "B", "A", "B");
        OpenMenu();
        Run("click CampaignEditorButton");
        // An empty answer acts as a cancelled dialog, so no JSON file may appear at the top of the
        // data folder.
        Answer("");
        Run("click ExportCampaignButton");
        Assert.Empty(Directory.GetFiles(DataPath, "*.json", SearchOption.TopDirectoryOnly));

        // The export path is inside DataPath, so Dispose deletes it with the rest.
        var path = Path.Combine(DataPath, "tour.json");
        Answer(path);
        Run("click ExportCampaignButton");
        var share = JObject.Parse(File.ReadAllText(path));
        Assert.Equal("Tour", share["Name"].ToString());
        // Each level name gets the campaign name and an underscore as a prefix. LevelsOrder keeps
        // the repeats (B, A, B), while Levels stores each level once, in order of first use.
        Assert.Equal(new[] { "Tour_B", "Tour_A", "Tour_B" }, share["LevelsOrder"].Select(l => l.ToString()));
        Assert.Equal(new[] { "Tour_B", "Tour_A" }, share["Levels"].Select(l => l["Name"].ToString()));
        // B was saved as Floor(2, 1), so its entry carries 2 voxels.
        Assert.Equal(2, share["Levels"][0]["LevelVoxels"].Count());

        // Exporting a campaign that names a level deleted in the editor throws in the game's code:
        // the error is logged and the game goes on.
        Run("click CampaignEditorPanel/BackButton", "click EditorButton", "frames 125", "choose LoadDropdown A", "click DeleteButton", "click MainMenuButton", "frames 65");
        // A was deleted through the level editor in scene 1. Tour still lists A, but A's file is
        // gone.
        Answer(path);
        Run("click CampaignEditorButton", "click ExportCampaignButton");
        Assert.Contains("Error: NullReferenceException", Log);
        // Removing row [1], the missing A, shows the menu still responds after the error, and it
        // leaves B, B in the file.
        Run("click CampaignLevels/CampaignLevelRow(Clone)[1]/ActionButton");
        Assert.Equal(new[] { "B", "B" }, CampaignFile("Tour")["Levels"].Select(l => l.ToString()));
    }

    [Fact]
    public void ImportSavesTheLevelsAndCampaignAndRefusesTakenOrEscapingNames()
    {
        var share = new ShareCampaignSerialized { Name = "Shared" };
        share.Levels.Add(new LevelSerialized(Floor(2, 2).ToList()) { Name = "Shared_A" });
        share.LevelsOrder.Add("Shared_A");
        // Temporary files outside DataPath are not removed by Dispose, so the test deletes them at
        // its end.
        var path = Path.GetTempFileName();
        new SerializeData().DoSerializeData(new DataToSave(share), path);
        var escaping = Path.GetTempFileName();
        // The second file names its campaign with a parent-folder step, which would lead out of
        // the campaigns folder if used as a file name.
        share.Name = "../Outside";
        new SerializeData().DoSerializeData(new DataToSave(share), escaping);
        OpenMenu();
        Run("click CampaignEditorButton");
        Answer("");
        Run("click ImportCampaignButton");
        // A cancelled import adds no campaign.
        Assert.Empty(GameAssets.GlobalData.Campaigns);

        // The open dialog takes no missing file: it asks again.
        Answer(Path.Combine(DataPath, "missing.json") + "\n" + escaping);
        Run("click ImportCampaignButton");
        // Both answers sit on one reader. The dialog rejects the missing path and reads the
        // escaping file next. Its name is then refused, and no level file is written.
        Assert.Contains("[dialog] no such file", Log);
        Assert.Contains("Invalid campaign or level name", Log);
        Assert.Empty(Directory.GetFiles(LevelsFolder));

        Answer(path);
        Run("click ImportCampaignButton");
        // A good import writes the level under its shared name and the campaign file, and it
        // refills both play dropdowns.
        Assert.True(File.Exists(Path.Combine(LevelsFolder, "Shared_A.json")));
        Assert.Equal(new[] { "Shared_A" }, CampaignFile("Shared")["Levels"].Select(l => l.ToString()));
        Assert.Equal(new[] { "Shared_A" }, Options("LoadLevelDropdown"));
        Assert.Equal(new[] { "Shared" }, Options("LoadCampaignDropdown"));

        Answer(path);
        Run("click ImportCampaignButton");
        // Importing the same file again is refused because the campaign name is taken.
        Assert.Contains("Already exits one campaign with that name", Log);
        File.Delete(path);
        File.Delete(escaping);
    }

    [Fact]
    public void ChosenLanguageGivesTheToolTips()
    {
        OpenMenu();
        Run("click SettingsButton");
        Assert.Equal(new[] { "English", "Spanish" }, Get<Dropdown>("LanguageDropdown").options.Select(o => o.text));
        Run("choose LanguageDropdown Spanish");
        // The dropdown choice switches the selected locale at once.
        Assert.Equal("Spanish", LocalizationSettings.SelectedLocale.LocaleName);

        // The editor opens in 125 frames. The info panel is expected after pointing at the rock
        // tool for 61 frames, and it is expected to show text from the Spanish locale.
        Run("click SettingsPanel/BackButton", "click EditorButton", "frames 125", "pointui RockTool/Background", "frames 61");
        Assert.True(Find("InfoObject").activeSelf);
        Assert.Equal("Roca: suelo sólido", Get<Text>("InfoText").text);
    }

    [Fact]
    public void EditorButtonOpensTheEditorAndExitQuits()
    {
        OpenMenu();
        Run("click EditorButton", "frames 65");
        // The editor is scene 1, and it is active within 65 frames.
        Assert.Equal(1, Engine.ActiveScene);

        // OpenMenu starts the program again and returns to the menu for the exit check.
        OpenMenu();
        Run("click ExitButton", "frames 65");
        // The quit is recorded as a request on Engine and written to the log, and the test process
        // keeps running.
        Assert.True(Engine.QuitRequested);
        Assert.Contains("Exit game", Log);
    }
}
