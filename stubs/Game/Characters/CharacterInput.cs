// Stand-in for the game's CharacterInput (a scout's sampled controls), written for PeakSuite's callers.
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// The local scout's controls, sampled once a frame (by Character.Update) from the keyboard the
/// host drives: WASD move, Space jump, Left Shift sprint, E interact, Q drop/throw, R emote,
/// Escape pause, 1-4 select a slot (4 the backpack). Mouse-driven controls (use, scroll,
/// spectate) have no device here and stay false.
/// </summary>
public class CharacterInput : MonoBehaviour
{
    public Vector2 movementInput;

    public bool jumpWasPressed;
    public bool sprintWasPressed;
    public bool sprintIsPressed;
    public bool sprintToggleWasPressed;
    public bool sprintToggleIsPressed;
    public bool interactWasPressed;
    public bool interactIsPressed;
    public bool dropWasPressed;
    public bool dropIsPressed;
    public bool emoteIsPressed;
    public bool pauseWasPressed;
    public bool usePrimaryWasPressed;
    public bool usePrimaryIsPressed;
    public bool useSecondaryWasPressed;
    public bool useSecondaryIsPressed;
    public bool spectateLeftWasPressed;
    public bool spectateRightWasPressed;
    public bool selectBackpackWasPressed;
    public bool scrollBackwardWasPressed;
    public bool scrollForwardWasPressed;
    public bool scrollBackwardIsPressed;
    public bool scrollForwardIsPressed;
    public bool selectSlotForwardWasPressed;
    public bool selectSlotBackwardWasPressed;
    public bool unselectSlotWasPressed;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Sample()
    {
        Keyboard keyboard = Keyboard.current;
        movementInput = new Vector2(Axis(keyboard, Key.A, Key.D), Axis(keyboard, Key.S, Key.W));
        jumpWasPressed = keyboard[Key.Space].wasPressedThisFrame;
        sprintWasPressed = keyboard[Key.LeftShift].wasPressedThisFrame;
        sprintIsPressed = keyboard[Key.LeftShift].isPressed;
        interactWasPressed = keyboard[Key.E].wasPressedThisFrame;
        interactIsPressed = keyboard[Key.E].isPressed;
        dropWasPressed = keyboard[Key.Q].wasPressedThisFrame;
        dropIsPressed = keyboard[Key.Q].isPressed;
        emoteIsPressed = keyboard[Key.R].isPressed;
        pauseWasPressed = keyboard[Key.Escape].wasPressedThisFrame;
        selectBackpackWasPressed = keyboard[Key.Digit4].wasPressedThisFrame;
    }

    /// <summary>Whether the key of slot slotID (1 for slot 0 ... 4 for the backpack slot 3) went down this frame.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool SelectSlotWasPressed(int slotID)
    {
        return slotID >= 0 && slotID <= 8 && Keyboard.current[Key.Digit1 + slotID].wasPressedThisFrame;
    }

    private static float Axis(Keyboard keyboard, Key negative, Key positive)
    {
        return (keyboard[positive].isPressed ? 1f : 0f) - (keyboard[negative].isPressed ? 1f : 0f);
    }
}
