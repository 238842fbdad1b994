using System;
using System.Collections.Generic;
using PeakSuite.Core;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;

namespace PeakSuite.Features.ThrowPreview;

/// <summary>
/// A line drawn in world space by a <see cref="LineRenderer"/>, for the ring where a throw
/// comes to rest and the vine a magic bean would grow.
/// <para>
/// Where the <c>Hidden/Internal-Colored</c> shader is available, the line is drawn twice:
/// the front pass where it is in view, and a second pass, at <see cref="HiddenAlpha"/>, where
/// terrain stands in front of it, so the hidden stretch shows faded.
/// </para>
/// <para>
/// With a fade-in, the line's colors are a <see cref="Gradient"/> whose alpha rises from
/// nothing at the start to the chosen opacity, so a new marker reads as growing.
/// </para>
/// </summary>
internal sealed class WorldLine
{
    /// <summary>
    /// The faded pass draws at this fraction of the front's alpha, e.g. 0.3 of a 0.8 color is 0.24.
    /// </summary>
    private const float HiddenAlpha = 0.3f;

    private static Material? frontMaterial;
    private static Material? behindMaterial;
    private static bool hasLookedForShader;

    private readonly GameObject host;
    private readonly LineRenderer front;
    private readonly LineRenderer? behind;

    /// <summary>How much of the line fades in, at the start: 0 for none.</summary>
    private readonly float fadeIn;

    private readonly Gradient gradient = new();

    /// <summary>
    /// Grows to the next power of two when needed, e.g. 70 points give 128, and never shrinks.
    /// </summary>
    private Vector3[] buffer = new Vector3[64];

    /// <summary>The color currently applied, so a steady preview does not rewrite the gradient every frame.</summary>
    private Color shownColor = Color.clear;

    private WorldLine(string name, float width, bool isLoop, float fadeIn, AnimationCurve? widthCurve)
    {
        this.fadeIn = fadeIn;

        host = new GameObject(name);

        // Create only calls this constructor after FindMaterials has set frontMaterial.
        front = AddLine(host, frontMaterial!, width, isLoop, widthCurve);

        if (behindMaterial != null)
        {
            var behindHost = new GameObject(name + "_Behind");
            behindHost.transform.SetParent(host.transform, false);
            behind = AddLine(behindHost, behindMaterial, width, isLoop, widthCurve);
        }

        // Starts hidden; Show turns it on once it has at least two points.
        host.SetActive(false);
    }

    /// <summary>
    /// <paramref name="fadeIn"/> brightens the line from its start over that fraction of its
    /// length. <paramref name="widthCurve"/> tapers the width along the length, 0 at the
    /// start to 1 at the end.
    /// </summary>
    public static WorldLine? Create(string name, float width, bool isLoop = false,
        float fadeIn = 0f, AnimationCurve? widthCurve = null)
    {
        FindMaterials();

        // Null when no usable shader was found, so callers must handle a missing line.
        return frontMaterial == null ? null
            : new WorldLine(name, width, isLoop, fadeIn, widthCurve);
    }

    /// <summary>
    /// A circle lying on the plane through <paramref name="center"/> whose normal is
    /// <paramref name="normal"/> — the ground ring where a throw comes to rest.
    /// <paramref name="points"/> says how many segments it has, so a closing point would be
    /// a seam drawn over itself.
    /// </summary>
    public static void Circle(Vector3 center, Vector3 normal, float radius, Vector3[] points)
    {
        // The helper axis is switched when the normal is near vertical, since a cross product with
        // a parallel vector is zero.
        var side = Vector3.Cross(normal, Mathf.Abs(normal.y) < 0.99f ? Vector3.up : Vector3.right).normalized;
        var up = Vector3.Cross(normal, side);

        for (int i = 0; i < points.Length; i++)
        {
            // Evenly spaced angles that stop short of 2π, e.g. 32 points step about 0.196 radians.
            float t = i * (Mathf.PI * 2f / points.Length);
            points[i] = center + (side * Mathf.Cos(t) + up * Mathf.Sin(t)) * radius;
        }
    }

    public void Show(List<Vector3> points, Color color)
    {
        // The buffer is only reallocated when too small, so steady previews allocate nothing.
        if (buffer.Length < points.Count)
        {
            buffer = new Vector3[Mathf.NextPowerOfTwo(points.Count)];
        }

        points.CopyTo(buffer);
        Show(buffer, points.Count, color);
    }

    /// <summary>
    /// Shows the first <paramref name="count"/> of an already-filled array, for a shape
    /// whose size never changes and so does not need to be copied first.
    /// </summary>
    public void Show(Vector3[] points, int count, Color color)
    {
        // A line needs two points; fewer hides it rather than drawing nothing visible.
        if (count < 2)
        {
            Hide();
            return;
        }

        // Opacity from the shared HUD style is applied before the color is compared and set.
        SetColor(HudStyle.WithOpacity(color));

        front.positionCount = count;
        front.SetPositions(points);

        if (behind != null)
        {
            behind.positionCount = count;
            behind.SetPositions(points);
        }

        if (!host.activeSelf)
        {
            host.SetActive(true);
        }
    }

    public void Hide()
    {
        if (host != null && host.activeSelf)
        {
            host.SetActive(false);
        }
    }

    public void Destroy()
    {
        if (host != null)
        {
            UnityEngine.Object.Destroy(host);
        }
    }

    /// <summary>
    /// Both passes share one color, so a hidden stretch reads as the same path merely faded —
    /// not a second color. The pass that shows through terrain is dimmed by its material,
    /// <see cref="HiddenAlpha"/> of what the front is.
    /// </summary>
    private void SetColor(Color color)
    {
        // Color equality skips rebuilding the gradient while the preview's color holds steady.
        if (color == shownColor)
        {
            return;
        }

        shownColor = color;

        if (fadeIn <= 0f)
        {
            // Without fade-in a flat color is enough and no gradient is built.
            front.startColor = front.endColor = color;

            if (behind != null)
            {
                behind.startColor = behind.endColor = color;
            }

            return;
        }

        // Alpha is 0 at the start and reaches full at fadeIn, e.g. fadeIn 0.2 fades over the first
        // fifth of the line.
        gradient.SetKeys(
            [new GradientColorKey(color, 0f), new GradientColorKey(color, 1f)],
            [
                new GradientAlphaKey(0f, 0f),
                new GradientAlphaKey(color.a, fadeIn),
                new GradientAlphaKey(color.a, 1f)
            ]
        );

        front.colorGradient = gradient;

        if (behind != null)
        {
            behind.colorGradient = gradient;
        }
    }

    private static LineRenderer AddLine(GameObject target, Material material, float width,
        bool isLoop, AnimationCurve? widthCurve)
    {
        var line = target.AddComponent<LineRenderer>();
        line.sharedMaterial = material;
        line.useWorldSpace = true;
        line.loop = isLoop;
        line.widthMultiplier = width;

        if (widthCurve != null)
        {
            line.widthCurve = widthCurve;
        }

        line.numCapVertices = 3;
        line.numCornerVertices = 2;
        // View alignment keeps the flat ribbon facing the camera from any angle.
        line.alignment = LineAlignment.View;

        line.shadowCastingMode = ShadowCastingMode.Off;
        line.receiveShadows = false;
        line.lightProbeUsage = LightProbeUsage.Off;
        line.reflectionProbeUsage = ReflectionProbeUsage.Off;
        line.allowOcclusionWhenDynamic = false;

        // No points until Show, so an enabled renderer draws nothing meanwhile.
        line.positionCount = 0;

        return line;
    }

    /// <summary>
    /// Looks for the line shader once. With <c>Hidden/Internal-Colored</c> there are two
    /// materials: the front one tested with <see cref="CompareFunction.LessEqual"/>, and one
    /// tested with <see cref="CompareFunction.Greater"/> that draws only where terrain is in
    /// front, at <see cref="HiddenAlpha"/>. Without it, <c>Sprites/Default</c> draws the
    /// front alone; with neither, nothing is drawn.
    /// </summary>
    private static void FindMaterials()
    {
        if (hasLookedForShader)
        {
            return;
        }

        // Set before searching, so a failed search is not repeated on every Create.
        hasLookedForShader = true;

        var internalColored = Shader.Find("Hidden/Internal-Colored");

        if (internalColored != null)
        {
            // LessEqual draws the part in view; Greater draws only where something is in front.
            frontMaterial = ColoredMaterial(internalColored, CompareFunction.LessEqual, 1f);
            behindMaterial = ColoredMaterial(internalColored, CompareFunction.Greater, HiddenAlpha);
            return;
        }

        // One material then, and visibly partial: the path cannot shine through terrain here.
        var sprites = Shader.Find("Sprites/Default");

        if (sprites != null)
        {
            var material = new Material(sprites)
            {
                hideFlags = HideFlags.HideAndDontSave
            };

            // The sprite material has no depth test to flip, so there is no behind pass.
            frontMaterial = material;
            Plugin.Log.LogWarning("[ThrowPreview] Hidden/Internal-Colored not in this build; paths behind terrain are not drawn.");
            return;
        }

        Plugin.Log.LogError("[ThrowPreview] No line shader (Hidden/Internal-Colored, Sprites/Default) in this build; nothing is drawn.");
    }

    /// <summary>
    /// Unlit, alpha-blended and no depth writes. <c>_SrcBlend</c>/<c>_DstBlend</c> hold
    /// Unity's <see cref="BlendMode"/> values, <c>_Cull</c> its <see cref="CullMode"/>;
    /// <c>_ZTest</c> holds the <see cref="CompareFunction"/>.
    /// </summary>
    private static Material ColoredMaterial(Shader shader, CompareFunction depthTest, float alpha)
    {
        var material = new Material(shader)
        {
            name = $"PeakSuite Line {depthTest}",
            hideFlags = HideFlags.HideAndDontSave,
            renderQueue = (int)RenderQueue.Transparent + 50
        };

        material.SetInt(SrcBlendId, (int)BlendMode.SrcAlpha);
        material.SetInt(DstBlendId, (int)BlendMode.OneMinusSrcAlpha);
        material.SetInt(CullId, (int)CullMode.Off);
        // No depth writes, so the line does not hide the behind pass or other transparents.
        material.SetInt(ZWriteId, 0);
        material.SetInt(ZTestId, (int)depthTest);
        // The material color scales the vertex colors, which is how the behind pass fades.
        material.SetColor(ColorId, new Color(1f, 1f, 1f, alpha));

        return material;
    }

    private static readonly int SrcBlendId = Shader.PropertyToID("_SrcBlend");
    private static readonly int DstBlendId = Shader.PropertyToID("_DstBlend");
    private static readonly int CullId = Shader.PropertyToID("_Cull");
    private static readonly int ZWriteId = Shader.PropertyToID("_ZWrite");
    private static readonly int ZTestId = Shader.PropertyToID("_ZTest");
    private static readonly int ColorId = Shader.PropertyToID("_Color");
}

/// <summary>
/// A label attached to a world point, written a fixed screen distance above it.
/// </summary>
internal sealed class WorldLabel
{
    private const float FontSize = 18f;

    /// <summary>
    /// The label sits 26 pixels above the point on the overlay.
    /// </summary>
    private static readonly Vector2 Offset = new(0f, 26f);

    private readonly RectTransform root;
    private readonly TextMeshProUGUI label;

    public WorldLabel(RectTransform hudRoot, string name)
    {
        root = hudRoot;

        label = HudStyle.CreateLabel(name, hudRoot, FontSize);

        // Centered anchors make the anchored position an offset from the canvas center.
        label.rectTransform.anchorMin = label.rectTransform.anchorMax = new Vector2(0.5f, 0.5f);
        label.gameObject.SetActive(false);
    }

    /// <summary>
    /// Written centered just above the point it is given; hidden when that point cannot be
    /// placed on the overlay.
    /// </summary>
    public void Show(string text, Color color, Vector3 world, Camera camera)
    {
        // Hidden when the point cannot be mapped onto the overlay, rather than drawn in a wrong
        // place.
        if (!HudRoot.TryScreenToLocal(root, camera.WorldToScreenPoint(world), out var position))
        {
            Hide();
            return;
        }

        HudStyle.SetText(label, text);
        label.color = HudStyle.WithOpacity(color);
        label.rectTransform.anchoredPosition = position + Offset;

        if (!label.gameObject.activeSelf)
        {
            label.gameObject.SetActive(true);
        }
    }

    public void Hide()
    {
        // The Unity null check also covers a label already destroyed with its HUD.
        if (label != null && label.gameObject.activeSelf)
        {
            label.gameObject.SetActive(false);
        }
    }

    public void Destroy()
    {
        if (label != null)
        {
            UnityEngine.Object.Destroy(label.gameObject);
        }
    }
}

/// <summary>
/// The ring where a throw comes to rest, in world space. The part behind terrain is drawn
/// faded — <c>WorldLine</c> says how.
/// </summary>
internal sealed class LandingMarker
{
    private const float Radius = 0.3f;

    private const float Width = 0.03f;

    /// <summary>
    /// Lifted along the surface normal rather than chasing the slope with a fixed world-up
    /// offset, so a steep face is not buried in it.
    /// </summary>
    private const float SurfaceLift = 0.04f;

    /// <summary>
    /// A closing point is never added; the loop flag closes the ring.
    /// </summary>
    private const int Segments = 32;

    private readonly WorldLine ring;

    private readonly WorldLabel note;

    private readonly Vector3[] points = new Vector3[Segments];

    private LandingMarker(WorldLine ring, WorldLabel note)
    {
        this.ring = ring;
        this.note = note;
    }

    public static LandingMarker? Create(RectTransform hudRoot)
    {
        var ring = WorldLine.Create("PeakSuite_ThrowLanding", Width, isLoop: true);

        return ring == null ? null
            : new LandingMarker(ring, new WorldLabel(hudRoot, "PeakSuite_ThrowLandingNote"));
    }

    public void Show(in ThrowImpact impact, Color color, string? text, Camera camera)
    {
        // Lifted clear of the ground so the ring does not sink into a slope.
        WorldLine.Circle(impact.Point + impact.Normal * SurfaceLift, impact.Normal, Radius, points);
        ring.Show(points, Segments, color);

        if (text == null)
        {
            note.Hide();
            return;
        }

        // Placed at the true impact point, not at the lifted ring.
        note.Show(text, color, impact.Point, camera);
    }

    public void Hide()
    {
        ring.Hide();
        note.Hide();
    }

    public void Destroy()
    {
        ring.Destroy();
        note.Destroy();
    }
}

/// <summary>
/// The vine a magic bean is about to grow: a <see cref="WorldLine"/> stem along the vine and
/// a ring at its tip, in the good text color when the vine can be walked and the bad one
/// when it has to be climbed.
/// </summary>
internal sealed class VineMarker
{
    private const float StemWidth = 0.1f;

    private const float TipRadius = 0.35f;

    private const float TipWidth = 0.03f;

    private const int TipSegments = 24;

    private readonly WorldLine stem;

    private readonly WorldLine tip;

    private readonly WorldLabel label;

    private readonly Vector3[] tipPoints = new Vector3[TipSegments];

    private readonly Vector3[] stemPoints = new Vector3[2];

    private VineMarker(WorldLine stem, WorldLine tip, WorldLabel label)
    {
        this.stem = stem;
        this.tip = tip;
        this.label = label;
    }

    public static VineMarker? Create(RectTransform hudRoot)
    {
        var stem = WorldLine.Create("PeakSuite_VineStem", StemWidth);
        var tip = WorldLine.Create("PeakSuite_VineTip", TipWidth, true);

        // Both lines or neither: a half-made marker is torn down and nothing is shown.
        if (stem == null || tip == null)
        {
            stem?.Destroy();
            tip?.Destroy();
            return null;
        }

        return new VineMarker(stem, tip, new WorldLabel(hudRoot, "PeakSuite_VineLabel"));
    }

    public void Show(in VinePrediction vine, Camera camera)
    {
        var color = vine.IsWalkable ? HudStyle.GoodText : HudStyle.BadText;

        // The stem is a straight segment from start to end; the vine's shape is not followed.
        stemPoints[0] = vine.Start;
        stemPoints[1] = vine.End;
        stem.Show(stemPoints, stemPoints.Length, color);

        // A ring at the tip, facing along the vine.
        WorldLine.Circle(vine.End, vine.Direction, TipRadius, tipPoints);
        tip.Show(tipPoints, TipSegments, color);

        // Placed at the vine's end, above the tip ring.
        label.Show(ThrowPreviewText.Vine(vine.Length, vine.IsWalkable), color, vine.End, camera);
    }

    public void Hide()
    {
        stem.Hide();
        tip.Hide();
        label.Hide();
    }

    public void Destroy()
    {
        stem.Destroy();
        tip.Destroy();
        label.Destroy();
    }
}

internal static class ThrowPreviewText
{
    public static string NoSprout => GameLanguage.Pick("不會在這裡發芽", "won't sprout here");

    public static string Vine(float lengthUnits, bool isWalkable)
    {
        var length = HudFormat.Meters(HudFormat.WorldToMeters(lengthUnits));
        var separator = " " + HudStyle.Glyph('·', "|") + " ";

        return GameLanguage.Pick(
            "藤蔓 " + length + separator + (isWalkable ? "走得上去" : "要用爬的"),
            "Vine " + length + separator + (isWalkable ? "walkable" : "climb it"));
    }
}
