/*
 * Round-trips shop containers and helper condition groups through binary writers and readers, and
 * checks the global-task sort order and the rate-prompt schedule on plain objects. Each test
 * builds its objects directly or on a bare GameObject, with no level loaded. The save and load
 * tests write several records into one stream and then check that the stream's position lands
 * exactly where the next record or the end begins.
 */
using CommonNetwork;
using Helper;
using UnityEngine;
using Xunit;

namespace Tests.Client
{
    /// <summary>Rules of the client's own classes that need no running engine.</summary>
    public class RulesTests
    {
        [Fact]
        public void ShopContainersKeepTheirFieldsThroughSaveAndLoadWithAndWithoutACost()
        {
            // A set paid in crystals holding a free item; then a recipe with no currency (no cost written).
            var free = new IAPContainer { ID = 2, CurrencyType = CurrencyType.NONE, CostInVirtualCurrency = 999, Type = IAPContainer.EntityTypes.ITEM, EntityID = 11, Amount = 4 };
            // The set carries a cooldown, a special-offer flag, an icon name and two game modes,
            // so every one of these fields must come back through Load.
            var set = new IAPContainer { ID = 1, CurrencyType = CurrencyType.CRYSTALS, CostInVirtualCurrency = 30, Cooldown = 5, IsSpecialOffer = true, Type = IAPContainer.EntityTypes.SET, SetIconName = "pack" };
            set.SupportedGameModes.Add(GameModes.STORY);
            set.SupportedGameModes.Add(GameModes.SURVIVAL);
            set.SetItems.Add(free);
            // With CurrencyType NONE and no cost given, the recipe is a second record in the same
            // stream, written right after the set.
            var recipe = new IAPContainer { ID = 3, CurrencyType = CurrencyType.NONE, Type = IAPContainer.EntityTypes.RECIPE, EntityID = 12, Amount = 1 };

            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            set.Save(writer);
            recipe.Save(writer);
            // The trailing -7 is a marker: reading it back at the end proves the two Load calls
            // consumed exactly the bytes their Save calls wrote, no more and no less.
            writer.Write(-7);
            stream.Position = 0;
            var reader = new BinaryReader(stream);
            var loadedSet = new IAPContainer();
            loadedSet.SupportedGameModes.Add(GameModes.BATTLE); // reloading into a used instance drops old modes
            loadedSet.Load(reader);
            var loadedRecipe = new IAPContainer();
            loadedRecipe.Load(reader);

            Assert.Equal(-7, reader.ReadInt32());
            Assert.Equal((1, CurrencyType.CRYSTALS, 30, 5, true, "pack"), (loadedSet.ID, loadedSet.CurrencyType, loadedSet.CostInVirtualCurrency, loadedSet.Cooldown, loadedSet.IsSpecialOffer, loadedSet.SetIconName));
            Assert.Equal(new[] { GameModes.STORY, GameModes.SURVIVAL }.ToHashSet(), loadedSet.SupportedGameModes);
            IAPContainer loadedFree = Assert.Single(loadedSet.SetItems);
            // The free item was given a cost of 999 but comes back with 0, because a NONE currency
            // writes no cost, so the loaded object keeps its default.
            Assert.Equal((2, CurrencyType.NONE, 0, IAPContainer.EntityTypes.ITEM, 11, 4), (loadedFree.ID, loadedFree.CurrencyType, loadedFree.CostInVirtualCurrency, loadedFree.Type, loadedFree.EntityID, loadedFree.Amount));
            Assert.Equal((3, IAPContainer.EntityTypes.RECIPE, 12, 1), (loadedRecipe.ID, loadedRecipe.Type, loadedRecipe.EntityID, loadedRecipe.Amount));
        }

        [Fact]
        public void GlobalTasksAreListedByTheWindowsPriorityNotByTypeNumber()
        {
            var types = new[] { TaskTypes.PICK_MUSHROOMS, TaskTypes.LEARN_RECIPE, TaskTypes.KILL_MOB, TaskTypes.EQUIP_ARMOR, TaskTypes.WOOD, TaskTypes.EAT };
            // Each task has only its Type set, so the comparator's order can rest on nothing else.
            var tasks = types.Select(t => new GlobalTaskData(null) { Type = t }).ToList();
            tasks.Sort(GlobalTasksWindow.GlobalTasksComparator);
            // The expected order is WOOD, EQUIP_ARMOR, KILL_MOB, EAT, LEARN_RECIPE,
            // PICK_MUSHROOMS, which differs from the order the tasks were given in.
            Assert.Equal(new[] { TaskTypes.WOOD, TaskTypes.EQUIP_ARMOR, TaskTypes.KILL_MOB, TaskTypes.EAT, TaskTypes.LEARN_RECIPE, TaskTypes.PICK_MUSHROOMS }, tasks.Select(t => t.Type));
        }

        [Fact]
        public void HelperGroupAppliesItsOperationToEachNeighbourPairAndNotInvertsACondition()
        {
            var group = new GameObject("helper group").AddComponent<HelperConditionsGroup>();
            // Both helpers make the same PLAYER_LEVEL condition; they differ only by NOT, which
            // flips its result, so one passes and the other fails.
            Condition Passing() => new Condition(group, ConditionTypes.PLAYER_LEVEL);
            Condition Failing() => new Condition(group, ConditionTypes.PLAYER_LEVEL) { NOT = true };

            // An empty group evaluates to false, and so does a group with a single failing
            // condition.
            Assert.False(group.GetEvaluationResult(true));
            group.ConditionsList.Add(Failing());
            Assert.False(group.GetEvaluationResult(true));

            // true XOR false, then false XOR true: each pair differs, so the group passes (a running total would not).
            group.ConditionsList.Clear();
            group.ConditionsList.AddRange(new[] { Passing(), Failing(), Passing() });
            group.Operation = Operations.XOR;
            Assert.True(group.GetEvaluationResult(true));
            // Under AND, both neighbour pairs hold a false member, so the group fails. Under OR,
            // each pair has a true member, so it passes.
            group.Operation = Operations.AND;
            Assert.False(group.GetEvaluationResult(true));
            group.Operation = Operations.OR;
            Assert.True(group.GetEvaluationResult(true));
        }

        [Fact]
        public void HelperGroupLoadsEachConditionBackAsItsOwnType()
        {
            var group = new GameObject("helper group").AddComponent<HelperConditionsGroup>();
            group.Operation = Operations.OR;
            // The conditions are three different subclasses, and each carries its own fields, so a
            // load that rebuilt only the base Condition would lose them.
            group.ConditionsList.Add(new PlayerLevelCondition(group, ConditionTypes.PLAYER_LEVEL) { NOT = true, Mode = ValueComparisonCondition.Modes.PERCENTS, ComparisonType = ComparisonTypes.MORE, Value = 5 });
            group.ConditionsList.Add(new IsTutorialOverCondition(group, ConditionTypes.IS_TUTORIAL_OVER));
            group.ConditionsList.Add(new DebuffsCountCondition(group, ConditionTypes.DEBUFFS_COUNT) { DebuffType = Debuffs.DebuffType.ACCURACYDOWN, IsBuff = true });
            var stream = new MemoryStream();
            group.Save(new BinaryWriter(stream));

            stream.Position = 0;
            var loaded = new GameObject("loaded group").AddComponent<HelperConditionsGroup>();
            loaded.Load(new BinaryReader(stream));

            Assert.Equal(Operations.OR, loaded.Operation);
            Assert.Equal(3, loaded.ConditionsList.Count);
            var level = Assert.IsType<PlayerLevelCondition>(loaded.ConditionsList[0]);
            // Owner is the loading group, not the one that saved, so Load reattaches every
            // condition to the instance reading it.
            Assert.Equal((true, ValueComparisonCondition.Modes.PERCENTS, ComparisonTypes.MORE, 5f, loaded), (level.NOT, level.Mode, level.ComparisonType, level.Value, level.Owner));
            Assert.IsType<IsTutorialOverCondition>(loaded.ConditionsList[1]);
            var buffs = Assert.IsType<DebuffsCountCondition>(loaded.ConditionsList[2]);
            Assert.Equal((Debuffs.DebuffType.ACCURACYDOWN, true), (buffs.DebuffType, buffs.IsBuff));
            // The load stops exactly at the end of the stream, so nothing the group wrote is left
            // unread.
            Assert.Equal(stream.Length, stream.Position);
        }

        [Fact]
        public void RatePromptComesOnTheSecondOrThirdDayThenTwiceMoreAndStops()
        {
            var data = new GlobalPlayerData();
            // On a fresh profile, day 3 prompts but day 2 does not; once the tutorial is
            // completed, day 2 prompts too.
            Assert.True(data.CanRateGame(3));
            Assert.False(data.CanRateGame(2));
            data.WasTutorialModeCompleted = true;
            Assert.True(data.CanRateGame(2));

            // Each failed report pushes the prompt later: after the first, day 2 no longer prompts
            // but day 5 does; after the second, day 7 does.
            data.ProcessReportFail();
            Assert.False(data.CanRateGame(2));
            Assert.True(data.CanRateGame(5));
            data.ProcessReportFail();
            Assert.True(data.CanRateGame(7));
            data.ProcessReportFail();
            // The third failure sets NextRateDay to -1, and a fourth leaves it at -1, so the
            // prompt stops for good.
            Assert.Equal(-1, data.NextRateDay);
            data.ProcessReportFail();
            Assert.Equal(-1, data.NextRateDay);

            // Once the player has rated, even a NextRateDay matching the asked day gives no
            // prompt.
            data.HasPlayerRatedGame = true;
            data.NextRateDay = 5;
            Assert.False(data.CanRateGame(5));
        }
    }
}
