using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace PeakSuite.Core;

/// <summary>
/// Picks a dark or light text color for a bar from the luminance of its
/// sampled fill. Each key is sampled once per session and cached.
/// </summary>
internal static class BarTextColor
{
    public const string StaminaKey = "Stamina";
    public const string ExtraKey = "ExtraStamina";

    /// <summary>
    /// At luminance 0.179, contrast is the same against black and white: (0.179+0.05)/0.05 ≈
    /// 1.05/(0.179+0.05) ≈ 4.58. Mid-grey 0.5 linearizes to about 0.214, so it gets dark text.
    /// </summary>
    private const float LuminanceSplit = 0.179f;

    private static readonly Color DarkText = new(0.08f, 0.08f, 0.08f);
    private static readonly Color LightText = Color.white;
    private static readonly Dictionary<string, Color> Cache = new();
    private static readonly List<string> Samples = new();
    private static bool hasLogged;

    /// <summary>
    /// <paramref name="part"/> is the rect whose fill is sampled, and
    /// <paramref name="exclude"/> is an image of our own that must not be taken
    /// for the fill. Falls back to light text when nothing can be read.
    /// </summary>
    public static Color For(string key, RectTransform part, Image exclude = null)
    {
        // A cached key is never sampled again.
        if (Cache.TryGetValue(key, out Color cached))
        {
            return HudStyle.WithOpacity(cached);
        }

        Image source = part != null ? FillImage(part, exclude) : null;
        Color chosen = LightText;
        if (source != null && TryAverage(source, out Color average))
        {
            chosen = Luminance(average) > LuminanceSplit ? DarkText : LightText;
            Samples.Add($"{key} #{ColorUtility.ToHtmlStringRGB(average)}{(chosen == DarkText ? " dark" : " light")}");
        }
        else
        {
            Samples.Add($"{key} unread");
        }
        // The light fallback is cached too, so a failed read is not retried this session.
        Cache[key] = chosen;
        return HudStyle.WithOpacity(chosen);
    }

    /// <summary>
    /// Logs all samples taken so far, once per session.
    /// </summary>
    public static void LogOnce()
    {
        if (hasLogged || Samples.Count == 0)
        {
            return;
        }
        hasLogged = true;
        Plugin.Log.LogInfo($"[BarTextColor] {string.Join(", ", Samples)}");
    }

    /// <summary>
    /// The part's own image, or else the largest child image that is neither the
    /// exclude nor one of ours (everything we build is <c>PeakSuite_</c> prefixed).
    /// </summary>
    private static Image FillImage(RectTransform part, Image exclude)
    {
        // The part's own image wins over children, however small it is.
        if (part.TryGetComponent(out Image own) && own != exclude)
        {
            return own;
        }
        Image biggest = null;
        float biggestArea = 0f;
        foreach (Image candidate in part.GetComponentsInChildren<Image>(true))
        {
            if (candidate == exclude || candidate.name.StartsWith("PeakSuite_", StringComparison.Ordinal))
            {
                continue;
            }
            Vector2 size = candidate.rectTransform.rect.size;
            // Abs because a rect's size can be negative.
            float area = Mathf.Abs(size.x * size.y);
            if (area > biggestArea)
            {
                biggest = candidate;
                biggestArea = area;
            }
        }
        return biggest;
    }

    /// <summary>
    /// Blits the sprite's texture into a temporary RGBA render texture so any
    /// texture format reads the same way, copies the sprite's region into a
    /// temporary texture, and averages it tinted by the image color.
    /// </summary>
    private static bool TryAverage(Image image, out Color average)
    {
        average = image.color;
        Sprite sprite = image.sprite;
        if (sprite == null || sprite.texture == null)
        {
            // Returns true with the tint alone as the average.
            return true;   // plain Image: its tint is the fill
        }
        Texture2D source = sprite.texture;
        Rect region;
        try
        {
            // textureRect can throw for some packed sprites.
            region = sprite.textureRect;
        }
        catch (Exception)
        {
            region = sprite.rect;
        }
        // Kept between 1 pixel and the texture's own size, so ReadPixels stays inside the buffer.
        int width = Mathf.Clamp(Mathf.FloorToInt(region.width), 1, source.width);
        int height = Mathf.Clamp(Mathf.FloorToInt(region.height), 1, source.height);
        RenderTexture buffer = RenderTexture.GetTemporary(source.width, source.height, 0, RenderTextureFormat.ARGB32, RenderTextureReadWrite.sRGB);
        // Restored in finally, so the previously active target comes back even after a throw.
        RenderTexture previous = RenderTexture.active;
        Texture2D flat = null;
        try
        {
            Graphics.Blit(source, buffer);
            RenderTexture.active = buffer;
            flat = new Texture2D(width, height, TextureFormat.RGBA32, false);
            // ReadPixels reads from the active render texture, which is why buffer is made active
            // first.
            flat.ReadPixels(new Rect(Mathf.Floor(region.x), Mathf.Floor(region.y), width, height), 0, 0, false);
            if (!TryWeightedAverage(flat.GetPixels32(), out Color flatAverage))
            {
                return false;
            }
            // A component-wise multiply by the image tint. Luminance ignores the alpha.
            average = flatAverage * image.color;
            return true;
        }
        catch (Exception ex)
        {
            Plugin.Log.LogWarning($"[BarTextColor] could not read {image.name}: {ex.Message}");
            return false;
        }
        finally
        {
            RenderTexture.active = previous;
            RenderTexture.ReleaseTemporary(buffer);
            if (flat != null)
            {
                // Destroy is deferred to the end of the frame.
                UnityEngine.Object.Destroy(flat);
            }
        }
    }

    /// <summary>
    /// Alpha-weighted average, summed in double. A bare Color32 is raw bytes,
    /// so normalize first.
    /// </summary>
    private static bool TryWeightedAverage(Color32[] pixels, out Color average)
    {
        double red = 0;
        double green = 0;
        double blue = 0;
        double weight = 0;
        foreach (Color32 pixel in pixels)
        {
            double alpha = pixel.a / 255d;
            red += (pixel.r / 255d) * alpha;
            green += (pixel.g / 255d) * alpha;
            blue += (pixel.b / 255d) * alpha;
            weight += alpha;
        }
        // Mostly transparent region: no fill to measure.
        if (weight < 1d)
        {
            average = Color.white;
            return false;
        }
        average = new Color((float)(red / weight), (float)(green / weight), (float)(blue / weight), 1f);
        return true;
    }

    /// <summary>
    /// WCAG relative luminance, linearizing each channel first.
    /// </summary>
    private static float Luminance(Color color) =>
        0.2126f * Linear(color.r) + 0.7152f * Linear(color.g) + 0.0722f * Linear(color.b);

    private static float Linear(float channel) =>
        channel <= 0.04045f ? channel / 12.92f : Mathf.Pow((channel + 0.055f) / 1.055f, 2.4f);
}
