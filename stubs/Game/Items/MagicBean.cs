// Stand-in for the game's MagicBean item part and its vine prefab (MagicBeanVine), written for PeakSuite's callers.
using UnityEngine;

/// <summary>
/// A bean that, thrown onto terrain, plants itself after timeToPlant seconds and grows plantPrefab along
/// averageNormal (snapped straight up within snapToVerticalAngle of up).
/// </summary>
public class MagicBean : MonoBehaviour
{
    public MagicBeanVine plantPrefab;
    public float timeToPlant;
    public float snapToVerticalAngle;
    public bool isPlanted;
    public Vector3 averageNormal = Vector3.up;

    public Item item => GetComponentInParent<Item>();
}

/// <summary>The climbable vine a bean grows, at most maxLength long.</summary>
public class MagicBeanVine : MonoBehaviour
{
    public float maxLength;
}
