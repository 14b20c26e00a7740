/*
 * Maps each ConditionTypes value to the condition class that evaluates it; Condition.Clone and
 * callers that build conditions from a type go through here. Each listed type has one case; any
 * other value, including one added later without a case, falls to UnsupportedCondition. As a
 * result, the method does not return null. Clone casts the new object to the class of the original
 * in cloneCondition, so a type must keep mapping to the same class, or that cast will throw.
 */
namespace Helper {
	public static class ConditionsFactory {
		public static Condition CreateCondition(HelperConditionsGroup owner, ConditionTypes type) {
			Condition condition = null;
			switch (type) {
			// True while the player is inside an anomaly of the configured type.
			case ConditionTypes.ANOMALY_ENTER: {
				condition = new AnomalyEnterCondition(owner, type);
			}
				break;
			// Compares the squared distance to the nearest visible anomaly of one type against
			// Value squared.
			case ConditionTypes.ANOMALY_VISIBILITY: {
				condition = new AnomalyVisibilityCondition(owner, type);
			}
				break;
			// Uses the nearest visible random anomaly of any type.
			case ConditionTypes.ANY_RANDOM_ANOMALY_VISIBILITY: {
				condition = new AnyRandomAnomalyVisbilityCondition(owner, type);
			}
				break;
			// ID -1 checks for any broken armor; other IDs compare a per-item count.
			case ConditionTypes.BROKEN_ARMOR: {
				condition = new BrokenArmorCondition(owner, type);
			}
				break;
			// Same scheme as BROKEN_ARMOR, applied to weapons.
			case ConditionTypes.BROKEN_WEAPONS: {
				condition = new BrokenWeaponsCondition(owner, type);
			}
				break;
			// Total count of caught fish, compared to Value.
			case ConditionTypes.CAUGHT_FISH_COUNT: {
				condition = new CaughtFishCountCondition(owner, type);
			}
				break;
			// Number of completed tutorial quests, compared to Value.
			case ConditionTypes.COMPLETED_TUTORIAL_QUESTS_COUNT: {
				condition = new CompletedTutorialQuestsCountCondition(owner, type);
			}
				break;
			// Counts craft placeholders, either all of them or those of one recipe ID.
			case ConditionTypes.CRAFT_PLACEHOLDERS_COUNT: {
				condition = new CraftPlaceholdersCountCondition(owner, type);
			}
				break;
			// Counts debuffs or buffs of one type on the player.
			case ConditionTypes.DEBUFFS_COUNT: {
				condition = new DebuffsCountCondition(owner, type);
			}
				break;
			// Compares the squared distance to the nearest evacuation zone with Value squared.
			case ConditionTypes.EVAC_ZONE_DISTANCE: {
				condition = new EvacuationZoneDistanceCondition(owner, type);
			}
				break;
			// Number of saucers reported by FlyingSaucer.AllSaucersAmount.
			case ConditionTypes.FLYING_OBJECTS_COUNT: {
				condition = new FlyingObjectsCountCondition(owner, type);
			}
				break;
			// The player's current game day.
			case ConditionTypes.GAME_DAY: {
				condition = new GameDayCondition(owner, type);
			}
				break;
			// The current hour from DayController; fails while there is none.
			case ConditionTypes.GAME_HOUR: {
				condition = new GameHoursCondition(owner, type);
			}
				break;
			// A helper area that was entered, optionally combined with a quest task taken in the
			// loaded location.
			case ConditionTypes.HELPER_AREA_ENTER: {
				condition = new HelperAreaEnterCondition(owner, type);
			}
				break;
			// Hits on one entity type, from one weapon type or summed over all.
			case ConditionTypes.INTERACTIVE_OBJECT_HITS_COUNT: {
				condition = new InteractiveObjectHitsCount(owner, type);
			}
				break;
			// Squared distance to the nearest visible active entity of one type.
			case ConditionTypes.INTERACTIVE_OBJECT_VISIBILITY: {
				condition = new InteractiveObjectVisibilityCondition(owner, type);
			}
				break;
			// Reads FPSPlayer.IsObserverMode.
			case ConditionTypes.IS_PLAYER_IN_OBSERVER_MODE: {
				condition = new IsPlayerInObserverModeCondition(owner, type);
			}
				break;
			// False while there is no FPSPlayer instance.
			case ConditionTypes.IS_PLAYER_OVERWEIGHT: {
				condition = new IsPlayerOverweightCondition(owner, type);
			}
				break;
			// True outside story mode, or once the tutorial is over.
			case ConditionTypes.IS_TUTORIAL_OVER: {
				condition = new IsTutorialOverCondition(owner, type);
			}
				break;
			// Checks the weapon type in the selected inventory slot.
			case ConditionTypes.IS_WEAPON_SELECTED: {
				condition = new IsWeaponSelectedCondition(owner, type);
			}
				break;
			// ID -1 checks whether any mob was killed; other IDs compare that mob's kill count.
			case ConditionTypes.KILLED_MOBS: {
				condition = new KilledMobsCondition(owner, type);
			}
				break;
			case ConditionTypes.LOCATION_ENTER: {
				condition = new LocationEnterCondition(owner, type);
			}
				break;
			case ConditionTypes.LOCATION_STAY_TIME: {
				condition = new LocationStayCondition(owner, type);
			}
				break;
			case ConditionTypes.MOB_VISIBILITY: {
				condition = new MobVisibilityCondition(owner, type);
			}
				break;
			case ConditionTypes.NO_NOTICE_BOARD_CONTRACTS: {
				condition = new NoNoticeBoardContractsCondition(owner, type);
			}
				break;
			case ConditionTypes.NO_SPECIAL_NOTICE_BOARD_CONTRACTS: {
				condition = new NoSpecialNoticeBoardContractsCondition(owner, type);
			}
				break;
			case ConditionTypes.OBJECT_VISIBILITY: {
				condition = new ObjectVisibilityTriggerCondition(owner, type);
			}
				break;
			case ConditionTypes.PICKED_ITEMS: {
				condition = new PickedItemsCondition(owner, type);
			}
				break;
			case ConditionTypes.PICKED_ITEM_TYPES: {
				condition = new PickedItemTypesCondition(owner, type);
			}
				break;
			case ConditionTypes.PICKED_WEAPONS: {
				condition = new PickedWeaponsCondition(owner, type);
			}
				break;
			case ConditionTypes.PLAYER_AMMO: {
				condition = new PlayerAmmoCondition(owner, type);
			}
				break;
			case ConditionTypes.PLAYER_CURRENT_VIRUS_GRADE: {
				condition = new PlayerCurrentVirusGradeCondition(owner, type);
			}
				break;
			case ConditionTypes.PLAYER_DEBUFFS_COUNT: {
				condition = new PlayerDebuffsCountCondition(owner, type);
			}
				break;
			case ConditionTypes.PLAYER_ENERGY: {
				condition = new PlayerEnergyCondition(owner, type);
			}
				break;
			case ConditionTypes.PLAYER_HEALTH: {
				condition = new PlayerHealthCondition(owner, type);
			}
				break;
			case ConditionTypes.PLAYER_INFECTIONS_COUNT: {
				condition = new PlayerViralInfectionsCount(owner, type);
			}
				break;
			case ConditionTypes.PLAYER_LEVEL: {
				condition = new PlayerLevelCondition(owner, type);
			}
				break;
			case ConditionTypes.PLAYER_MORALE: {
				condition = new PlayerMoraleCondition(owner, type);
			}
				break;
			case ConditionTypes.PLAYER_REVIVAL: {
				condition = new PlayerRevivalCondition(owner, type);
			}
				break;
			case ConditionTypes.PLAYER_SATIATION: {
				condition = new PlayerSatiationCondition(owner, type);
			}
				break;
			case ConditionTypes.PLAYER_TELEPORTATIONS_COUNT: {
				condition = new PlayerTeleportationsCount(owner, type);
			}
				break;
			case ConditionTypes.PLAYER_WATER_DEPTH: {
				condition = new PlayerWaterDepthCondition(owner, type);
			}
				break;
			case ConditionTypes.PLAYER_VIRUS_GRADE: {
				condition = new PlayerVirusGradeCondition(owner, type);
			}
				break;
			case ConditionTypes.PUDDLE_VISIBILITY: {
				condition = new PuddleVisibilityCondition(owner, type);
			}
				break;
			case ConditionTypes.QUEST_TASKS_COUNT: {
				condition = new QuestTasksCountCondition(owner, type);
			}
				break;
			case ConditionTypes.RANDOM_ANOMALY_ENTER: {
				condition = new RandomAnomalyEnterCondition(owner, type);
			}
				break;
			// This type maps to ConditionsGroupTriggeredCondition, which checks when or how often
			// another named group triggered.
			case ConditionTypes.RULE_ACTIVATION: {
				condition = new ConditionsGroupTriggeredCondition(owner, type);
			}
				break;
			case ConditionTypes.SPECIAL_MOB_VISIBILITY: {
				condition = new SpecialMobVisibilityCondition(owner, type);
			}
				break;
			case ConditionTypes.TAKEN_QUEST_GIVER_QUESTS_COUNT: {
				condition = new TakenQuestGiverQuestCountCondition(owner, type);
			}
				break;
			case ConditionTypes.TASK_COMPLETION: {
				condition = new TaskCompletionCondition(owner, type);
			}
				break;
			case ConditionTypes.TASKS_COUNT: {
				condition = new TasksCountCondition(owner, type);
			}
				break;
			case ConditionTypes.USED_ITEMS: {
				condition = new UsedItemsCondition(owner, type);
			}
				break;

			// The fallback for any type without its own case.
			default: {
				condition = new UnsupportedCondition(owner, type);
			}
				break;
			}

			return condition;
		}
	}
}
