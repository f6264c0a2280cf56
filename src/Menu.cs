using UnityEngine;

/// <summary>
/// One main menu panel and the menu it stands for.
/// </summary>
[System.Serializable]
public class Menu
{
    public GameObject MenuObject;
    public MenuType MenuType;
}
