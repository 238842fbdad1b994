using UnityEngine;
using UnityEngine.UI;

namespace PeakSuite.Core {
/// <summary>
/// Rounded rectangles are one shared texture scaled with 9 slicing.
/// </summary>
internal static class HudShapes {
	const int TextureSize = 64;
	const float BakedRadius = 20f;
	const float RimThickness = 3f;
	static Sprite fill, rim;

	/// <summary>
	/// Each sprite is baked once and cached. It is baked again if the sprite was destroyed.
	/// </summary>
	public static Sprite Fill => fill != null ? fill : fill = Bake("PeakSuite_RoundedFill", 0f);
	public static Sprite Rim => rim != null ? rim : rim = Bake("PeakSuite_RoundedRim", RimThickness);

	public static Image AddRounded(GameObject target, Sprite sprite, Color color, float cornerRadius) {
		var image = target.AddComponent<Image>();
		image.raycastTarget = false;
		Apply(image, sprite, color, cornerRadius);
		return image;
	}

	public static void Apply(Image image, Sprite sprite, Color color, float cornerRadius) {
		image.sprite = sprite;
		image.type = Image.Type.Sliced;
		image.preserveAspect = false;
		// The texture's corners have a radius of 20 px. A larger multiplier shrinks the slices, so
		// a cornerRadius of 14 gives 20/14 ≈ 1.43. Max(1) avoids dividing by zero.
		image.pixelsPerUnitMultiplier = BakedRadius / Mathf.Max(1f, cornerRadius);
		image.color = color;
	}

	static Sprite Bake(string name, float thickness) {
		var texture = new Texture2D(TextureSize, TextureSize, TextureFormat.RGBA32, false) {
			name = name,
			filterMode = FilterMode.Bilinear,
			wrapMode = TextureWrapMode.Clamp,
			hideFlags = HideFlags.HideAndDontSave
		};
		var pixels = new Color32[TextureSize * TextureSize];
		float center = TextureSize / 2f;
		for (int y = 0; y < TextureSize; y++) {
			for (int x = 0; x < TextureSize; x++) {
				// This is the signed distance from the pixel center to a box of half size 31.5
				// with rounded corners. It is negative inside.
				float distance = RoundedBoxDistance(x + 0.5f - center, y + 0.5f - center, center - 0.5f, BakedRadius);
				// Alpha is 1 inside the shape and fades over about one pixel at the edge.
				float alpha = Mathf.Clamp01(0.5f - distance);
				if (thickness > 0f)
					alpha *= Mathf.Clamp01(distance + thickness + 0.5f);
				pixels[y * TextureSize + x] = new Color32(255, 255, 255, (byte) Mathf.RoundToInt(alpha * 255f));
			}
		}
		texture.SetPixels32(pixels);
		// The CPU copy is dropped, so the texture cannot be read or edited afterwards.
		texture.Apply(false, true);

		// A border of 21 covers the 20 px radius plus the antialiased edge, so corners are never
		// stretched.
		float border = 21f;
		var sprite = Sprite.Create(texture, new Rect(0, 0, TextureSize, TextureSize), new Vector2(0.5f, 0.5f), 100f, 0, SpriteMeshType.FullRect, new Vector4(border, border, border, border));
		sprite.name = name;
		sprite.hideFlags = HideFlags.HideAndDontSave;
		return sprite;
	}

	static float RoundedBoxDistance(float px, float py, float halfSize, float radius) {
		float qx = Mathf.Abs(px) - (halfSize - radius), qy = Mathf.Abs(py) - (halfSize - radius);
		float outside = new Vector2(Mathf.Max(qx, 0f), Mathf.Max(qy, 0f)).magnitude;
		float inside = Mathf.Min(Mathf.Max(qx, qy), 0f);
		return outside + inside - radius;
	}
}
}
