using System.Reflection;
using UnityEngine;
using Xunit;

namespace Tests.Client
{
    public class LevelWorldTests : ClientHost
    {
        private static bool NoExceptionInLevel() =>
            !EngineHost.LogLines.ToArray().SkipWhile(l => !l.Contains("host: level '")).Any(l => l.StartsWith("[Exception]"));

        private static GameObject Box(string name, int layer, Vector3 position, Vector3 size)
        {
            var go = new GameObject(name) { layer = layer };
            go.transform.position = position;
            go.AddComponent<BoxCollider>().size = size;
            return go;
        }

        [Fact]
        public void ThePlayersRaysFindTheGroundTheWaterAndARoofOnItsLayer()
        {
            StartInStoryLevel(untilPlayerIsReady: true);
            FPSPlayer fps = FPSPlayer.Instance;
            Vector3 at = fps.CachedTransform.position;
            // The level's ground is under the player, its pond ahead; a roof on another layer is not a house.
            bool inWater, inPuddle; float depth; var zone = WaterFreeZoneTrigger.ZoneTypes.WATER;
            fps.GetWaterSpeedModifier(new Vector3(0f, 0f, 25f), out inWater, out inPuddle, out depth, ref zone);
            Assert.True(inWater);
            Assert.Equal(1.5f, depth, 3);
            GameObject roof = Box("roof building", Layers.ObjectsLayerIndex, at + Vector3.up * 4f, new Vector3(6f, 0.2f, 6f));
            EngineHost.RunFrames(10);
            Assert.False(fps.IsInsideTheHouse);
            roof.layer = Layers.WorldCollisionLayerIndex;
            Assert.True(RunUntil(() => fps.IsInsideTheHouse));
            Assert.True(NoExceptionInLevel());
        }
    

        // The story level, past its first view, with the shop's item in the player's inventory.
        private Player InLevelHolding(int itemID, int amount)
        {
            StartInStoryLevel(untilPlayerIsReady: true);
            Assert.True(RunUntil(() => !FPSPlayer.IsObserverMode, 15f));
            Item item = ShopsManager.S.GetAnyShopItem(itemID).Clone();
            item.Amount = amount;
            GameClient.player.Inventory.AddItem(item);
            return GameClient.player;
        }

        // The player steps away from the spawner's mobs (out of their hearing).
        private static void AwayFromTheSpawner() => FPSPlayer.Instance.TeleportToPosition(new Vector3(-60f, 0f, -60f));

        // A mob (health on the NPC layer) standing the distance ahead of the player's view.
        private static CharacterDamage MobAhead(float distance)
        {
            Transform view = FPSPlayer.Instance.mainCamTransform;
            var mob = new GameObject("mob") { layer = Layers.NPCsLayerIndex };
            mob.transform.position = view.position + view.forward * distance - Vector3.up;
            mob.AddComponent<CapsuleCollider>();
            NPCAttack attack = mob.AddComponent<NPCAttack>();
            attack.damage = 2f;
            attack.minDamageDelta = attack.maxDamageDelta = 0.5f;
            return mob.AddComponent<CharacterDamage>();
        }

        // The mob of the ID that the story map's spawner placed (zone 1700: a wolf, 1, and a bear, 2).
        internal static CharacterDamage SpawnedMob(int id)
        {
            Assert.True(RunUntil(() => UnityEngine.Object.FindObjectsOfType<CharacterDamage>().Any(c => c.ID == id)));
            return UnityEngine.Object.FindObjectsOfType<CharacterDamage>().First(c => c.ID == id);
        }

        // A rifle lying in the level is picked up: it is equipped and taken in hand.
        private static WeaponItem RifleInHand(Player player)
        {
            PickupObject pickup = new GameObject("rifle").AddComponent<PickupObject>();
            pickup.SetItemData(ShopsManager.S.GetAnyShopItem(1703).Clone());
            pickup.TryToPickItem();
            WeaponItem rifle = (WeaponItem)player.Inventory.GetItemsByID(1703)[0];
            PlayerWeapons weapons = FPSPlayer.Instance.weaponObj.GetComponent<PlayerWeapons>();
            Assert.True(RunUntil(() => weapons.currentWeapon == 1 && !weapons.switching && weapons.weaponOrder[1].WeaponItem == rifle));
            return rifle;
        }

        [Fact]
        public void TheFistsSwingAndHitAMobAhead()
        {
            StartInStoryLevel(untilPlayerIsReady: true);
            Assert.True(RunUntil(() => !FPSPlayer.IsObserverMode, 15f)); // the story's first view of the level
            AwayFromTheSpawner();
            CharacterDamage near = MobAhead(1.2f), far = MobAhead(8f);
            HUD.Instance.FireButton.SendMessage("OnPress", true);
            Assert.True(RunUntil(() => near.hitPoints < 100f, 5f));
            Assert.Equal(100f, far.hitPoints);
            Assert.True(NoExceptionInLevel());
        }
    

        [Fact]
        public void TheHUDsMoveStickHeldOffItsCentreWalksThePlayerThatWayAndADragElsewhereTurnsTheView()
        {
            StartInStoryLevel(untilPlayerIsReady: true);
            Assert.True(RunUntil(() => !FPSPlayer.IsObserverMode, 15f));
            AwayFromTheSpawner();
            FPSPlayer fps = FPSPlayer.Instance;
            SmoothMouseLook look = fps.FPSWalkerComponent.SmoothMouseLookComponent;
            Vector3 right = fps.mainCamTransform.right, forward = Vector3.Cross(right, Vector3.up);
            // Off a phone the pointer is the mouse's left button: held on the screen, on the stick, right of its centre, then
            // left of it and below it, within its radius: the player walks right, left and back.
            Vector2 stick = (Vector2)HUD.Instance.JoystickBackground.cachedTransform.localPosition * UIRoot.LogicalMultiplier;
            foreach (Vector2 push in new[] { Vector2.right, Vector2.left, Vector2.down })
            {
                Vector3 start = fps.CachedTransform.position;
                Input.mousePosition = stick + push * HUD.Instance.MoveStickRadius * 0.8f;
                Assert.True(new Rect(0f, 0f, Screen.width, Screen.height).Contains(Input.mousePosition));
                Input.SetKey(KeyCode.Mouse0, true);
                EngineHost.RunFor(1f);
                Input.SetKey(KeyCode.Mouse0, false);
                EngineHost.RunFrames(1);
                Assert.True(Vector3.Dot(fps.CachedTransform.position - start, push.x * right + push.y * forward) > 1f);
            }
            // Released, then pressed elsewhere and dragged rightwards: the view turns right.
            float yaw = look.rotationX;
            Input.mousePosition = stick + new Vector2(Screen.width / 2f, Screen.height / 2f);
            Input.SetKey(KeyCode.Mouse0, true);
            for (int i = 0; i < 10; i++, EngineHost.RunFrames(1))
                Input.mousePosition += Vector3.right * 10f;
            Input.SetKey(KeyCode.Mouse0, false);
            Assert.True(look.rotationX > yaw + 5f);
            Assert.True(NoExceptionInLevel());
        }

        [Fact]
        public void TheSpawnedMobsHearAShotRunToThePlayerAndStrikeItFromTheirOwnAttackRanges()
        {
            StartInStoryLevel(untilPlayerIsReady: true);
            Assert.True(RunUntil(() => !FPSPlayer.IsObserverMode, 15f));
            FPSPlayer fps = FPSPlayer.Instance;
            Vector3 at = fps.CachedTransform.position;
            // The wolf (attack range 2 in its description) 10 m away, the bear (15, and hearing 24 m) 23 m away.
            CharacterDamage wolf = SpawnedMob(1), bear = SpawnedMob(2);
            wolf.CachedTransform.position = at + Vector3.right * 10f;
            bear.CachedTransform.position = at - Vector3.right * 23f;
            float hp = fps.hitPoints;
            // A shot at the player's place, heard 30 m around: both run up to their reach and strike.
            AI.OnHeardSound(new HeardSoundData(30f, at, 10f, 150f, false));
            Assert.True(RunUntil(() => fps.hitPoints < hp && Vector3.Distance(wolf.CachedTransform.position, at) <= 2.01f
                && Vector3.Distance(bear.CachedTransform.position, at) <= 15.01f, 10f));
            EngineHost.RunFor(1f);
            Assert.InRange(Vector3.Distance(wolf.CachedTransform.position, at), 1.99f, 2.01f);
            Assert.InRange(Vector3.Distance(bear.CachedTransform.position, at), 14.99f, 15.01f);
            Assert.True(NoExceptionInLevel());
        }
    

        [Fact]
        public void TheStreamingGridLoadsTheChunksAroundTheSavedPosition()
        {
            StartInStoryLevel(untilPlayerIsReady: true);
            // The player moves off, and the level is entered again (the position is saved as it is left).
            FPSPlayer first = FPSPlayer.Instance;
            first.TeleportToPosition(new Vector3(20f, 0f, -40f));
            GameClient.S.LoadScene("story", true);
            Assert.True(RunUntil(() => FPSPlayer.Instance != null && FPSPlayer.Instance != first && FPSPlayer.Instance.IsInitialized));
            Assert.Equal(new Vector3(20f, 0f, -40f), FPSPlayer.Instance.CachedTransform.position);
            GridStreaming grid = GridStreaming.S;
            Assert.NotNull(grid);
            // All nine chunks lie within the view distance of the player near the middle: each is placed and adds 1 %.
            Assert.True(RunUntil(() => grid.transform.childCount == 9));
            Assert.Equal(35 + 9, LoadingScreenController.Instance.Percent);
            Assert.True(NoExceptionInLevel());
        }
    

        // Past the build check the launcher lets the fog of war load (and so the level's world be saved as it is left); then
        // the story level (or the mode's) is entered as the menu does (as StartInStoryLevel does).
        private void EnterTheStoryLevelPastTheBuildCheck(global::CommonNetwork.GameModes mode = global::CommonNetwork.GameModes.STORY)
        {
            // A new process has no save problem to report yet.
            FPSPlayer.ReportCorruptedSpawnerSave = FPSPlayer.ReportCorruptedSave = FPSPlayer.ReportSaveVersionsMismatch = FPSPlayer.ReportCorruptedGlobalSave = false;
            FPSPlayer.ReportCorruptedSaveCheckpointRecovery = FPSPlayer.ReportFailedIAPTransactionsRecovery = FPSPlayer.ReportSuccessfulIAPTransactionsRecovery = false;
            Host.Start();
            Assert.True(RunUntil(() => StartupNetworkSyncronization.SyncResult == true));
            PastTheBuildCheck();
            GameLauncher.IsFogOfWarLoadingAllowed = true;
            MapDescription map = MapsDescriptions.S.GetFirstMapByMode(mode);
            GlobalPlayerData.S.CurrentGameMode = map.Mode;
            GlobalPlayerData.S.CurrentMapID = map.ID;
            Application.LoadLevelAsync(Useful.GetSceneNameToLoad());
            Assert.True(RunUntil(() => FPSPlayer.Instance != null && FPSPlayer.Instance.IsInitialized));
        }

        [Theory]
        [InlineData(global::CommonNetwork.GameModes.STORY2)]
        [InlineData(global::CommonNetwork.GameModes.SURVIVAL)]
        [InlineData(global::CommonNetwork.GameModes.SURVIVAL2)]
        public void TheOtherModesNewGamesSpawnTheirMapsMobsAndPickupsAndRunWithTheirZones(global::CommonNetwork.GameModes mode)
        {
            // Each map's spawner file places zone 1700's two mobs and two pickups; a secondary map's level runs with its
            // radiation and the zone of its type.
            EnterTheStoryLevelPastTheBuildCheck(mode);
            Assert.True(RunUntil(() => UnityEngine.Object.FindObjectsOfType<CharacterDamage>().Length == 2 && UnityEngine.Object.FindObjectsOfType<PickupObject>().Length == 2));
            EngineHost.RunFor(5f);
            Assert.False(Logged("no data for map"));
            Assert.True(NoExceptionInLevel());
        }

        [Fact]
        public void TheStoryMapsSpawnerPlacesItsMobsAndPickupsWhichTheSaveAndReloadTestKeeps()
        {
            EnterTheStoryLevelPastTheBuildCheck();
            // Spawn zone 1700 of the map's spawner file: a wolf, a bear and two bundles of firewood, once.
            Assert.True(RunUntil(() => UnityEngine.Object.FindObjectsOfType<CharacterDamage>().Length == 2 && UnityEngine.Object.FindObjectsOfType<PickupObject>().Length == 2));
            Assert.Equal(new[] { 1, 2 }, UnityEngine.Object.FindObjectsOfType<CharacterDamage>().Select(c => c.ID).OrderBy(id => id));
            Assert.All(UnityEngine.Object.FindObjectsOfType<PickupObject>(), p => Assert.Equal(1, p.GetItemData().ID));
            // Each round saves the spawned world (spawn.bin) and the fog of the map's zone, and loads them back unharmed.
            // The first save is one from before the spawner ids (the spawner system's renewal): its re-entry respawns the map's file.
            MasterSpawner.S.SpawnersIDs.Clear();
            GameClient.S.StartSaveLoadTest(3);
            Assert.True(RunUntil(() => EngineHost.LogLines.ToArray().Count(l => l.Contains("host: level 'story' loaded")) == 4, 40f));
            string mode = System.IO.Path.Combine(Host.DocumentsFolder, "STORY");
            Assert.True(System.IO.File.Exists(System.IO.Path.Combine(mode, "spawn.bin")));
            Assert.True(System.IO.File.Exists(System.IO.Path.Combine(mode, "fogOfWar_1.bin")));
            Assert.False(FPSPlayer.ReportCorruptedSpawnerSave);
            Assert.False(Logged("no data for map") || Logged("error occured while testloading"));
            // The world respawned from the map's file holds its quest activation trigger too.
            Assert.False(Logged("No loadable data for SpawnZones/"));
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<QuestSystemActivationTrigger>());
            Assert.True(NoExceptionInLevel());
        }

        [Fact]
        public void AThrowingStoneIsThrownAtAMobAhead()
        {
            Player player = InLevelHolding(1701, 2);
            AwayFromTheSpawner();
            CharacterDamage mob = MobAhead(10f);
            UIThrowableButton button = HUD.Instance.ThrowableButtons[0];
            Assert.True(RunUntil(() => button.Visible && button.CurrentItem != null && button.CurrentItem.ID == 1701));
            // A press and release of the throwable button throws one stone from the hands.
            button.SendMessage("OnPress", true);
            button.SendMessage("OnPress", false);
            Assert.True(RunUntil(() => UnityEngine.Object.FindObjectOfType<Throwable>() != null, 5f));
            Assert.Equal(1, player.Inventory.GetItemsByID(1701).Sum(i => i.Amount));
            Assert.True(RunUntil(() => mob.hitPoints < 100f, 5f));
            Assert.False(Logged("can't be loaded"));
            Assert.True(NoExceptionInLevel());
        }
    

        [Fact]
        public void AThrownStoneWalkedToIsBackInTheInventory()
        {
            Player player = InLevelHolding(1701, 1);
            AwayFromTheSpawner();
            UIThrowableButton button = HUD.Instance.ThrowableButtons[0];
            Assert.True(RunUntil(() => button.Visible && button.CurrentItem != null && button.CurrentItem.ID == 1701));
            button.SendMessage("OnPress", true);
            button.SendMessage("OnPress", false);
            Throwable stone = null;
            Assert.True(RunUntil(() => (stone = UnityEngine.Object.FindObjectOfType<Throwable>()) != null, 5f));
            Assert.Equal(0, player.Inventory.GetTotalAmount(1701));
            // Once it lies where it fell, the player walks there and takes it back.
            Assert.True(RunUntil(() => stone.transform.position == stone.TargetPosition, 5f));
            StartNetworkMenuTests.WalkTo(new Vector3(stone.TargetPosition.x, FPSPlayer.Instance.CachedTransform.position.y, stone.TargetPosition.z));
            Assert.True(RunUntil(() => stone == null && player.Inventory.GetTotalAmount(1701) == 1, 5f));
            Assert.True(NoExceptionInLevel());
        }
    

        [Fact]
        public void TheLevelsAnomalyStandsInItsZoneAndHurtsThePlayerAndAMobWhoWalkInAndNoOneAtTheStartRegeneratedItStaysThere()
        {
            StartInStoryLevel(untilPlayerIsReady: true);
            Assert.True(RunUntil(() => !FPSPlayer.IsObserverMode, 15f));
            Assert.Equal(1, Anomalies.RandomAnomaly.AnomaliesList.size);
            Vector3 at = Anomalies.RandomAnomaly.AnomaliesList[0].CachedTransform.position;
            Assert.InRange(at.x, -10f, 10f);
            Assert.InRange(at.z, -30f, -10f);
            // The player at the start is not in it; the player and the level's wolf that walk in are hurt.
            FPSPlayer fps = FPSPlayer.Instance;
            float hp = fps.hitPoints;
            StartNetworkMenuTests.WalkTo(fps.CachedTransform.position);
            EngineHost.RunFor(3f);
            Assert.Equal(hp, fps.hitPoints);
            // Regenerated (as an outburst does), it stays in its zone.
            Anomalies.RandomAnomaly.ReGenerateAnomalies();
            at = Anomalies.RandomAnomaly.AnomaliesList[0].CachedTransform.position;
            Assert.InRange(at.x, -10f, 10f);
            Assert.InRange(at.z, -30f, -10f);
            CharacterDamage wolf = SpawnedMob(1);
            StartNetworkMenuTests.WalkTo(at);
            StartNetworkMenuTests.WalkTo(at, wolf.GetComponent<Collider>());
            Assert.True(RunUntil(() => fps.hitPoints < hp && wolf.hitPoints < wolf.defaultHitPoints, 5f));
            Assert.True(NoExceptionInLevel());
        }
    

        [Fact]
        public void FishingIsAllowedFacingThePondAndACatchRollsTheDefaultDropList()
        {
            StartInStoryLevel(untilPlayerIsReady: true);
            FPSPlayer fps = FPSPlayer.Instance;
            // The pond in clear sight: the spawner's mobs, which may stand in it, are taken away.
            SpawnedMob(2);
            foreach (CharacterDamage mob in UnityEngine.Object.FindObjectsOfType<CharacterDamage>())
                UnityEngine.Object.Destroy(mob.gameObject);
            // 15 m short of the pond, facing it: the cast lands on water deep enough; 15 m to its side, on the ground.
            fps.MoveAndRotate(new Vector3(0f, 0f, 5f), Vector3.zero);
            Assert.True(FishingRod.IsFishingAllowed());
            fps.MoveAndRotate(new Vector3(15f, 0f, 5f), Vector3.zero);
            Assert.False(FishingRod.IsFishingAllowed());
            // A rod picked up facing the pond is taken in hand; cast away from the water, it is refused.
            Assert.True(RunUntil(() => !FPSPlayer.IsObserverMode, 15f));
            fps.MoveAndRotate(new Vector3(0f, 0f, 5f), Vector3.zero);
            PickupObject pickup = new GameObject("rod").AddComponent<PickupObject>();
            pickup.SetItemData(ShopsManager.S.GetAnyShopItem(1750).Clone());
            pickup.TryToPickItem();
            PlayerWeapons weapons = fps.weaponObj.GetComponent<PlayerWeapons>();
            Assert.True(RunUntil(() => weapons.currentWeapon == 2 && !weapons.switching));
            fps.MoveAndRotate(new Vector3(15f, 0f, 5f), Vector3.zero);
            EngineHost.RunFor(1f); // the rod raised
            HUD.Instance.FireButton.SendMessage("OnPress", true);
            Assert.True(RunUntil(() => HUD.Instance.InfoMessageLabel.text == Locale.Instance.Get("UI/Fishing/CantFishNoWater")));
            HUD.Instance.FireButton.SendMessage("OnPress", false);
            // A tap of fire facing the pond casts: a bite, and the catch rolls the default drop list into the inventory.
            fps.MoveAndRotate(new Vector3(0f, 0f, 5f), Vector3.zero);
            EngineHost.RunFor(1f);
            HUD.Instance.FireButton.SendMessage("OnPress", true);
            EngineHost.RunFrames(2);
            HUD.Instance.FireButton.SendMessage("OnPress", false);
            Assert.True(RunUntil(() => GameClient.player.Inventory.GetItemsByID(1704) != null, 5f));
            Assert.Equal(1, GameClient.player.Inventory.GetItemsByID(1704).Sum(i => i.Amount));
            Assert.Equal(1, GameClient.player.PlayerStatistics.TotalCaughtFishCount);
            Assert.False(Logged("can't be loaded"));
            Assert.True(NoExceptionInLevel());
        }
    

        [Fact]
        public void ARifleTakenInHandFiresAtAMobSpendingAmmoAndWearing()
        {
            Player player = InLevelHolding(1702, 10);
            WeaponItem rifle = RifleInHand(player);
            AwayFromTheSpawner();
            CharacterDamage mob = MobAhead(20f);
            HUD.Instance.FireButton.SendMessage("OnPress", true);
            Assert.True(RunUntil(() => mob.hitPoints < 100f, 10f));
            HUD.Instance.FireButton.SendMessage("OnPress", false);
            Assert.True(player.Inventory.GetItemsByID(1702).Sum(i => i.Amount) < 10);
            Assert.True(rifle.Durability < 1f);
            Assert.False(Logged("can't be loaded"));
            Assert.True(NoExceptionInLevel());
        }
    

        [Fact]
        public void ARifleShotAtASpawnedMobsHeadHurtsIt()
        {
            Player player = InLevelHolding(1702, 10);
            RifleInHand(player);
            CharacterDamage wolf = SpawnedMob(1), bear = SpawnedMob(2);
            // Away from the spawner, the wolf stands on the ground 8 m to the body's right, the bear 8 m ahead of it; the
            // player turns the view (as the mouse look does) onto the wolf's head (1.75 m up), out of the auto-aim's cone.
            AwayFromTheSpawner();
            FPSPlayer fps = FPSPlayer.Instance;
            wolf.CachedTransform.position = fps.CachedTransform.position + Vector3.right * 8f;
            bear.CachedTransform.position = fps.CachedTransform.position + Vector3.forward * 8f;
            Vector3 head = wolf.CachedTransform.position + Vector3.up * 1.75f;
            fps.FPSWalkerComponent.SmoothMouseLookComponent.SetRotation(Quaternion.LookRotation(head - fps.mainCamTransform.position).eulerAngles);
            HUD.Instance.FireButton.SendMessage("OnPress", true);
            Assert.True(RunUntil(() => player.PlayerStatistics.TotalHeadshotsCount > 0, 10f));
            HUD.Instance.FireButton.SendMessage("OnPress", false);
            Assert.True(wolf.hitPoints < wolf.defaultHitPoints);
            Assert.Equal(bear.defaultHitPoints, bear.hitPoints); // out of view
            // The headshot labels hide after their animation (2 s); the next headshot shows one of them again.
            EngineHost.RunFor(0.5f);
            ThreeDimensionalLabel[] shown = UnityEngine.Object.FindObjectsOfType<ThreeDimensionalLabel>().Where(l => l.Label.text == "Headshot!").ToArray();
            Assert.NotEmpty(shown);
            Assert.True(RunUntil(() => !shown.Any(l => l.Visible), 3f));
            HUD.Instance.FireButton.SendMessage("OnPress", true);
            Assert.True(RunUntil(() => shown.Any(l => l.Visible), 5f));
            Assert.True(NoExceptionInLevel());
        }

        [Fact]
        public void ASpawnedBearStandingAheadIsHitByTheAimedRounds()
        {
            Player player = InLevelHolding(1702, 5);
            RifleInHand(player);
            CharacterDamage bear = SpawnedMob(2);
            // Away from the wolf, the bear stands on the ground 20 m ahead: the rounds are aimed at its middle.
            AwayFromTheSpawner();
            bear.CachedTransform.position = FPSPlayer.Instance.CachedTransform.position + Vector3.forward * 20f;
            HUD.Instance.FireButton.SendMessage("OnPress", true);
            Assert.True(RunUntil(() => bear.hitPoints < bear.defaultHitPoints, 10f));
            HUD.Instance.FireButton.SendMessage("OnPress", false);
            Assert.True(NoExceptionInLevel());
        }

        [Fact]
        public void AMobKilledAndAnItemTakenStayGoneWhenTheLevelIsEnteredAgain()
        {
            EnterTheStoryLevelPastTheBuildCheck();
            SpawnedMob(1).ApplyDamage(1000f, Vector3.zero, null, Debuffs.DamageType.PHYSICAL, 0f, true);
            Assert.True(RunUntil(() => UnityEngine.Object.FindObjectsOfType<PickupObject>().Length == 2));
            StartNetworkMenuTests.WalkTo(new Vector3(0f, 0f, 2f)); // the quest system's trigger, where the items lie: its first quest
            QuestTests.DismissInfoBox();
            // The player walks up to one from the side away from the other, just within the 2 m reach of the first only.
            Vector3[] lying = UnityEngine.Object.FindObjectsOfType<PickupObject>().Select(p => p.transform.position).ToArray();
            StartNetworkMenuTests.WalkTo(lying[0] + (lying[0] - lying[1]).normalized * 1.9f);
            Assert.True(RunUntil(() => UnityEngine.Object.FindObjectsOfType<CharacterDamage>().Length == 1 && UnityEngine.Object.FindObjectsOfType<PickupObject>().Length == 1));
            // The level is left by its zone exit (the spawned world is saved as it is left); a save in the base leaves that
            // world's file as it was, and the level is entered again from there.
            StartNetworkMenuTests.WalkTo(UnityEngine.Object.FindObjectOfType<MapLoader>().transform.position + Vector3.down);
            Assert.True(RunUntil(() => Application.loadedLevelName == GameClient.BaseMapName && FPSPlayer.Instance != null && FPSPlayer.Instance.IsInitialized));
            string spawn = System.IO.Path.Combine(Host.DocumentsFolder, "STORY", "spawn.bin");
            byte[] left = System.IO.File.ReadAllBytes(spawn);
            GameClient.S.saveData();
            Assert.Equal(left, System.IO.File.ReadAllBytes(spawn));
            FPSPlayer first = FPSPlayer.Instance;
            GameClient.S.LoadScene("story", true);
            Assert.True(RunUntil(() => FPSPlayer.Instance != null && FPSPlayer.Instance != first && FPSPlayer.Instance.IsInitialized));
            Assert.True(RunUntil(() => UnityEngine.Object.FindObjectsOfType<CharacterDamage>().Length > 0 && UnityEngine.Object.FindObjectsOfType<PickupObject>().Length > 0));
            EngineHost.RunFor(2f);
            Assert.Equal(new[] { 2 }, UnityEngine.Object.FindObjectsOfType<CharacterDamage>().Select(c => c.ID));
            Assert.Single(UnityEngine.Object.FindObjectsOfType<PickupObject>());
            Assert.True(NoExceptionInLevel());
        }

        [Fact]
        public void WithManualPickupChosenInTheSettingsAnItemLyingInReachIsTakenByTheHUDsPickupButton()
        {
            EnterTheStoryLevelPastTheBuildCheck();
            Assert.True(RunUntil(() => !FPSPlayer.IsObserverMode, 15f)); // the story's first view of the level
            StartNetworkMenuTests.WalkTo(new Vector3(0f, 0f, 2f)); // the quest system's trigger, where the items lie: its first quest
            QuestTests.DismissInfoBox();
            HUD.Instance.PauseButton.SendMessage("OnClick");
            TutorialTests.Press(LevelWindowsTests.Opened<UIIngameMenuWindow>(), "UI/IngameMenu/SettingsWindow");
            SettingsWindow settings = LevelWindowsTests.Opened<SettingsWindow>();
            settings.AutomaticLootPickupCheckBox.SendMessage("OnClick");
            settings.CloseButton.SendMessage("OnClick");
            LevelWindowsTests.Opened<UIIngameMenuWindow>().CloseButton.SendMessage("OnClick");
            Assert.True(RunUntil(() => UIWindowsManager.TopWindow == null && !UIWindowsManager.IsAnimating));
            // Walked up to a metre short of an item, within reach, the items stay until the button is pressed; it takes one.
            Func<int> lying = () => UnityEngine.Object.FindObjectsOfType<PickupObject>().Length;
            Assert.True(RunUntil(() => lying() == 2));
            StartNetworkMenuTests.WalkTo(UnityEngine.Object.FindObjectOfType<PickupObject>().transform.position + Vector3.back);
            Assert.True(RunUntil(() => HUD.Instance.LootPickupButton.Visible));
            Assert.Equal(2, lying());
            HUD.Instance.LootPickupButton.SendMessage("OnClick");
            Assert.True(RunUntil(() => lying() == 1));
            Assert.True(NoExceptionInLevel());
        }

        [Fact]
        public void TheWolfKilledByThePlayerIsNamedInItsPopupCountedOnTheStatisticsTabAndPaysItsSkillPoints()
        {
            StartInStoryLevel(untilPlayerIsReady: true);
            AwayFromTheSpawner();
            // Game time runs fast past the minute-long message of the failed genuineness check, which holds back any other.
            Func<string[]> shown = () => HUD.Instance.GetComponentsInChildren<UIPopupLabel>().Where(p => p.Visible).Select(p => p.Label.text).ToArray();
            Time.timeScale = 30f;
            Assert.True(RunUntil(() => !shown().Any(t => t.Contains("genuine"))));
            Time.timeScale = 1f;
            CharacterDamage wolf = SpawnedMob(1);
            int points = wolf.skillPoints;
            Assert.True(points > 0);
            wolf.ApplyDamage(1000f, Vector3.zero, null, Debuffs.DamageType.PHYSICAL, 0f, true);
            string killed = null;
            Assert.True(RunUntil(() => (killed = shown().FirstOrDefault(t => t.Contains("Infected") || t.Contains("KilledMob"))) != null, 5f));
            Assert.Equal("Infected killed", killed);

            // The pause menu's journal, its statistics tab: the wolf's points pooled beside the balance on the first row.
            HUD.Instance.PauseButton.SendMessage("OnClick");
            TutorialTests.Press(LevelWindowsTests.Opened<UIIngameMenuWindow>(), "UI/IngameMenu/TasksWindow");
            GlobalTasksWindow journal = LevelWindowsTests.Opened<GlobalTasksWindow>();
            journal.FilterButtonsGroup.GetComponentsInChildren<UICheckButton>().Single(t => (GlobalTasksWindow.Filters)t.UserData == GlobalTasksWindow.Filters.STATISTICS).SendMessage("OnClick");
            Func<string, string> row = name => journal.StatisticsListView.GetComponentsInChildren<UICharacteristic>().Single(r => r.Visible && r.NameLabel.text == Locale.Instance.Get(name)).ValueLabel.text;
            Assert.Equal(GlobalPlayerData.S.SkillPoints + " (+" + points + ")", row("UI/Statistics/TotalSkillPoints"));
            // The player drags the rows down to the kills' row: one.
            object list = typeof(GlobalTasksWindow).GetField("statisticsList", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(journal);
            var items = (BetterList<StatisticsListConfigurator>)list.GetType().GetField("items", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(list);
            list.GetType().GetMethod("ScrollToItem").Invoke(list, new object[] { items.ToArray().Single(i => i.Title == Locale.Instance.Get("UI/Statistics/TotalMobsKilled")) });
            Assert.Equal("1", row("UI/Statistics/TotalMobsKilled"));
            Assert.True(NoExceptionInLevel());
        }

        [Fact]
        public void AFistSwingHitsASpawnedMobStandingRightAgainstThePlayer()
        {
            StartInStoryLevel(untilPlayerIsReady: true);
            Assert.True(RunUntil(() => !FPSPlayer.IsObserverMode, 15f));
            CharacterDamage wolf = SpawnedMob(1);
            // Away from the bear, the wolf stands on the ground 0.3 m ahead: its body holds the view, where the swing's sphere starts.
            AwayFromTheSpawner();
            wolf.CachedTransform.position = FPSPlayer.Instance.CachedTransform.position + Vector3.forward * 0.3f;
            HUD.Instance.FireButton.SendMessage("OnPress", true);
            Assert.True(RunUntil(() => wolf.hitPoints < wolf.defaultHitPoints, 5f));
            Assert.True(NoExceptionInLevel());
        }
    }
}
