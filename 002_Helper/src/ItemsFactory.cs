/*
 * Creates blank items of the right class, so loaders can read the type first and let the item fill
 * itself in. There are two routes. The generic CreateItem builds from the class and looks its type
 * up in classTypes. The other switches on a stored type and passes that type and index to the
 * constructor. A new item class needs both a dictionary entry and a switch case, or the two routes
 * give it different types.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Makes an empty item of the right class for an item type (loading saves and data tables reads
/// the type first, then lets the item load itself).
/// </summary>
public static class ItemsFactory
{
	/// <summary>
	/// Looked up by exact class, not by base class, so every subclass such as OpenableQuestItem
	/// needs its own entry. CampfireItem maps to CAMPFIRE, so the generic route never yields a
	/// STOVE.
	/// </summary>
	private static readonly Dictionary<Type, Item.Types> classTypes = new Dictionary<Type, Item.Types>
	{
		{ typeof(WeaponItem), Item.Types.WEAPON },
		{ typeof(ArmorItem), Item.Types.ARMOR },
		{ typeof(AmmoItem), Item.Types.AMMO },
		{ typeof(ArtifactItem), Item.Types.ARTIFACT },
		{ typeof(BookItem), Item.Types.BOOK },
		{ typeof(BackpackItem), Item.Types.BACKPACK },
		{ typeof(BatteryItem), Item.Types.BATTERY },
		{ typeof(WeaponModifierItem), Item.Types.WEAPON_MODIFIER },
		{ typeof(AnomalyDetectorItem), Item.Types.ANOMALY_DETECTOR },
		{ typeof(ConstructionBlockItem), Item.Types.CONSTRUCTION_BLOCK },
		{ typeof(FoodItem), Item.Types.FOOD },
		{ typeof(DrinkItem), Item.Types.DRINK },
		{ typeof(HealthKitItem), Item.Types.HEALTH_KIT },
		{ typeof(RemedyItem), Item.Types.REMEDY },
		{ typeof(CollectibleItem), Item.Types.COLLECTIBLE },
		{ typeof(QuestItem), Item.Types.QUEST },
		{ typeof(OpenableQuestItem), Item.Types.OPENABLE_QUEST_ITEM },
		{ typeof(PackedItem), Item.Types.PACKED },
		{ typeof(SpecialItem), Item.Types.SPECIAL },
		{ typeof(VIPItem), Item.Types.VIP },
		{ typeof(PlasmItem), Item.Types.PLASM },
		{ typeof(PlasmCollectorItem), Item.Types.PLASM_COLLECTOR },
		{ typeof(FirewoodItem), Item.Types.FIREWOOD },
		{ typeof(FlashlightBatteryItem), Item.Types.FLASHLIGHT_BATTERY },
		{ typeof(ThrowableItem), Item.Types.THROWABLE },
		{ typeof(ExplosiveItem), Item.Types.EXPLOSIVE },
		{ typeof(DemolitionChargeItem), Item.Types.DEMOLITION_CHARGE },
		{ typeof(SirenItem), Item.Types.SIREN },
		{ typeof(ResurrectionItem), Item.Types.RESURRECTION },
		{ typeof(SleepingBagItem), Item.Types.SLEEPING_BAG },
		{ typeof(CampfireItem), Item.Types.CAMPFIRE },
		{ typeof(FireplaceItem), Item.Types.FIREPLACE },
		{ typeof(FumatoryItem), Item.Types.FUMATORY },
		{ typeof(PotStillItem), Item.Types.POT_STILL },
		{ typeof(SimpleConstructionItem), Item.Types.SIMPLE_CONSTRUCTION },
		{ typeof(SanctuaryItem), Item.Types.SANCTUARY },
		{ typeof(SpawnConstructItem), Item.Types.SPAWN_CONSTRUCT },
		{ typeof(WarehouseItem), Item.Types.WAREHOUSE },
		{ typeof(TrapItem), Item.Types.TRAP },
		{ typeof(TurretItem), Item.Types.TURRET },
	};

	/// <summary>
	/// A new item of class T with its item type set.
	/// </summary>
	public static T CreateItem<T>() where T : Item, new()
	{
		// Built with the parameterless constructor. A class missing from classTypes keeps whatever
		// Type that constructor set, since a failed lookup leaves it untouched.
		T item = new T();
		Item.Types type;
		if (classTypes.TryGetValue(typeof(T), out type))
			item.Type = type;
		return item;
	}

	/// <summary>
	/// A new item of the class that stores this type, or null for an unknown type. Stoves are
	/// campfire items; anvils, lab benches and workbenches need nothing beyond the base item.
	/// </summary>
	public static Item CreateItem(Item.Types type, int typeIndex)
	{
		// The type goes to the constructor exactly as given, so a STOVE keeps its own type even
		// though it shares CampfireItem with campfires.
		switch (type)
		{
			case Item.Types.WEAPON: return new WeaponItem(type, typeIndex);
			case Item.Types.ARMOR: return new ArmorItem(type, typeIndex);
			case Item.Types.AMMO: return new AmmoItem(type, typeIndex);
			case Item.Types.ARTIFACT: return new ArtifactItem(type, typeIndex);
			case Item.Types.BOOK: return new BookItem(type, typeIndex);
			case Item.Types.BACKPACK: return new BackpackItem(type, typeIndex);
			case Item.Types.BATTERY: return new BatteryItem(type, typeIndex);
			case Item.Types.WEAPON_MODIFIER: return new WeaponModifierItem(type, typeIndex);
			case Item.Types.ANOMALY_DETECTOR: return new AnomalyDetectorItem(type, typeIndex);
			case Item.Types.CONSTRUCTION_BLOCK: return new ConstructionBlockItem(type, typeIndex);
			case Item.Types.FOOD: return new FoodItem(type, typeIndex);
			case Item.Types.DRINK: return new DrinkItem(type, typeIndex);
			case Item.Types.HEALTH_KIT: return new HealthKitItem(type, typeIndex);
			case Item.Types.REMEDY: return new RemedyItem(type, typeIndex);
			case Item.Types.COLLECTIBLE: return new CollectibleItem(type, typeIndex);
			case Item.Types.QUEST: return new QuestItem(type, typeIndex);
			case Item.Types.OPENABLE_QUEST_ITEM: return new OpenableQuestItem(type, typeIndex);
			case Item.Types.PACKED: return new PackedItem(type, typeIndex);
			case Item.Types.SPECIAL: return new SpecialItem(type, typeIndex);
			case Item.Types.VIP: return new VIPItem(type, typeIndex);
			case Item.Types.PLASM: return new PlasmItem(type, typeIndex);
			case Item.Types.PLASM_COLLECTOR: return new PlasmCollectorItem(type, typeIndex);
			case Item.Types.FIREWOOD: return new FirewoodItem(type, typeIndex);
			case Item.Types.FLASHLIGHT_BATTERY: return new FlashlightBatteryItem(type, typeIndex);
			case Item.Types.THROWABLE: return new ThrowableItem(type, typeIndex);
			case Item.Types.EXPLOSIVE: return new ExplosiveItem(type, typeIndex);
			case Item.Types.DEMOLITION_CHARGE: return new DemolitionChargeItem(type, typeIndex);
			case Item.Types.SIREN: return new SirenItem(type, typeIndex);
			case Item.Types.RESURRECTION: return new ResurrectionItem(type, typeIndex);
			case Item.Types.SLEEPING_BAG: return new SleepingBagItem(type, typeIndex);
			case Item.Types.CAMPFIRE:
			case Item.Types.STOVE: return new CampfireItem(type, typeIndex);
			case Item.Types.FIREPLACE: return new FireplaceItem(type, typeIndex);
			case Item.Types.FUMATORY: return new FumatoryItem(type, typeIndex);
			case Item.Types.POT_STILL: return new PotStillItem(type, typeIndex);
			case Item.Types.SIMPLE_CONSTRUCTION: return new SimpleConstructionItem(type, typeIndex);
			case Item.Types.SANCTUARY: return new SanctuaryItem(type, typeIndex);
			case Item.Types.SPAWN_CONSTRUCT: return new SpawnConstructItem(type, typeIndex);
			case Item.Types.WAREHOUSE: return new WarehouseItem(type, typeIndex);
			case Item.Types.TRAP: return new TrapItem(type, typeIndex);
			case Item.Types.TURRET: return new TurretItem(type, typeIndex);
			case Item.Types.ANVIL:
			case Item.Types.LAB_BENCH:
			case Item.Types.WORKBENCH:
			case Item.Types.METAL_WORKBENCH: return new Item(type, typeIndex);
			// An unknown type gives null, so a caller has to check before loading data into the
			// item.
			default: return null;
		}
	}
}
