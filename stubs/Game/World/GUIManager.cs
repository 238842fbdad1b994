// Stand-in for the game's GUIManager (the HUD: canvas, stamina bar, backpack wheel, pause handling), written for PeakSuite's callers.
using System;
using System.Runtime.CompilerServices;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The game's HUD. Awake builds it: a screen-space overlay canvas holding the stamina bar (a
/// StaminaBar whose fields point at its child rects and images, and one BarAffliction segment per
/// status beside it under the bar's parent) and the backpack wheel (hidden). Each frame Update
/// runs UpdatePaused, which opens the pause menu when the local character pressed pause.
/// </summary>
public class GUIManager : MonoBehaviour
{
    public static GUIManager instance;

    public Canvas hudCanvas;
    public StaminaBar bar;
    public BackpackWheel backpackWheel;

    /// <summary>The overhead names; null until something sets them up.</summary>
    public PlayerNames playerNames;

    /// <summary>The label naming what the player looks at; its font is the game's (none here).</summary>
    public TextMeshProUGUI interactNameText;

    public bool wheelActive;

    /// <summary>True once UpdatePaused has opened the pause menu.</summary>
    public bool pauseMenuOpen;

    /// <summary>Whether an open window takes the player's input.</summary>
    public bool windowBlockingInput
    {
        get
        {
            foreach (MenuWindow window in MenuWindow.AllActiveWindows)
            {
                if (window != null && window.isOpen && window.blocksPlayerInput)
                {
                    return true;
                }
            }

            return false;
        }
    }

    private void Awake()
    {
        instance = this;

        RectTransform canvasRect = NewRect("HUDCanvas", transform, Vector2.zero, new Vector2(1920f, 1080f));
        hudCanvas = canvasRect.gameObject.AddComponent<Canvas>();
        hudCanvas.renderMode = RenderMode.ScreenSpaceOverlay;

        BuildStaminaBar(canvasRect);

        RectTransform wheelRect = NewRect("BackpackWheel", canvasRect, Vector2.zero, new Vector2(400f, 400f));
        backpackWheel = wheelRect.gameObject.AddComponent<BackpackWheel>();
        wheelRect.gameObject.SetActive(false);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Start()
    {
        // The HUD starts with no wheel and no pause menu open.
        wheelActive = false;
        pauseMenuOpen = false;
    }

    private void Update()
    {
        UpdatePaused();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void UpdatePaused()
    {
        Character local = Character.localCharacter;
        if (local != null && local.input.pauseWasPressed)
        {
            pauseMenuOpen = true;
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OpenBackpackWheel(BackpackReference backpackReference, int slotCount, BackpackSlot.BackpackType backpackType)
    {
        Character local = Character.localCharacter;
        if (wheelActive || local == null)
        {
            return;
        }

        wheelActive = true;
        local.data.usingBackpackWheel = true;
        backpackWheel.InitWheel(backpackReference, slotCount, backpackType);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void CloseBackpackWheel()
    {
        wheelActive = false;
        backpackWheel.gameObject.SetActive(false);
        if (Character.localCharacter != null)
        {
            Character.localCharacter.data.usingBackpackWheel = false;
        }
    }

    /// <summary>
    /// The bar group at the bottom left of the canvas: the bar itself (backing, full-width frame,
    /// fills, outline, glow, icons), the extra-stamina box, and the status segments.
    /// </summary>
    private void BuildStaminaBar(RectTransform canvasRect)
    {
        const float full = 600f;
        const float height = 30f;

        RectTransform group = NewRect("BarGroup", canvasRect, new Vector2(40f, 40f), new Vector2(800f, 120f));
        group.anchorMin = group.anchorMax = group.pivot = Vector2.zero;

        RectTransform barRect = NewRect("Bar", group, new Vector2(0f, 0f), new Vector2(full, height));
        bar = barRect.gameObject.AddComponent<StaminaBar>();
        bar.staminaBarOffset = 0f;
        bar.minStaminaBarWidth = 2f;
        bar.minAfflictionWidth = 20f;
        bar.defaultBackingColor = new Color(0f, 0f, 0f, 0.5f);

        bar.backing = NewImage("Backing", barRect, full, height, bar.defaultBackingColor);
        bar.fullBar = NewRect("FullBar", barRect, Vector2.zero, new Vector2(full, height));
        bar.maxStaminaBar = NewImage("MaxStamina", barRect, full, height, new Color(0.3f, 0.45f, 0.25f)).rectTransform;
        bar.staminaBar = NewImage("Stamina", barRect, full, height, new Color(0.55f, 0.85f, 0.35f)).rectTransform;
        bar.staminaGlow = NewImage("StaminaGlow", barRect, full, height, new Color(1f, 1f, 1f, 0.3f));
        bar.staminaBarOutline = NewImage("Outline", barRect, full + 14f, height + 8f, new Color(0.1f, 0.1f, 0.1f)).rectTransform;
        bar.staminaBarOutlineOverflowBar = NewImage("OverflowBar", bar.staminaBarOutline, 4f, height + 8f, Color.red).rectTransform;
        bar.staminaBarOutlineOverflowBar.gameObject.SetActive(false);
        bar.rainbowStamina = NewImage("RainbowStamina", barRect, full, height, Color.white).gameObject;
        bar.rainbowStamina.SetActive(false);
        bar.shield = NewImage("Shield", barRect, 30f, 30f, Color.white).gameObject;
        bar.shield.SetActive(false);
        bar.campfire = NewImage("Campfire", barRect, 30f, 30f, new Color(1f, 0.6f, 0.2f)).gameObject;
        bar.campfire.SetActive(false);
        RectTransform boostRect = NewRect("MoraleBoostText", barRect, new Vector2(0f, height), new Vector2(200f, 30f));
        bar.moraleBoostText = boostRect.gameObject.AddComponent<TextMeshProUGUI>();
        boostRect.gameObject.SetActive(false);

        bar.extraBar = NewRect("ExtraBar", group, new Vector2(0f, height + 10f), new Vector2(45f, 45f));
        bar.extraBarOutline = NewImage("ExtraOutline", bar.extraBar, 20f, 45f, new Color(0.1f, 0.1f, 0.1f)).rectTransform;
        bar.extraBarStamina = NewImage("ExtraStamina", bar.extraBar, 6f, 30f, new Color(0.95f, 0.85f, 0.2f)).rectTransform;
        bar.extraStaminaIcon = NewImage("ExtraStaminaIcon", bar.extraBar, 30f, 30f, Color.white);
        bar.extraStaminaGlow = NewImage("ExtraStaminaGlow", bar.extraBar, 45f, 45f, new Color(1f, 1f, 1f, 0.3f));
        bar.extraBar.gameObject.SetActive(false);

        RectTransform segments = NewRect("Afflictions", group, new Vector2(full, 0f), new Vector2(0f, height));
        Array types = Enum.GetValues(typeof(CharacterAfflictions.STATUSTYPE));
        bar.afflictions = new BarAffliction[types.Length];
        for (int i = 0; i < types.Length; i++)
        {
            var type = (CharacterAfflictions.STATUSTYPE)types.GetValue(i);
            Image fill = NewImage("Affliction_" + type, segments, 0f, height, new Color(0.6f, 0.25f, 0.25f));
            BarAffliction segment = fill.gameObject.AddComponent<BarAffliction>();
            segment.rtf = fill.rectTransform;
            segment.icon = NewImage("Icon", segment.rtf, 24f, 24f, Color.white);
            segment.afflictionType = type;
            segment.isPetrify = type == CharacterAfflictions.STATUSTYPE.Petrify;
            if (segment.isPetrify)
            {
                bar.petrifyAffliction = segment;
            }

            fill.gameObject.SetActive(false);
            bar.afflictions[i] = segment;
        }
    }

    private static RectTransform NewRect(string name, Transform parent, Vector2 position, Vector2 size)
    {
        var rect = (RectTransform)new GameObject(name, typeof(RectTransform)).transform;
        rect.SetParent(parent, false);
        rect.anchoredPosition = position;
        rect.sizeDelta = size;
        return rect;
    }

    private static Image NewImage(string name, Transform parent, float width, float height, Color color)
    {
        RectTransform rect = NewRect(name, parent, Vector2.zero, new Vector2(width, height));
        rect.anchorMin = rect.anchorMax = rect.pivot = new Vector2(0f, 0.5f);
        Image image = rect.gameObject.AddComponent<Image>();
        image.color = color;
        return image;
    }
}
