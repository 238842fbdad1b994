// Stand-in for the game's MagicBean item part and its vine prefab (MagicBeanVine), written for PeakSuite's callers.
using UnityEngine;

/// <summary>
/// A bean that, thrown onto terrain, plants itself after timeToPlant seconds: isPlanted, its body kinematic,
/// and averageNormal (the contact normal, snapped straight up within snapToVerticalAngle of up) the way
/// plantPrefab would grow. The vine object itself is not grown here.
/// </summary>
public class MagicBean : MonoBehaviour
{
    public MagicBeanVine plantPrefab;
    public float timeToPlant;
    public float snapToVerticalAngle;
    public bool isPlanted;
    public Vector3 averageNormal = Vector3.up;

    public Item item => GetComponentInParent<Item>();

    private bool planting;
    private float plantAt;
    private Vector3 contactNormal;

    /// <summary>A bean that lands on the TerrainMap layers starts to plant there.</summary>
    public void OnCollisionEnter(Collision collision)
    {
        if (isPlanted || planting || collision.contactCount == 0 || collision.gameObject == null
            || !HelperFunctions.IsLayerInLayerMask(HelperFunctions.LayerType.TerrainMap, collision.gameObject.layer))
            return;

        planting = true;
        plantAt = Time.time + timeToPlant;
        contactNormal = collision.GetContact(0).normal;
    }

    /// <summary>timeToPlant seconds after landing the bean is planted: held in place, its normal settled.</summary>
    private void Update()
    {
        if (!planting || isPlanted || Time.time < plantAt) return;

        isPlanted = true;
        averageNormal = Vector3.Angle(contactNormal, Vector3.up) < snapToVerticalAngle ? Vector3.up : contactNormal;
        Item owner = item;
        if (owner != null && owner.rig != null) owner.rig.isKinematic = true;
    }
}

/// <summary>The climbable vine a bean grows, at most maxLength long.</summary>
public class MagicBeanVine : MonoBehaviour
{
    public float maxLength;
}
