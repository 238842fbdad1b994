// Stand-in for the game's StaminaBar and BarAffliction (the HUD's stamina bar and its status segments), written for PeakSuite's callers.
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The stamina bar on the HUD. Its fields point at the bar's parts (GUIManager builds them); each
/// frame it sizes them from the observed character: the stamina and max-stamina fills, the extra
/// stamina fill and one segment per status.
/// </summary>
public class StaminaBar : MonoBehaviour
{
    public RectTransform fullBar;
    public RectTransform staminaBar;
    public RectTransform maxStaminaBar;
    public RectTransform staminaBarOutline;
    public RectTransform staminaBarOutlineOverflowBar;
    public RectTransform extraBar;
    public RectTransform extraBarOutline;
    public RectTransform extraBarStamina;
    public Image extraStaminaIcon;
    public Image staminaGlow;
    public Image extraStaminaGlow;
    public Image backing;
    public Color defaultBackingColor;
    public GameObject rainbowStamina;
    public TextMeshProUGUI moraleBoostText;
    public GameObject shield;
    public GameObject campfire;

    /// <summary>Added to a fill's width (stamina × full width).</summary>
    public float staminaBarOffset;
    public float minStaminaBarWidth;
    public float minAfflictionWidth;

    /// <summary>The status segments, one per status type.</summary>
    public BarAffliction[] afflictions;
    public BarAffliction petrifyAffliction;

    private void Update()
    {
        Character character = Character.observedCharacter;
        if (character == null)
        {
            return;
        }

        float full = fullBar.sizeDelta.x;
        SetWidth(staminaBar, Mathf.Max(0f, character.data.currentStamina * full + staminaBarOffset));
        SetWidth(maxStaminaBar, Mathf.Max(0f, character.GetMaxStamina() * full + staminaBarOffset));
        SetWidth(extraBarStamina, Mathf.Max(0f, character.data.extraStamina * full));
        extraBar.gameObject.SetActive(character.data.extraStamina > 0f);
        foreach (BarAffliction affliction in afflictions)
        {
            affliction.ChangeAffliction(this);
        }
    }

    private static void SetWidth(RectTransform rect, float width)
    {
        rect.sizeDelta = new Vector2(width, rect.sizeDelta.y);
    }
}

/// <summary>
/// One status segment of the stamina bar: shown while the observed character has that status,
/// as wide as the status's share of the full bar (at least minAfflictionWidth).
/// </summary>
public class BarAffliction : MonoBehaviour
{
    public RectTransform rtf;
    public Image icon;
    public CharacterAfflictions.STATUSTYPE afflictionType;

    /// <summary>The petrification segment reads petrifyAmount (0-100) instead of a status.</summary>
    public bool isPetrify;

    /// <summary>The status's share of the full bar, in pixels.</summary>
    public float size;

    /// <summary>The width the segment is drawn at.</summary>
    public float width;

    public void ChangeAffliction(StaminaBar bar)
    {
        Character character = Character.observedCharacter;
        float value = character == null ? 0f
            : isPetrify ? character.data.petrifyAmount / 100f
            : character.refs.afflictions.GetCurrentStatus(afflictionType);
        size = bar.fullBar.sizeDelta.x * value;
        bool shown = value > 0.01f;
        if (gameObject.activeSelf != shown)
        {
            gameObject.SetActive(shown);
        }

        if (shown)
        {
            width = Mathf.Max(size, bar.minAfflictionWidth);
            rtf.sizeDelta = new Vector2(width, rtf.sizeDelta.y);
        }
    }
}
