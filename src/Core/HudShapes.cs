using UnityEngine;
using UnityEngine.UI;

namespace PeakSuite.Core;

/// <summary>
/// Rounded HUD surfaces, anti-aliased where the shape meets transparency.
///
/// Both sprites are baked once into small textures and drawn as 9-slice images, so the corners
/// stay the same at every card size.
/// </summary>
internal static class HudShapes
{
    private const int TextureSize = 64;

    /// <summary>
    /// The corner radius baked into the texture, in texture pixels. Images scale the sprite's
    /// pixels per unit so the drawn corner matches the requested radius.
    /// </summary>
    private const float BakedRadius = 20f;

    private const float RimThickness = 3f;

    private static Sprite fill;
    private static Sprite rim;

    /// <summary>
    /// Unity's null check also treats a destroyed sprite as missing, so it is baked again.
    /// </summary>
    public static Sprite Fill => fill != null ? fill : fill = Bake("PeakSuite_RoundedFill", thickness: 0f);
    public static Sprite Rim => rim != null ? rim : rim = Bake("PeakSuite_RoundedRim", RimThickness);

    public static Image AddRounded(GameObject target, Sprite sprite, Color color, float cornerRadius)
    {
        var image = target.AddComponent<Image>();
        image.raycastTarget = false;
        Apply(image, sprite, color, cornerRadius);
        return image;
    }

    public static void Apply(Image image, Sprite sprite, Color color, float cornerRadius)
    {
        image.sprite = sprite;
        image.type = Image.Type.Sliced;
        image.preserveAspect = false;
        // Example: a radius of 14 gives 20 / 14 ≈ 1.43, so the 20-pixel baked corner draws as 14
        // units when the canvas's reference pixels per unit match the sprite's 100. The radius is
        // floored at 1, so zero or a negative radius never divides by zero.
        image.pixelsPerUnitMultiplier = BakedRadius / Mathf.Max(1f, cornerRadius);
        image.color = color;
    }

    private static Sprite Bake(string name, float thickness)
    {
        var texture = new Texture2D(TextureSize, TextureSize, TextureFormat.RGBA32, mipChain: false)
        {
            name = name,
            filterMode = FilterMode.Bilinear,
            wrapMode = TextureWrapMode.Clamp,
            hideFlags = HideFlags.HideAndDontSave
        };

        var pixels = new Color32[TextureSize * TextureSize];
        // With the half-size of 31.5 used below, the box edge falls on the centres of the
        // outermost pixels, so those pixels come out at half coverage.
        float half = TextureSize / 2f;

        for (int y = 0; y < TextureSize; y++)
        {
            for (int x = 0; x < TextureSize; x++)
            {
                // Signed distance from the pixel centre to the rounded box, negative inside.
                // Coverage ramps across one pixel at the edge.
                float distance = RoundedBoxDistance(
                    y + 0.5f - half,
                    x + 0.5f - half,
                    half - 0.5f,
                    BakedRadius
                );

                // A distance of -0.5 gives full coverage, 0 gives half, and 0.5 gives none.
                float coverage = Mathf.Clamp01(0.5f - distance);

                if (thickness > 0f)
                {
                    // A second ramp facing the other way fades the inside out about thickness
                    // pixels in. At 3 pixels in (distance -3) coverage is half, which leaves a
                    // ring.
                    coverage *= Mathf.Clamp01(distance + thickness + 0.5f);
                }

                // Pixels are white and carry only coverage, so the colour comes from the Image
                // tint.
                pixels[(x * TextureSize) + y] = new Color32(255, 255, 255, (byte)Mathf.RoundToInt(coverage * 255f));
            }
        }

        texture.SetPixels32(pixels);
        // After this the CPU copy of the pixels is dropped and the texture cannot be read back.
        texture.Apply(updateMipmaps: false, makeNoLongerReadable: true);

        // The 9-slice border covers the whole baked corner plus one pixel.
        const float Border = BakedRadius + 1f;
        var sprite = Sprite.Create(
            texture,
            new Rect(0f, 0f, TextureSize, TextureSize),
            new Vector2(0.5f, 0.5f),
            pixelsPerUnit: 100f,
            extrude: 0,
            SpriteMeshType.FullRect,
            new Vector4(Border, Border, Border, Border)
        );
        sprite.name = name;
        // HideAndDontSave also keeps unused-asset cleanup from unloading the cached sprite.
        sprite.hideFlags = HideFlags.HideAndDontSave;

        return sprite;
    }

    private static float RoundedBoxDistance(float px, float py, float halfSize, float radius)
    {
        // Example: at the texture centre q is -11.5 on both axes, which gives 0 + (-11.5) - 20 =
        // -31.5.
        float qx = Mathf.Abs(px) - (halfSize - radius);
        float qy = Mathf.Abs(py) - (halfSize - radius);

        float outside = new Vector2(Mathf.Max(qx, 0f), Mathf.Max(qy, 0f)).magnitude;
        float inside = Mathf.Min(Mathf.Max(qx, qy), 0f);

        return outside + inside - radius;
    }
}
