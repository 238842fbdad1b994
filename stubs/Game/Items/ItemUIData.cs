// Stand-in for the game's ItemUIData (an item's name, icon and storage flags), written for PeakSuite's callers.
using UnityEngine;

public class ItemUIData
{
    public string itemName;
    public Texture icon;
    public bool hideFuel;
    public bool canPocket;
    public bool canBackpack;

    public Texture GetIcon() => icon;
}
