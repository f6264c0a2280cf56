/*
 * Keeps JSON save files for levels and campaigns under StreamingAssets/SaveData inside the project
 * data folder, and keeps GlobalData's lists in step with them. The constructor creates the Level
 * and Campaign folders if they are missing, lists their json files and passes the paths with
 * GlobalData to DeserializeData. After a level or campaign save, GetPaths rescans that folder and
 * reloads the matching list. Saving wraps the payload in DataToSave, makes sure the target file
 * exists and passes it to SerializeData. Each name is checked to resolve inside its type's folder
 * before a save path is built. Importing a share campaign saves its unknown levels, then saves a
 * plain campaign built from its level order. Most fields are scratch values that each call
 * overwrites, not lasting state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public class DataAdapter // This class does multiple tascks and will receive data of diferent kinds, make different validations and determine what to do with the data.
{
    private             GlobalData         _globalData;
    private             UIController       _uiController;

    /// <summary>
    /// These paths are built from Application.dataPath once per instance. Only the Level and
    /// Campaign folders are created by the constructor.
    /// </summary>
    private readonly    string         _levelsPath = Application.dataPath + "/StreamingAssets" + "/SaveData/" +"Levels";
    private readonly    string     _campaignsPath = Application.dataPath + "/StreamingAssets" + "/SaveData/" + "Campaigns";
    private readonly    string _shareCampaignsPath = Application.dataPath + "/StreamingAssets" + "/SaveData/" + "ShareCampaigns";

    private             List<string> _levelDataPaths = new List<string>();
    private             List<string> _campaignDataPaths= new List<string>();
    private             List<string> _shareCampaignDataPaths = new List<string>();



    private             string _pathFile;
    private             string _directoryPath;
    private             List<FileInfo> _fileInfos = new List<FileInfo>();

    private             DirectoryInfo  _directoryInfo;
    private             FileInfo _checkInfo;
    private             SerializeData _serializer;
    private             DeserializeData _deserializer;
    private             DataSerialized _dataSerialized;
    private             DataToSave _dataToSave;
    private             FileStream _fileStream;
    private             LevelSerialized _templateLevelSerialized;
    private             CampaignSerialized _templateCampaignSerialized;

    public DataAdapter(GlobalData globalData,UIController uiController) 
    {
        _globalData = globalData;
        _uiController = uiController;
        // Both folders are scanned and loaded on construction, so GlobalData reflects the disk as
        // soon as the adapter exists.
        InitializePaths(DataType.Level);
        InitializePaths(DataType.Campaign);
    }

    private void InitializePaths(DataType type)
    {
        _directoryPath = GetTypePath(type);
        if (!Directory.Exists(_directoryPath))
        {
            Directory.CreateDirectory( _directoryPath);
        }

        _directoryInfo = new DirectoryInfo(_directoryPath);
        _fileInfos.Clear();
        // GetFiles looks only at files directly in the folder, not in subfolders.
        _fileInfos= _directoryInfo.GetFiles().ToList();
        CastInitializePaths(type);
    }

    private void CastInitializePaths(DataType type)
    {
        switch (type)
        {
            case DataType.Level:
                AssingLevelPaths();
                break;
            case DataType.Campaign:
                AssingCampaignPaths();
                break;
        }
    }

    private void AssingLevelPaths()
    {
        _levelDataPaths.Clear();
        // GlobalData.Levels is emptied first, so the list is rebuilt from disk rather than added
        // to.
        _globalData.Levels.Clear();
        foreach (FileInfo file in _fileInfos)
        {
            // Only extensions containing json are kept, so Unity .meta files stored beside the
            // saves are left out.
            if (file.Extension.Contains("json"))
            {
                _levelDataPaths.Add(file.FullName);
            }
        }
        _deserializer= new DeserializeData();
        _deserializer.AssingLevelsToGlobalData(_globalData, _levelDataPaths);
    }

    private void AssingCampaignPaths()
    {
        _campaignDataPaths.Clear();
        _globalData.Campaigns.Clear();
        foreach (FileInfo file in _fileInfos)
        {
            if (file.Extension.Contains("json"))
            {
                _campaignDataPaths.Add(file.FullName);
            }
        }
        _deserializer = new DeserializeData();
        _deserializer.AssingCampaignsToGlobalData(_globalData, _campaignDataPaths);
    }

    /// <summary>
    /// This method is an iterator that does all its work in its first step. A caller must run it,
    /// for example by yield return, or no rescan happens.
    /// </summary>
    private IEnumerator GetPaths(DataType type)
    {
        _directoryPath = GetTypePath(type);
        _directoryInfo = new DirectoryInfo(_directoryPath);
        _fileInfos.Clear();
        _fileInfos = _directoryInfo.GetFiles().ToList();
        CastInitializePaths(type);
        yield break;
    }

    public IEnumerator SaveLevelFromEditor(string levelName,LevelData levelData)
    {
        // Checking first means a bad name logs a warning and ends the coroutine, instead of making
        // GetSavePath throw.
        if (!IsInsideTypeFolder(DataType.Level, levelName))
        {
            Debug.LogWarning("Invalid file name: " + levelName);
            yield break;
        }
        Debug.Log("Save Level " + levelName);

        _uiController.LogInGame("Save level: " + levelName);

        _dataToSave = new DataToSave(levelData.LevelSerialized);

        _serializer = new SerializeData();

        // An existing file is reused as it is.
        if (!ExitsFile(DataType.Level, levelName))
        {
            CreateFile(DataType.Level, levelName);                   
        }
        _dataToSave.Data.DataType = DataType.Level;
        _dataToSave.Data.Name = levelName;
        _serializer.DoSerializeData(_dataToSave, GetSavePath(DataType.Level, levelName));
        // Rescans the Level folder, which clears GlobalData.Levels and loads it again.
        yield return GetPaths(DataType.Level);
    }

    public IEnumerator SaveLevel(LevelSerialized level)
    {
        Debug.Log("Save Level " + level.Name);

        _dataToSave=new DataToSave(level);
        _dataToSave.Data.DataType = DataType.Level;
        _serializer = new SerializeData();
        // FileMode.Create makes the file or empties an existing one. A name that leads outside the
        // Level folder makes GetSavePath throw here.
        CreateFile(DataType.Level,level.Name);
        _serializer.DoSerializeData(_dataToSave,GetSavePath(DataType.Level, level.Name));
        yield return GetPaths(DataType.Level);
    }

    public IEnumerator SaveCampaign(CampaignSerialized campaign )
    {
        Debug.Log("Save: " + campaign.Name);

        _dataToSave = new DataToSave(campaign);
        _dataToSave.Data.DataType = DataType.Campaign;
        _serializer = new SerializeData();

        if (!ExitsFile(DataType.Campaign, campaign.Name))
        {
            CreateFile(DataType.Campaign, campaign.Name);
        }

        _serializer.DoSerializeData(_dataToSave, GetSavePath(DataType.Campaign, campaign.Name));
        yield return GetPaths(DataType.Campaign);
    }

    public IEnumerator SaveShareCampaign(ShareCampaignSerialized shareCampaign,string path)
    {
        Debug.Log("Save Share Campaign " + shareCampaign.Name);
        _uiController.LogInGame("Save campaign " + shareCampaign.Name + " at: " + path);
        _dataSerialized = shareCampaign;
        _dataToSave = new DataToSave(_dataSerialized);
        _serializer = new SerializeData();

        // The path is used as given. Unlike the other saves, it is not checked against a type
        // folder, and no rescan follows.
        if (!ExitsShareCampaign(path))
        {
            CreateShareCampaign(path);
        }

        _serializer.DoSerializeData(_dataToSave, path);
        yield break;
    }

    private string GetSavePath(DataType type,string name)
    {
       if (!IsInsideTypeFolder(type, name))
       {
           throw new ArgumentException("Invalid file name: " + name);
       }
       return GetTypePath(type) +"/" + name + ".json";
    }

    private bool IsInsideTypeFolder(DataType type, string name)
    {
        string baseFolder = Path.GetFullPath(GetTypePath(type)).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
        // Example: the name ../Campaigns/A resolves into the Campaigns folder, which does not
        // begin with the Levels folder path, so it is rejected. The trailing separator on
        // baseFolder stops a sibling folder such as LevelsOld from matching.
        string fullPath = Path.GetFullPath(GetTypePath(type) + "/" + name + ".json");
        return fullPath.StartsWith(baseFolder, StringComparison.OrdinalIgnoreCase);
    }

    private void CreateFile(DataType type,string name)
    {
        _fileStream = new FileStream(GetSavePath( type,name), FileMode.Create);
        Debug.Log("Creating file: " + GetSavePath(type, name));
        _fileStream.Close();
        GetPaths(type);
    }

    private bool  ExitsFile(DataType type, string name)
    {
        _pathFile = GetSavePath(type, name);        
        _checkInfo = new FileInfo(_pathFile);
        return _checkInfo.Exists;
    }

    private void CreateShareCampaign(string path)
    {
        _fileStream = new FileStream(path, FileMode.Create);
        _fileStream.Close();     
    }

    private bool ExitsShareCampaign(string path)
    {
        _checkInfo = new FileInfo(path);
        return _checkInfo.Exists;
    }

    public void DeleteFile(DataType type, string name)
    {
        Debug.Log("Delete " + type + ": " + name);
        _uiController.LogInGame("Delete " + type + ": " + name);
        // GetSavePath throws for a name outside the folder before anything is deleted.
        _pathFile = GetSavePath(type, name);
        switch(type)
        {
            case DataType.Level:
                // Only the path list is updated here; GlobalData entries stay until the next
                // rescan.
                _levelDataPaths.Remove(_pathFile);
                break;
            case DataType.Campaign:
                _campaignDataPaths.Remove(_pathFile);
                break;
            case DataType.ShareCampaign:
                _shareCampaignDataPaths.Remove(_pathFile);
                break;
        }
        // File.Delete raises no error when the file is already gone.
        File.Delete(_pathFile);       
    }

    private string GetTypePath(DataType type)
    {
        switch(type)
        {
            case DataType.Level:
                return _levelsPath;             
            case DataType.Campaign:
                return _campaignsPath;            
            case DataType.ShareCampaign:
                return _shareCampaignsPath;
            default:         
                return string.Empty;          
        }
    }

    public IEnumerator ImportShareCampaign(string path)
    {
        _deserializer = new DeserializeData();
        // The checks below read GlobalData.TemplateShareCampaign after this loader has run.
        yield return  _deserializer.AssingShareCampaignToGlobalData(_globalData,path);

       // A name clash with a loaded campaign stops the import before any file is written.
       if(_globalData.Campaigns.Find(  x => x.Name== _globalData.TemplateShareCampaign.Name)!=null)
        {
            _uiController.LogInGame("Already exits one campaign with that name");
            Debug.Log("Already exits one campaign with that name");
            yield break;
        }

        // Every name is checked before the first save, so one bad level name stops the import with
        // nothing written.
        if (!IsInsideTypeFolder(DataType.Campaign, _globalData.TemplateShareCampaign.Name) ||
            _globalData.TemplateShareCampaign.Levels.Any(x => !IsInsideTypeFolder(DataType.Level, x.Name)))
        {
            _uiController.LogInGame("Invalid campaign or level name in: " + path);
            Debug.Log("Invalid campaign or level name in: " + path);
            yield break;
        }

        _templateCampaignSerialized = new CampaignSerialized();

        _templateCampaignSerialized.Name = _globalData.TemplateShareCampaign.Name;

        foreach (LevelSerialized level in _globalData.TemplateShareCampaign.Levels)
        {
            // A level whose name already exists is skipped, so the local copy is kept and not
            // overwritten.
            if (_globalData.Levels.Find(x => x.Name == level.Name) == null)
            {
                _globalData.Levels.Add(level);               
                yield return SaveLevel(level);
            }
        }
          
        // The new campaign takes its level list from LevelsOrder, not from the Levels collection.
        foreach (string levelName in _globalData.TemplateShareCampaign.LevelsOrder)
        {
            _templateCampaignSerialized.AddLevelToCampaign(levelName);           
        }

        if (!_globalData.Campaigns.Contains(_templateCampaignSerialized))
        {
            _globalData.Campaigns.Add(_templateCampaignSerialized);
        }
        _uiController.LogInGame("Import campaign from: " + path);
        yield return SaveCampaign(_templateCampaignSerialized);
    }
}
