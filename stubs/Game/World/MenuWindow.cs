// Stand-in for the game's MenuWindow (a UI window that can block player input), written for PeakSuite's callers.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// A window of the game's UI. Open() shows its panel and calls OnOpen; Close() does the reverse.
/// Every open window is listed in AllActiveWindows, which GUIManager reads to know whether a window
/// blocks the player's input.
/// </summary>
public class MenuWindow : MonoBehaviour
{
    /// <summary>The windows open right now, in the order they were opened.</summary>
    public static readonly List<MenuWindow> AllActiveWindows = new List<MenuWindow>();

    public bool isOpen { get; private set; }

    public virtual bool openOnStart => false;

    public virtual bool selectOnOpen => false;

    /// <summary>Closes the window when the pause button is pressed while it is open.</summary>
    public virtual bool closeOnPause => true;

    /// <summary>Closes the window when the UI cancel key (Escape) is pressed while it is open.</summary>
    public virtual bool closeOnUICancel => true;

    public virtual bool blocksPlayerInput => true;

    public virtual bool showCursorWhileOpen => true;

    /// <summary>The object shown while the window is open.</summary>
    public virtual GameObject panel => gameObject;

    protected virtual void Start()
    {
        if (openOnStart)
        {
            Open();
        }
    }

    public void Open()
    {
        if (isOpen)
        {
            return;
        }

        isOpen = true;
        AllActiveWindows.Add(this);
        if (panel != null)
        {
            panel.SetActive(true);
        }

        OnOpen();
    }

    public void Close()
    {
        if (!isOpen)
        {
            return;
        }

        isOpen = false;
        AllActiveWindows.Remove(this);
        if (panel != null)
        {
            panel.SetActive(false);
        }

        OnClose();
    }

    public virtual void OnOpen()
    {
    }

    public virtual void OnClose()
    {
    }

    public virtual void Update()
    {
        if (!isOpen)
        {
            return;
        }

        Character local = Character.localCharacter;
        bool pause = closeOnPause && local != null && local.input.pauseWasPressed;
        bool cancel = closeOnUICancel && Keyboard.current != null && Keyboard.current.escapeKey.wasPressedThisFrame;
        if (pause || cancel)
        {
            Close();
        }
    }
}
