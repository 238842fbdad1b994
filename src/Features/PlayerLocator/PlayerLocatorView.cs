/*
 * Draws floating labels with a name and a distance over other players, and over zombies within a
 * set range, while the show key is active. Each Update first prunes the labels of destroyed
 * characters, then refreshes a map from dead characters to their bodies at most once a second. It
 * then places zombies, then teammates, and hides every label that was not placed this frame.
 * Labels are cached per character and reused between frames, and they are parented to the HUD root
 * passed to Initialize, which must run before the first Update. The placed and
 * labelledTurnedActors sets hold only the current frame's results.
 */
using System.Collections.Generic;
using PeakSuite.Core;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Controls;
using UnityEngine.UI;

namespace PeakSuite.Features.PlayerLocator
{
    internal sealed partial class PlayerLocatorView : MonoBehaviour
    {
        /// <summary>
        /// Multiplied by TextScale only when a label is created, so changing the scale later leaves
        /// existing labels at their old size.
        /// </summary>
        private const float FontSize = 26f;

        // About chest/head height, so a marker floats over the actor and
        // never covers the face of what it points at.
        private const float HeadOffsetUnits = 1.1f;
        private const float BodyScanSeconds = 1f;

        // One marker per character, created once and reused. Markers of
        // destroyed characters are removed at the start of each update.
        private readonly Dictionary<Character, Marker> markers = new();
        /// <summary>
        /// Maps a dead character to the hip of its body. The map is rebuilt from scratch on each
        /// scan, so bodies that have gone drop out.
        /// </summary>
        private readonly Dictionary<Character, Transform> bodies = new();
        /// <summary>
        /// Characters drawn this frame; HideUnplaced hides the markers of everyone else.
        /// </summary>
        private readonly HashSet<Character> placed = new();
        /// <summary>
        /// Actor numbers of players whose zombie was labelled this frame, so PlaceTeammate does not
        /// list them a second time.
        /// </summary>
        private readonly HashSet<int> labelledTurnedActors = new();
        /// <summary>
        /// Reused buffer, because entries cannot be removed from markers while it is being
        /// enumerated.
        /// </summary>
        private readonly List<Character> staleCharacters = new();
        private PlayerLocatorFeature feature;
        private RectTransform root;
        /// <summary>
        /// Unscaled time until which toggle mode stays visible.
        /// </summary>
        private float visibleUntil;
        /// <summary>
        /// HideAll sets this back to 0, so a body scan runs as soon as the view shows again.
        /// </summary>
        private float nextBodyScan;

        public void Initialize(RectTransform hudRoot, PlayerLocatorFeature owner)
        {
            root = hudRoot;
            feature = owner;
        }

        private void Update()
        {
            if (!feature.Enabled.Value || !IsActive())
            {
                HideAll();
                return;
            }

            Camera camera = Camera.main;
            Character localCharacter = Character.localCharacter;
            if (camera == null || localCharacter == null)
            {
                HideAll();
                return;
            }

            // Runs first so that no later step reads a marker whose character has been destroyed.
            RemoveStaleMarkers();
            ScanBodiesWhenDue();
            placed.Clear();
            labelledTurnedActors.Clear();

            // Distance is measured from the character being watched, normally
            // your own. The dead are placed at their body when one is found.
            Character measuredFrom = Character.observedCharacter != null
                ? Character.observedCharacter
                : localCharacter;
            Vector3 origin = measuredFrom.VirtualCenter;
            if (PlayerLocatorFeature.ShowZombies.Value)
            {
                // Zombies are looked for in both the bot list and the player list. They must be
                // placed before teammates, because PlaceTeammate reads the actor numbers recorded
                // here.
                PlaceZombies(Character.AllBotCharacters, origin, camera);
                PlaceZombies(Character.AllCharacters, origin, camera);
            }
            foreach (Character character in Character.AllCharacters)
            {
                // Skips yourself and the watched character, whose distance would be 0, as well as
                // bots and zombies, which PlaceZombies handles.
                if (character == null || character.IsLocal || character == measuredFrom
                    || character.isBot || character.isZombie)
                {
                    continue;
                }
                PlaceTeammate(character, origin, camera);
            }
            HideUnplaced();
        }

        private bool IsActive()
        {
            Keyboard keyboard = Keyboard.current;
            // Ignore the key while a game window takes input, so typing
            // does not toggle the view.
            if (keyboard == null || IsTyping())
            {
                // The key is not read while typing, but a timer already running in toggle mode
                // keeps counting down.
                return Time.unscaledTime < visibleUntil;
            }

            KeyControl key = keyboard[PlayerLocatorFeature.ShowKey.Value];
            if (PlayerLocatorFeature.HoldMode.Value)
            {
                return key.isPressed;
            }
            if (key.wasPressedThisFrame)
            {
                // Each new press restarts the countdown, so pressing again while the labels show
                // keeps them up for the full Duration again.
                visibleUntil = Time.unscaledTime + PlayerLocatorFeature.Duration.Value;
            }
            // Unscaled time keeps the timer independent of the game's time scale.
            return Time.unscaledTime < visibleUntil;
        }

        private static bool IsTyping()
        {
            return GUIManager.instance != null && GUIManager.instance.windowBlockingInput;
        }

        /// <summary>
        /// The first line is the name, and the second, smaller line is the distance plus any state.
        /// A state switches the colour from the primary colour to the warning colour.
        /// </summary>
        private void PlaceTeammate(Character character, Vector3 origin, Camera camera)
        {
            // A turned player already has a zombie marker naming them; skip
            // the generic entry rather than showing both.
            if (character.data.zombified && labelledTurnedActors.Contains(ActorOf(character)))
            {
                return;
            }

            Vector3 position = PositionOf(character);
            float meters = HudFormat.WorldToMeters(Vector3.Distance(origin, position));
            string state = StateOf(character);
            string distance = state == null
                ? HudFormat.Meters(meters)
                : HudFormat.Meters(meters) + Separator + state;
            Place(
                character,
                position,
                character.characterName + "\n<size=80%>" + distance + "</size>",
                state == null ? HudStyle.PrimaryText : HudStyle.WarningText,
                camera
            );
        }

        // The living use their centre; the dead use their body, or their
        // virtual centre once no body is found.
        private Vector3 PositionOf(Character character)
        {
            // A body hip that has been destroyed since the last scan compares equal to null, so
            // the virtual centre is used until the next scan.
            return !character.data.dead
                ? character.Center
                : bodies.TryGetValue(character, out Transform body) && body != null
                    ? body.position
                    : character.VirtualCenter;
        }

        /// <summary>
        /// A turned player reads as turned even if also dead, and a dead player reads as dead even
        /// if passed out; null means the player is fine.
        /// </summary>
        private static string StateOf(Character character)
        {
            if (character.data.zombified)
            {
                return GameLanguage.Pick("已成殭屍", "turned");
            }
            return character.data.dead
                ? GameLanguage.Pick("死亡", "dead")
                : character.data.fullyPassedOut
                    ? GameLanguage.Pick("昏倒", "passed out")
                    : null;
        }

        // Characters without a PhotonView or owner fall back to -1, which
        // never matches a turned-zombie lookup.
        private static int ActorOf(Character character)
        {
            return character.photonView != null && character.photonView.Owner != null
                ? character.photonView.Owner.ActorNumber
                : -1;
        }

        // Bodies are separate objects, so they are looked up at most once
        // per second rather than every frame.
        private void ScanBodiesWhenDue()
        {
            if (Time.unscaledTime < nextBodyScan)
            {
                return;
            }
            nextBodyScan = Time.unscaledTime + BodyScanSeconds;

            bodies.Clear();
            // Both skeletons and petrified scouts count as bodies of the character they came from.
            foreach (Skelleton skeleton in Object.FindObjectsByType<Skelleton>(FindObjectsSortMode.None))
            {
                if (skeleton != null)
                {
                    AddBody(skeleton.spawnedFromCharacter, skeleton.hip);
                }
            }
            foreach (Peak.PetrifiedScout scout in Object.FindObjectsByType<Peak.PetrifiedScout>(FindObjectsSortMode.None))
            {
                if (scout != null)
                {
                    AddBody(scout.spawnedFromCharacter, scout.hip);
                }
            }
        }

        private void AddBody(Character character, Transform hip)
        {
            if (character == null || hip == null)
            {
                return;
            }

            // If a character has more than one body, keep the one nearest
            // to its last living position.
            if (bodies.TryGetValue(character, out Transform current)
                && current != null
                && Vector3.Distance(current.position, character.LastLivingPosition)
                    <= Vector3.Distance(hip.position, character.LastLivingPosition))
            {
                return;
            }
            bodies[character] = hip;
        }

        private void PlaceZombies(List<Character> characters, Vector3 origin, Camera camera)
        {
            // The range is in meters and is compared with the converted distance, not with world
            // units.
            float range = PlayerLocatorFeature.ZombieRangeMeters.Value;
            foreach (Character character in characters)
            {
                if (character == null || !character.isZombie || character.data.dead)
                {
                    continue;
                }
                float meters = HudFormat.WorldToMeters(Vector3.Distance(origin, character.Center));
                if (meters > range)
                {
                    continue;
                }
                // The marker is created before the state check because it carries the cached
                // MushroomZombie component. A marker skipped here is hidden by HideUnplaced.
                MushroomZombie zombie = GetOrCreateMarker(character).Zombie;
                if (zombie != null && zombie.currentState == MushroomZombie.State.Dead)
                {
                    continue;
                }
                Photon.Realtime.Player turnedFrom = TurnedFrom(character);
                if (turnedFrom != null)
                {
                    // Recorded even for asleep zombies, so the player they came from is not also
                    // listed as a teammate.
                    labelledTurnedActors.Add(turnedFrom.ActorNumber);
                }
                string extra = zombie != null && zombie.currentState == MushroomZombie.State.Asleep ? Separator + GameLanguage.Pick("沉睡", "asleep") : string.Empty;
                // isMushroomMan is read only when the zombie has a _setting.
                bool isMushroomMan = zombie != null && zombie._setting != null && zombie.isMushroomMan;
                Place(
                    character,
                    character.Center,
                    ZombieName(turnedFrom, isMushroomMan) + "\n<size=80%>" + HudFormat.Meters(meters) + extra + "</size>",
                    StatusPalette.ColorFor(CharacterAfflictions.STATUSTYPE.Spores),
                    camera
                );
            }
        }

        private static Photon.Realtime.Player TurnedFrom(Character zombie)
        {
            CharacterCustomization customization = zombie.refs.customization;
            // A zombie made from a player carries that player on its customization override; a
            // missing customization or override gives null.
            return customization != null ? customization.overridePhotonPlayer : null;
        }

        // Names the player a zombie was turned from, when known.
        private static string ZombieName(Photon.Realtime.Player turnedFrom, bool isMushroomMan)
        {
            string kind = isMushroomMan ? GameLanguage.Pick("蘑菇人", "Mushroom man") : GameLanguage.Pick("殭屍", "Zombie");
            // Falls back to the bare kind when the player is unknown or has an empty nickname.
            return turnedFrom != null && !string.IsNullOrEmpty(turnedFrom.NickName)
                ? GameLanguage.Pick(kind + "（" + turnedFrom.NickName + "）", kind + " (" + turnedFrom.NickName + ")")
                : kind;
        }

        private static string Separator
        {
            get { return " " + HudStyle.Glyph('·', "-") + " "; }
        }

        private void Place(
            Character character,
            Vector3 position,
            string text,
            Color color,
            Camera camera
        )
        {
            TextMeshProUGUI label = GetOrCreateMarker(character).Label;
            // The character is marked as placed even if the projection below fails, so
            // HideUnplaced leaves alone a label that this method has already hidden.
            placed.Add(character);
            HudStyle.SetText(label, text);
            label.color = HudStyle.WithOpacity(color);

            // The label is projected from a point HeadOffsetUnits above the target.
            Vector3 screen = camera.WorldToScreenPoint(position + Vector3.up * HeadOffsetUnits);
            // When the point can't be mapped into the HUD root's local space, the label is hidden
            // for this frame.
            if (!HudRoot.TryScreenToLocal(root, screen, out Vector2 anchored))
            {
                label.gameObject.SetActive(false);
                return;
            }

            label.rectTransform.anchoredPosition = anchored;
            label.gameObject.SetActive(true);
        }

        private Marker GetOrCreateMarker(Character character)
        {
            Marker marker;
            if (markers.TryGetValue(character, out marker))
            {
                return marker;
            }
            TextMeshProUGUI label = HudStyle.CreateLabel(
                "PeakSuite_Locator",
                root,
                FontSize * PlayerLocatorFeature.TextScale.Value
            );
            // With both anchors at the centre, the anchored position set in Place is measured from
            // the centre of the root.
            label.rectTransform.anchorMin = label.rectTransform.anchorMax = new Vector2(0.5f, 0.5f);
            // The zombie component is looked up only once, when the marker is created, and only
            // for characters that are zombies at that moment.
            MushroomZombie zombie = character.isZombie ? character.GetComponent<MushroomZombie>() : null;
            marker = new Marker(label, zombie);
            markers[character] = marker;
            return marker;
        }

        private void RemoveStaleMarkers()
        {
            staleCharacters.Clear();
            foreach (KeyValuePair<Character, Marker> pair in markers)
            {
                // Unity's equality makes a destroyed character compare equal to null, which is how
                // stale keys are found.
                if (pair.Key == null)
                {
                    staleCharacters.Add(pair.Key);
                    if (pair.Value.Label != null)
                    {
                        Destroy(pair.Value.Label.gameObject);
                    }
                }
            }
            foreach (Character character in staleCharacters)
            {
                markers.Remove(character);
            }
        }

        private void HideUnplaced()
        {
            foreach (KeyValuePair<Character, Marker> pair in markers)
            {
                if (!placed.Contains(pair.Key))
                {
                    Hide(pair.Value.Label);
                }
            }
        }

        private void HideAll()
        {
            nextBodyScan = 0f;
            foreach (Marker marker in markers.Values)
            {
                Hide(marker.Label);
            }
        }

        private static void Hide(TextMeshProUGUI label)
        {
            // The activeSelf check skips a redundant SetActive call for labels that are already
            // hidden.
            if (label != null && label.gameObject.activeSelf)
            {
                label.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Pairs a character's label with its MushroomZombie component, which is null for
        /// characters that were not zombies when the marker was created.
        /// </summary>
        private sealed class Marker
        {
            public Marker(TextMeshProUGUI label, MushroomZombie zombie)
            {
                Label = label;
                Zombie = zombie;
            }

            public TextMeshProUGUI Label { get; }
            public MushroomZombie Zombie { get; }
        }
    }
}
