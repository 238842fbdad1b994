/*
 * Builds a two-language text description of an item by searching the item and its children,
 * inactive ones included, for known gameplay components and writing one line for each behaviour it
 * finds. For works out the consume route once and then runs four stages in a fixed order: tools,
 * fields, actions and afflictions. The stages share only the list of lines, so the call order
 * decides the order of the output. The action and affliction stages both use the route to decide
 * whether an effect is shown and whether it gets the used-up prefix. Pick chooses every sentence
 * through GameLanguage, and the Meters, Seconds and Points helpers format its numbers.
 */
using System.Collections.Generic;
using System.Globalization;
using Peak.Afflictions;
using PeakSuite.Core;
using UnityEngine;
using AfflictionKind = CharacterAfflictions.STATUSTYPE;

namespace PeakSuite.Features.ItemStats;

internal static class ItemDescription
{
    /// <summary>
    /// Joins the final de-duplicated lines, so each collected line becomes its own row of the
    /// description.
    /// </summary>
    private const string Separator = "\n";

    public static string For(Item item)
    {
        List<string> lines = [];
        // The route is resolved once and passed to both AddActions and AddAfflictions, so an
        // action component is judged the same way by both stages.
        ItemEffects.ConsumeRoute route = ItemEffects.ConsumeRouteOf(item);

        AddTools(item, lines);
        AddFields(item, lines);
        AddActions(item, route, lines);
        AddAfflictions(item, route, lines);

        // Keeps the first copy of each line and drops null and empty ones, because several stages
        // or sibling components can produce identical text; for example, two Action_Die components
        // would otherwise show "Kills you on use" twice. If nothing survives, the result is an
        // empty string.
        List<string> unique = [];

        foreach (var line in lines)
        {
            if (!string.IsNullOrEmpty(line) && !unique.Contains(line)) unique.Add(line);
        }

        return string.Join(Separator, unique);
    }

    /// <summary>
    /// Each check runs on its own, so an item with several recognised components gets several
    /// lines, in the order the checks appear here.
    /// </summary>
    private static void AddTools(Item item, List<string> lines)
    {
        if (Has(item, out RopeSpool spool))
        {
            // The tier is searched separately and may be missing; without it the sentence says to
            // aim at rock but gives no distance.
            var tier = item.GetComponentInChildren<RopeTier>(true);
            var where = tier != null ? Pick($"對著 {Meters(tier.maxAnchorDistance)} 內的岩面", $"aim at rock within {Meters(tier.maxAnchorDistance)}") : Pick("對著岩面", "aim at rock");

            // The anchor phrase in where is built once and goes into both the anti-rope and the
            // normal sentence.
            lines.Add(spool.isAntiRope
                ? Pick($"反向繩索：放出的繩子會往上飄。滾輪調整長度，{where}按住使用來綁上", $"Anti-rope: the rope floats upward. Scroll to set the length, {where} and hold use to tie it")
                : Pick($"放出繩子讓人攀爬：滾輪調整長度，{where}按住使用來綁上", $"Lays a rope to climb: scroll to set the length, {where} and hold use to tie it"));
        }

        if (Has(item, out RopeShooter shooter))
            lines.Add(Pick($"站在地上射出錨點，在命中處掛一條繩子（最遠 {Meters(shooter.maxLength)}）", $"Fires an anchor from the ground and hangs a rope where it hits (up to {Meters(shooter.maxLength)})"));

        if (Has(item, out VineShooter vine))
            lines.Add(Pick($"站在地上射出一條可以攀爬的鎖鏈到命中處（最遠 {Meters(vine.maxLength)}，不能瞄太高或太低）", $"Fires a climbable chain to where it hits, from the ground (up to {Meters(vine.maxLength)}; not too steep up or down)"));

        if (Has(item, out RescueHook hook))
            lines.Add(Pick($"射出鉤爪：勾到隊友會把他拉過來，勾到岩面會把自己拉過去（射程 {Meters(hook.range)}，往下看 {Meters(hook.rangeDownward)}）", $"Fires a claw: hooking a teammate pulls them to you, hooking rock pulls you to it (range {Meters(hook.range)}, {Meters(hook.rangeDownward)} looking down)"));

        // The discard pattern is used because only the presence of the component matters; no field
        // is read from it.
        if (Has(item, out ClimbingSpikeComponent _))
            lines.Add(Pick("對著岩面按住使用，釘下一根固定岩釘，可以抓著它掛在岩壁上休息；攀爬中按次要鍵也能釘", "Hold use on rock to hammer in a fixed piton you can hang from to rest; while climbing, the secondary button works too"));

        if (Has(item, out MagicBean bean))
        {
            // When the bean has no plant prefab, cap is empty and the sentence ends right after
            // the vine grows, with no length.
            string cap = bean.plantPrefab != null ? Pick($"，最長 {Meters(bean.plantPrefab.maxLength)}，碰到地形會變短", $", up to {Meters(bean.plantPrefab.maxLength)}, shorter if terrain is in the way") : string.Empty;
            lines.Add(Pick($"丟到地上，{Seconds(bean.timeToPlant)} 秒後長出可以攀爬的藤蔓{cap}", $"Throw it onto the ground: {Seconds(bean.timeToPlant)} s later a climbable vine grows{cap}"));
        }

        if (Has(item, out Dynamite dynamite))
            lines.Add(Pick($"引信 {Seconds(dynamite.startingFuseTime)} 秒，爆炸會炸傷附近的人；有人靠近就會點燃", $"{Seconds(dynamite.startingFuseTime)} s fuse; the blast hurts anyone near. It lights when someone comes close"));

        if (Has(item, out Flare flare))
            lines.Add(Pick("點燃後發出你的玩家顏色的光；在山頂拿著點燃的信號彈可以呼叫直升機", "Lights up in your player colour; hold a lit flare at the peak to call the helicopter"));

        // A lantern and a candle share one sentence, so an item with both still adds a single
        // line.
        if (Has(item, out Lantern _) || Has(item, out Candle _))
            lines.Add(Pick("使用來點亮或熄滅，點著時會燒燃料", "Use to light or put out; burns fuel while lit"));

        if (Has(item, out JetpackItem _))
            lines.Add(Pick("穿在背上，跳起後按住跳躍往上噴；把物品丟進背包輪盤可以加燃料", "Wear it: after a jump, hold jump to fly up; drop items into its wheel to refuel"));

        if (Has(item, out Rocketpack _))
            lines.Add(Pick("點燃後幾秒飛走並爆炸；穿在背上時被別人點燃，會把你推飛", "Once lit it flies off and explodes; if someone lights it on your back, it launches you"));

        AddBugle(item, lines);

        if (Has(item, out Mandrake _))
            lines.Add(Pick("附近有人時會不時尖叫；烤過就不會再叫", "Screams now and then when people are near; cooked, it stays quiet"));

        AddAmulet(item, lines);

        // The parachute is recognised either by its component or by the "Parachute" tag, so a
        // tagged item without the component still gets the line.
        if (Has(item, out Peak.ParachuteItem _) || item.CompareTag("Parachute"))
            lines.Add(Pick("從高處掉落一陣子會自動開傘，不會摔傷；放在手上、口袋或背包都有效", "Opens by itself after a long fall, so you take no fall damage; works in hand, pocket or backpack"));

        // DescribeAction's case for Action_SacrificeFriend is guarded against this component, so
        // an item with the dagger shows only this fuller sentence and not the short one too.
        if (Has(item, out Peak.RitualDaggerFeedBehavior dagger))
            lines.Add(Pick($"對隊友使用會獻祭他（有檢查點旗就在旗子復活，否則變成石頭）；其他活著的人清除所有狀態、額外體力 +{Points(dagger.bonusStamina)}、體力無限 {Seconds(dagger.infiniteStaminaTime)} 秒", $"Use on a teammate to sacrifice them (they revive at a checkpoint flag, else turn to stone); everyone else alive is cleared of all statuses, gets +{Points(dagger.bonusStamina)} extra stamina and {Seconds(dagger.infiniteStaminaTime)} s of infinite stamina"));

        if (Has(item, out Peak.WarpOnThrow _))
            lines.Add(Pick("丟出去，落地時把你傳送到落點", "Throw it: you teleport to where it lands"));

        if (Has(item, out Snowball _))
            lines.Add(Pick("在雪地或冰上滾動會越滾越大", "Grows as it rolls over snow or ice"));

        if (Has(item, out CactusBall _))
            lines.Add(Pick("碰到人會黏在身上，增加重量和尖刺", "Sticks to whoever it touches, adding weight and thorns"));

        AddConstructable(item, lines);
        AddWearables(item, lines);

        if (Has(item, out BingBongShieldWhileHolding _))
            lines.Add(Pick("拿在手上時無敵：詛咒與石化以外的狀態都不會增加", "Invincible while held: no status rises except curse and petrify"));
    }

    /// <summary>
    /// Because of the else, an item with a MagicBugle never gets the plain pitch line, even if it
    /// also carries BugleSFX.
    /// </summary>
    private static void AddBugle(Item item, List<string> lines)
    {
        if (Has(item, out MagicBugle bugle))
        {
            var mass = bugle.massAffliction;
            // desc stays null when the mass affliction, its affliction, or Describe's result is
            // missing; the generic sentence is then used.
            var desc = mass != null && mass.affliction != null ? AfflictionText.Describe(mass.affliction) : null;
            // The area phrase is worked out separately from desc. A radius can be known while the
            // effect text is not, but in that case the generic sentence is used and the area is
            // dropped.
            var area = mass != null ? Pick($"周圍 {Meters(mass.radius)} 內的人", $"everyone within {Meters(mass.radius)}") : Pick("周圍的人", "everyone nearby");

            lines.Add(desc != null ? Pick($"吹奏時，{area}：{desc}", $"While played, {area}: {desc}") : Pick("吹奏時會影響周圍的人", "Affects people nearby while played"));
        }
        else if (Has(item, out BugleSFX _))
            lines.Add(Pick("按住吹號，視線往上或往下會改變音高", "Hold to play; look up or down to change the pitch"));
    }

    private static void AddAmulet(Item item, List<string> lines)
    {
        // Items without an amulet, and ScoutsHonor amulets, return here with no lines at all, not
        // even the shared line at the end.
        if (!Has(item, out Peak.AmuletBase amulet) || amulet is Peak.ScoutsHonor) return;

        if (amulet is Peak.DoubleJumpAmulet)
            lines.Add(Pick("啟動後在空中可以再跳一次", "Once active, you can jump again in mid-air"));
        else if (amulet is Peak.HealingAmulet)
            lines.Add(Pick("啟動後每 0.5 秒治療 2.5 點，依序是受傷、中毒、孢子、寒冷、睏倦、炎熱", "Once active, heals 2.5 every 0.5 s: injury, poison, spores, cold, drowsiness, heat in that order"));
        else if (amulet is Peak.InfiniteStamAmulet stamina)
            lines.Add(Pick($"啟動後周圍 {Meters(stamina.radius)} 內的人（含自己）體力無限", $"Once active, everyone within {Meters(stamina.radius)} (you too) has infinite stamina"));

        // Added for every amulet that passes the first check, after its type-specific line; an
        // amulet type not listed above gets only this line.
        lines.Add(Pick("放在手上、口袋或背包都有效；啟動後不能關閉，石化滿 100 會死", "Works in hand, pocket or backpack; cannot be switched off once active, and 100 petrify kills"));
    }

    private static void AddConstructable(Item item, List<string> lines)
    {
        if (!Has(item, out Constructable constructable)) return;

        // The two special constructables are tested before the generic branch, so they never get
        // the stove or placement text.
        if (constructable is ScoutEffigy)
            lines.Add(Pick("有人死亡或昏倒時才能用：放下後隨機復活一個人", "Usable only when someone is dead or out: placing it revives one of them at random"));
        else if (constructable is CheckpointConstructable)
            lines.Add(Pick("插下旗子：之後死亡時會在旗子處復活一次，並回到插旗時的狀態", "Plant it: the next time you die you revive at the flag, with the statuses you had when planting it"));
        else
        {
            // Looks for a Campfire in the prefab the constructable builds. A missing prefab or a
            // missing Campfire both lead to the plain placement sentence.
            var fire = constructable.constructedPrefab != null
                ? constructable.constructedPrefab.GetComponentInChildren<Campfire>(true)
                : null;

            lines.Add(fire != null
                ? Pick($"放在地上變成可以烹飪的爐子，{Seconds(fire.burnsFor)} 秒後燒完", $"Place it as a stove you can cook on; it burns out after {Seconds(fire.burnsFor)} s")
                : Pick("對著地面放置（距離與坡度合適時）", "Place it on the ground (when the spot is close and flat enough)"));
        }
    }

    private static void AddWearables(Item item, List<string> lines)
    {
        // This checks the item object itself, not a child component. A backpack type other than
        // the two cases below adds no line.
        if (item is Backpack backpack)
        {
            // Formatted with the invariant culture, so the slot count looks the same in both
            // languages.
            string slots = backpack.slotCount.ToString(CultureInfo.InvariantCulture);

            switch (backpack.backpackType)
            {
                case BackpackSlot.BackpackType.BackpackWithFlap:
                    lines.Add(Pick($"背在背上多 {slots} 格；別人可以打開你背上的背包", $"Wear it for {slots} more slots; others can open it on your back"));
                    break;
                case BackpackSlot.BackpackType.Fannypack:
                    lines.Add(Pick($"腰包：多 {slots} 格", $"Fanny pack: {slots} more slots"));
                    break;
            }
        }

        if (Has(item, out CompassPointer compass))
        {
            // Compass types other than North and Luggage add nothing.
            switch (compass.compassType)
            {
                case CompassPointer.CompassType.North:
                    lines.Add(Pick("指向北方", "Points north"));
                    break;
                case CompassPointer.CompassType.Luggage:
                    lines.Add(Pick("指向最近的行李箱", "Points to the nearest luggage"));
                    break;
            }
        }

        if (Has(item, out Glider _))
            lines.Add(Pick("在空中拿著可以滑翔，不會摔傷，會持續消耗體力", "Hold it in the air to glide: no fall damage, but it keeps using stamina"));

        if (Has(item, out Parasol _))
            lines.Add(Pick("使用來打開或收起；打開時在空中下降變慢", "Use to open or close; open, you fall slowly"));

        if (Has(item, out Frisbee _))
            lines.Add(Pick("丟出去會乘風滑翔", "Glides when thrown"));

        if (Has(item, out Antigrav _))
            lines.Add(Pick("放在地上會漂浮", "Floats when left on the ground"));
    }

    private static void AddFields(Item item, List<string> lines)
    {
        // Gloom protection, emitters, status fields and fog come in this order, which is also
        // their order in the output.
        AddGloomProtection(item, lines);
        AddEmitters(item, lines);
        AddStatusFields(item, lines);
        AddFogDispel(item, lines);
    }

    private static void AddGloomProtection(Item item, List<string> lines)
    {
        // A zero or negative protection radius is treated as having no effect, and no line is
        // written.
        if (!Has(item, out Peak.GloomSafeZone marker) || marker.statusProtectionRadius <= 0f) return;

        var radius = Meters(marker.statusProtectionRadius);
        lines.Add(Pick($"點著時，周圍 {radius} 內的人（含自己）不受愁霧影響，追著他們的巨大幽靈會被推開", $"While lit, everyone within {radius} (you too) is safe from the gloom, and a Big Ghost chasing them is pushed away"));
    }

    private static void AddEmitters(Item item, List<string> lines)
    {
        // Each emitter gives its own line, so an item with two emitters shows two rates.
        foreach (var emitter in item.GetComponentsInChildren<StatusEmitter>(true))
        {
            // Amounts smaller than 0.00005 in magnitude count as zero and are skipped.
            if (Mathf.Abs(emitter.amount) < 0.00005f) continue;

            // The reach includes the outer fade. For example, radius 3 plus outerFade 2 is
            // reported as 5 units, converted to metres.
            string reach = Meters(emitter.radius + emitter.outerFade);
            // The per-second fraction is passed through the damage setting and multiplied by 100
            // to give points. An amount of 0.01 that the setting leaves unchanged is shown as 1
            // signed point per second.
            string perSecond = HudFormat.SignedPoints(ItemEffects.WithDamageSetting(emitter.statusType, emitter.amount) * 100f);
            // "Up to" appears only for positive amounts with an inner fade above 0.01; negative
            // rates never get it.
            bool weakensWithDistance = emitter.amount > 0f && emitter.innerFade > 0.01f;
            string status = ItemStatsText.Status(emitter.statusType);
            var line = SwitchedOnWhenLit(item, emitter)
                ? Pick($"點著時，周圍 {reach} 內的人（含自己）{status}每秒 {(weakensWithDistance ? "最多 " : string.Empty)}{perSecond}", $"While lit, everyone within {reach} (you too): {status} {(weakensWithDistance ? "up to " : string.Empty)}{perSecond}/s")
                : Pick($"周圍 {reach} 內的人（含自己）{status}每秒 {(weakensWithDistance ? "最多 " : string.Empty)}{perSecond}", $"Everyone within {reach} (you too): {status} {(weakensWithDistance ? "up to " : string.Empty)}{perSecond}/s");

            // The wind suffix is added to the sentence after the lit or unlit wording is chosen,
            // so it applies to both.
            if (emitter is WindAffectedStatusEmitter)
                line += Pick("；起風時暫停", "; paused while the wind blows");

            lines.Add(line);
        }
    }

    private static void AddStatusFields(Item item, List<string> lines)
    {
        foreach (var field in item.GetComponentsInChildren<StatusField>(true))
        {
            // A field whose rate rounds to zero gives an empty list and is skipped.
            var rates = FieldRates(field);
            if (rates.Count == 0) continue;

            // With respectScale on, the radius is multiplied by the x world scale; for example,
            // radius 4 at scale 1.5 is reported as 6 units.
            string reach = Meters(field.respectScale ? field.radius * field.transform.lossyScale.x : field.radius);
            string rows = DescribeRates(rates);

            // The extra poison note is added only when the field lowers statuses and poison is
            // among them. FieldRates has then also added spores after poison.
            if (field.statusAmountPerSecond < 0f
                && rates.Exists(rate => rate.Item1 == AfflictionKind.Poison))
            {
                rows += AfflictionText.AlsoStopsOngoingPoison;
            }

            lines.Add(SwitchedOnWhenLit(item, field)
                ? Pick($"點著時，周圍 {reach} 內的人（含自己）{rows}", $"While lit, everyone within {reach} (you too): {rows}")
                : Pick($"周圍 {reach} 內的人（含自己）{rows}", $"Everyone within {reach} (you too): {rows}"));
        }
    }

    /// <summary>
    /// Every status on a field shares the same constant rate. The main type comes first and the
    /// additional statuses follow in order. A status listed twice has its rate summed, so it is
    /// shown at double the rate.
    /// </summary>
    private static List<(AfflictionKind, float)> FieldRates(StatusField field)
    {
        var rates = new List<(AfflictionKind, float)>();
        float constant = field.statusAmountPerSecond;
        // A near-zero constant returns an empty list, which the caller treats as nothing to show.
        if (Mathf.Abs(constant) < 0.00005f) return rates;

        // Inserting at rates.Count appends, which keeps the declared order.
        AddRate(rates, field.statusType, constant, rates.Count);

        if (field.additionalStatuses != null)
            foreach (var extra in field.additionalStatuses) AddRate(rates, extra.statusType, constant, rates.Count);

        int poison = rates.FindIndex(rate => rate.Item1 == AfflictionKind.Poison);

        // A lowering field that includes poison also lowers spores, placed right after poison. For
        // example, constant -0.05 with Poison and Cold gives Poison, Spores, Cold, each at -0.05.
        // If spores were already listed, their rate is summed in place instead.
        if (constant < 0f && poison >= 0)
            AddRate(rates, AfflictionKind.Spores, constant, poison + 1);

        return rates;
    }

    private static void AddRate(List<(AfflictionKind, float)> rates, AfflictionKind type, float perSecond, int insertAt)
    {
        // A type already present keeps its position and adds the new rate; a new type is inserted
        // at insertAt, clamped to the list's end.
        int existing = rates.FindIndex(rate => rate.Item1 == type);

        if (existing >= 0)
            rates[existing] = (type, rates[existing].Item2 + perSecond);
        else
            rates.Insert(Mathf.Min(insertAt, rates.Count), (type, perSecond));
    }

    /// One phrase per run of statuses shown at the same rate
    private static string DescribeRates(List<(AfflictionKind, float)> rates)
    {
        // Entries next to each other are grouped when their formatted rate text matches. The same
        // rate separated by a different one starts a new phrase, and two raw rates that round to
        // the same text join one group.
        List<string> groups = [];
        List<string> names = [];
        string rate = null;

        foreach (var (type, perSecond) in rates)
        {
            string shown = HudFormat.SignedPoints(ItemEffects.WithDamageSetting(type, perSecond) * 100f);
            // When the shown rate changes, the names collected so far are written as a phrase
            // before a new run starts.
            if (rate != null && shown != rate)
            {
                groups.Add(RatePhrase(names, rate));
                names.Clear();
            }

            names.Add(ItemStatsText.Status(type));
            rate = shown;
        }

        // rate is still null only when the list was empty, which gives an empty string.
        if (rate != null) groups.Add(RatePhrase(names, rate));

        return string.Join(Pick("，", ", "), groups);
    }

    private static string RatePhrase(List<string> names, string rate)
    {
        // Chinese joins the status names with "、" and English with commas; the rate follows the
        // names.
        return Pick($"{string.Join("、", names)}每秒 {rate}", $"{string.Join(", ", names)} {rate}/s");
    }

    private static void AddFogDispel(Item item, List<string> lines)
    {
        // Only the outer radius is reported, as the distance where fog thins.
        foreach (var dispel in item.GetComponentsInChildren<DispelFogField>(true))
        {
            string reach = Meters(dispel.outerRadius);
            lines.Add(SwitchedOnWhenLit(item, dispel)
                ? Pick($"點著時，周圍 {reach} 內的濃霧變淡", $"While lit, the fog thins within {reach}")
                : Pick($"周圍 {reach} 內的濃霧變淡", $"The fog thins within {reach}"));
        }
    }

    /// Whether this component sits under the lantern's light or the candle's awake field,
    /// so that it only works while the item is lit
    private static bool SwitchedOnWhenLit(Item item, Component component)
    {
        // Only the first Lantern and the first Candle found in the item are considered. IsChildOf
        // is also true when the component sits on the light or field transform itself.
        var lantern = item.GetComponentInChildren<Lantern>(true);
        if (lantern != null && lantern.lanternLight != null
            && component.transform.IsChildOf(lantern.lanternLight.transform))
        {
            return true;
        }

        var candle = item.GetComponentInChildren<Candle>(true);
        return candle != null && candle.awakeField != null
            && component.transform.IsChildOf(candle.awakeField.transform);
    }

    private static void AddActions(Item item, ItemEffects.ConsumeRoute route, List<string> lines)
    {
        // Every ItemAction is examined. Actions whose timing is Never, or that DescribeAction
        // cannot describe, add nothing.
        foreach (var action in item.GetComponentsInChildren<ItemAction>(true))
        {
            var timing = ItemEffects.TimingOf(action, route);
            if (timing == EffectTiming.Never) continue;

            string text = DescribeAction(item, action);
            if (text == null) continue;

            // Effects that apply only when the item is used up get the shared used-up label and a
            // separator in front of them.
            lines.Add(timing == EffectTiming.OnUsedUp
                ? ItemStatsText.WhenUsedUp + Pick("：", ": ") + text
                : text);
        }
    }

    private static string DescribeAction(Item item, ItemAction action)
    {
        // The first matching case wins, and unlisted action types reach default and return null,
        // so AddActions drops them.
        switch (action)
        {
            case Action_AskBingBong:
                return Pick("賓邦會隨機回答一句話（純娛樂，不能吃）", "Bing Bong answers with a random line (just for fun; not edible)");
            case Action_Balloon:
                return Pick("綁在自己身上：氣球越多，下墜越慢、跳得越高；過一陣子會破", "Ties it to you: the more balloons, the slower you fall and the higher you jump; they pop after a while");
            case Action_BecomeSkeleton:
                return Pick("變成骷髏或變回來：骷髏只會受傷、詛咒、石化、捕蠅草、蛛網，受傷 ×8", "Turns you into a skeleton or back: skeletons only take injury, curse, petrify, flytrap and web, and injury ×8");
            case Action_CallScoutmaster scoutmaster:
                return Pick($"讓已經出現的童軍大師改追你 {Seconds(scoutmaster.forcedChaseTime)} 秒", $"Makes a Scoutmaster already around chase you for {Seconds(scoutmaster.forcedChaseTime)} s");
            case Peak.Action_CloneSelectedItem clone:
                return Pick($"複製準星對著的物品（{Meters(clone.range)} 內）", $"Copies the item you aim at (within {Meters(clone.range)})");
            case Action_Die:
                return Pick("使用後立刻死亡", "Kills you on use");
            case Action_LaunchPlayer:
                return Pick("把自己往視線方向推出去", "Launches you where you look");
            case Action_MoraleBoost morale:
                // A negative boost radius means the boost applies to everyone, with no distance.
                return morale.boostRadius < 0f
                    ? Pick($"所有人額外體力 +{Points(morale.baselineStaminaBoost)}", $"Everyone gets +{Points(morale.baselineStaminaBoost)} extra stamina")
                    : Pick($"周圍 {Meters(morale.boostRadius)} 內每人額外體力 +{Points(morale.baselineStaminaBoost)}", $"Everyone within {Meters(morale.boostRadius)} gets +{Points(morale.baselineStaminaBoost)} extra stamina");
            case Action_AddOrRemoveThorns thorns:
                // A thorn count of zero returns null, so no line is written.
                if (thorns.thornCount > 0) return Pick($"身上插 {thorns.thornCount} 根刺", $"Sticks {thorns.thornCount} thorn(s) in you");
                if (thorns.thornCount < 0) return Pick($"拔掉身上 {-thorns.thornCount} 根刺", $"Removes {-thorns.thornCount} thorn(s)");
                return null;
            case Action_WarpToRandomPlayer warpToRandomPlayer:
                return Pick($"傳送到隨機一位距離 {Meters(warpToRandomPlayer.minimumDistance)} 以上的隊友身邊" + (warpToRandomPlayer.restoreUsesOnFailure ? "；沒有人可以傳送時不扣次數" : string.Empty), $"Teleports you to a random teammate more than {Meters(warpToRandomPlayer.minimumDistance)} away" + (warpToRandomPlayer.restoreUsesOnFailure ? "; no use is spent if nobody qualifies" : string.Empty));
            case Action_WarpToBiome warpToBiome:
                // The Shore segment gets its own sentence; every other segment gets the generic
                // teleport text.
                return warpToBiome.segmentToWarpTo == Segment.Shore
                    ? Pick("全隊前往虛空", "Takes the whole team to the Void")
                    : Pick("把全隊傳送到別的區域", "Teleports the whole team to another area");
            case Action_RandomMushroomEffect randomMushroomEffect:
                return DescribeMushroom(randomMushroomEffect);
            case Action_ModifyStatus modifyStatus:
                // Only a poison reduction on the non-skeleton variant gives a line; every other
                // status change returns null.
                if (modifyStatus.statusType == AfflictionKind.Poison
                    && modifyStatus.changeAmount < 0f
                    && !modifyStatus.ifSkeleton)
                {
                    return AfflictionText.StopsOngoingPoison;
                }

                return null;
            case Action_RaycastDart raycastDart:
                return DescribeDart(raycastDart);
            case Peak.Action_RaycastSpawnSomething spawn:
                return DescribeSpawn(spawn);
            case Action_ShowBinocularOverlay:
                return Pick("拿起來看遠處，滾輪調整倍率", "Look far away; scroll to zoom");
            case Action_Guidebook:
                return Pick("打開閱讀，滾輪翻頁", "Open to read; scroll to turn pages");
            case Action_SpawnGuidebookPage:
                return Pick("使用後得到一頁指南", "Use it to get a guidebook page");
            case Action_Passport:
                return Pick("打開外觀自訂", "Opens the outfit editor");
            case Action_StrangeGem:
                return Pick("使用後啟動，啟動後不能關閉", "Use to activate; it stays active");
            // When the dagger component is present the guard fails and the action falls through to
            // later cases, ending at default null, because AddTools already describes the dagger.
            case Peak.Action_SacrificeFriend when !Has<Peak.RitualDaggerFeedBehavior>(item, out _):
                return Pick("對隊友使用會獻祭他", "Use on a teammate to sacrifice them");
            case Action_Numb numb:
                return Pick($"麻木 {Seconds(numb.numbAmount)} 秒：看不到自己的體力條", $"Numb for {Seconds(numb.numbAmount)} s: your stamina bar is hidden");
            case Action_ApplyInfiniteStamina infiniteStamina:
                return AfflictionText.InfiniteStamina(infiniteStamina.buffTime, 0f, null);
            case Action_InflictPoison inflictPoison:
                return AfflictionText.DelayedPoison(inflictPoison.delay, inflictPoison.poisonPerSecond, inflictPoison.inflictionTime);
            default:
                return null;
        }
    }

    // The effect is reshuffled every run, so it is only named when revealing is switched on
    // and the current effect can be read
    private static string DescribeMushroom(Action_RandomMushroomEffect action)
    {
        // Both conditions must hold. If Describe returns null, the generic reshuffled-effect
        // sentence is used instead.
        if (ItemStatsFeature.RevealMushrooms.Value && MushroomEffect.TryRead(action, out var effect))
        {
            string described = effect.Describe();
            if (described != null) return described;
        }

        return Pick("效果每局隨機分配，可能有益也可能有害", "Its effect is reshuffled every run: it may help or hurt");
    }

    private static string DescribeDart(Action_RaycastDart dart)
    {
        // Each hit affliction adds one part. A dart with no describable afflictions shows only its
        // range.
        List<string> parts = [];

        if (dart.afflictionsOnHit != null)
        {
            foreach (var affliction in dart.afflictionsOnHit)
            {
                if (affliction == null) continue;

                // The timed description is tried first; InstantText covers the afflictions it
                // returns null for.
                string text = AfflictionText.Describe(affliction) ?? InstantText(affliction);
                if (text != null) parts.Add(text);
            }
        }

        string range = Meters(dart.maxDistance);
        return parts.Count > 0
            ? Pick($"射出吹箭（最遠 {range}），命中的人：" + string.Join("；", parts), $"Shoots a dart (up to {range}); whoever it hits: " + string.Join("; ", parts))
            : Pick($"射出吹箭（最遠 {range}）", $"Shoots a dart (up to {range})");
    }

    private static string DescribeSpawn(Peak.Action_RaycastSpawnSomething spawn)
    {
        // Only prefabs containing an AntiSphere are described; any other spawn returns null and
        // adds no line.
        var sphere = spawn.prefabToSpawn != null ? spawn.prefabToSpawn.GetComponentInChildren<Peak.AntiSphere>(true) : null;
        if (sphere == null) return null;

        // The duration is added only when the sphere has a lifetime; otherwise the sentence has no
        // time limit.
        string lasts = sphere.hasLifetime ? Pick($"，持續 {Seconds(sphere.lifetime)} 秒", $" for {Seconds(sphere.lifetime)} s") : string.Empty;
        return Pick($"射出反重力球：球裡的人和物品會漂浮，人還會回復體力{lasts}", $"Fires an anti-gravity sphere: people and items inside float, and people regain stamina{lasts}");
    }

    private static void AddAfflictions(Item item, ItemEffects.ConsumeRoute route, List<string> lines)
    {
        foreach (var action in item.GetComponentsInChildren<Action_ApplyAffliction>(true))
        {
            var timing = ItemEffects.TimingOf(action, route);
            if (timing == EffectTiming.Never) continue;

            // The used-up label goes first and any mass-radius phrase is appended after it. For
            // example, an effect applied to others within 5 units on use-up reads "When used up:
            // Others within 5 m: …".
            string prefix = timing == EffectTiming.OnUsedUp ? ItemStatsText.WhenUsedUp + Pick("：", ": ") : string.Empty;

            if (action is Action_ApplyMassAffliction mass)
                prefix += mass.ignoreCaster
                    ? Pick($"周圍 {Meters(mass.radius)} 內的其他人：", $"Others within {Meters(mass.radius)}: ")
                    : Pick($"周圍 {Meters(mass.radius)} 內的人（含自己）：", $"Everyone within {Meters(mass.radius)} (you too): ");

            // Each affliction the action yields becomes its own line with the same prefix; ones
            // Describe cannot describe are skipped.
            foreach (var affliction in ItemEffects.AfflictionsOf(action))
            {
                string line = AfflictionText.Describe(affliction);
                if (line != null) lines.Add(prefix + line);
            }
        }

        foreach (var gemAction in item.GetComponentsInChildren<Peak.Action_HealingGem>(true))
        {
            // Only the Never timing is checked here, so lines from the gem's two afflictions are
            // never given the used-up label.
            if (ItemEffects.TimingOf(gemAction, route) == EffectTiming.Never) continue;

            foreach (var affliction in new[] { gemAction.healingAffliction, gemAction.invincibilityAffliction })
            {
                string line = affliction != null ? AfflictionText.Describe(affliction) : null;
                if (line != null) lines.Add(line);
            }
        }
    }

    // Instant afflictions have no timed part to describe
    private static string InstantText(Peak.Afflictions.Affliction affliction)
    {
        // An adjust-status affliction shows the status name and its signed points; for example,
        // statusAmount -0.1 is passed as -10. Types not listed return null.
        switch (affliction)
        {
            case Affliction_AdjustStatus adjust:
                string name = ItemStatsText.Status(adjust.statusType);
                return name + " " + HudFormat.SignedPoints(adjust.statusAmount * 100f);
            case Affliction_AddBonusStamina stamina:
                return ItemStatsText.ExtraStamina + " " + HudFormat.SignedPoints(stamina.staminaAmount * 100f);
            case Affliction_ClearAllStatus:
                return ItemStatsText.ClearsAllStatus;
            default:
                return null;
        }
    }

    private static bool Has<T>(Item item, out T component) where T : Component
    {
        // Searches the item's own object and its children, inactive ones included, and returns the
        // first match.
        component = item.GetComponentInChildren<T>(true);
        return component != null;
    }

    /// <summary>
    /// Every sentence goes through this, so the language choice is made in GameLanguage and not
    /// here.
    /// </summary>
    private static string Pick(string chinese, string english) => GameLanguage.Pick(chinese, english);

    /// A fraction shown as percentage points
    private static string Points(float fraction) => HudFormat.Points(fraction * 100f);

    /// <summary>
    /// Uses the same seconds formatting as the affliction texts, so durations look the same across
    /// the description.
    /// </summary>
    private static string Seconds(float seconds) => AfflictionText.Seconds(seconds);

    /// World units shown as metres
    private static string Meters(float units) => HudFormat.Meters(HudFormat.WorldToMeters(units));
}
