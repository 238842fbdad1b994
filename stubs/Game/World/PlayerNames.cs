// Stand-in for the game's overhead player-name UI (the list of name labels GUIManager holds), written for PeakSuite's callers.
using TMPro;
using UnityEngine;

/// <summary>The name labels shown over players.</summary>
public class PlayerNames : MonoBehaviour
{
    public PlayerName[] playerNameText = new PlayerName[0];
}

/// <summary>One overhead name: its text and the group that fades it.</summary>
public class PlayerName : MonoBehaviour
{
    public TextMeshProUGUI text;
    public CanvasGroup group;
}
