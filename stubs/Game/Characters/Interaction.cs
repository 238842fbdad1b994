// Stand-in for the game's Interaction (the local scout's interaction each frame), written for PeakSuite's callers.
using UnityEngine;

/// <summary>
/// The local scout's interaction. The host sets currentHovered (what the crosshair rests on).
/// Each frame, pressing interact on an interactible hovered target calls its Interact; if it is
/// constantly interactable, holding interact for its GetInteractTime seconds then calls
/// Interact_CastFinished. Releasing, or hovering something else, cancels the hold.
/// </summary>
public class Interaction : MonoBehaviour
{
    public static Interaction instance;

    public IInteractible currentHovered;

    private IInteractibleConstant casting;
    private float castTime;

    private void Awake()
    {
        instance = this;
    }

    private void OnDestroy()
    {
        if (ReferenceEquals(instance, this)) instance = null;
    }

    private void Update()
    {
        Character interactor = Character.localCharacter;
        if (currentHovered is Object hovered && hovered == null) currentHovered = null;
        if (interactor == null) return;

        if (casting != null)
        {
            if (!interactor.input.interactIsPressed || !ReferenceEquals(casting, currentHovered))
            {
                casting = null;
                return;
            }

            castTime += Time.deltaTime;
            if (castTime >= casting.GetInteractTime(interactor))
            {
                IInteractibleConstant finished = casting;
                casting = null;
                finished.Interact_CastFinished(interactor);
            }
            return;
        }

        if (interactor.input.interactWasPressed && currentHovered != null && currentHovered.IsInteractible(interactor))
        {
            IInteractible target = currentHovered;
            target.Interact(interactor);
            if (target is IInteractibleConstant constant && constant.IsConstantlyInteractable(interactor))
            {
                casting = constant;
                castTime = 0f;
            }
        }
    }
}
