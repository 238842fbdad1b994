// Stand-in for the game's IInteractible and IInteractibleConstant (things a scout interacts with), written for PeakSuite's callers.

/// <summary>Something a scout can interact with by pressing interact while hovering it.</summary>
public interface IInteractible
{
    bool IsInteractible(Character interactor);

    void Interact(Character interactor);
}

/// <summary>An interactible that may also be held: holding interact GetInteractTime seconds finishes a cast.</summary>
public interface IInteractibleConstant : IInteractible
{
    bool IsConstantlyInteractable(Character interactor);

    float GetInteractTime(Character interactor);

    void Interact_CastFinished(Character interactor);
}
