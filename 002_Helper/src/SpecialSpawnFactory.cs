/*
 * Routes saving and loading of special world objects to the static Save and Load of the class that
 * matches each SpecialObjectType. Neither method writes or reads the type itself. The caller must
 * therefore store the type next to the object's data and pass it back to Load before the reader
 * reaches that data. Both switches must list the same cases with the same class for each.
 * Otherwise an object written by one class would be read with another class's layout.
 */
using UnityEngine;

public class SpecialSpawnFactory
{
    /// <summary>
    /// Each case hands the writer and the GameObject to one class and returns, so exactly one class
    /// writes per call.
    /// </summary>
    public static void Save(GameObject go, SpecialObjectType type, System.IO.BinaryWriter writer)
    {
        switch (type)
        {
            case SpecialObjectType.Anvil:
                Anvil.Save(writer, go);
                return;
            case SpecialObjectType.ConstructionBlock:
                ConstructionBlock.Save(writer, go);
                return;
            case SpecialObjectType.DemolitionCharge:
                DemolitionCharge.Save(writer, go);
                return;
            case SpecialObjectType.Fireplace:
                Fireplace.Save(writer, go);
                return;
            case SpecialObjectType.Fumatory:
                Fumatory.Save(writer, go);
                return;
            case SpecialObjectType.HouseSpawnerTrigger:
                HouseSpawnerTrigger.Save(writer, go);
                return;
            case SpecialObjectType.HouseTrapTrigger:
                HouseTrapTrigger.Save(writer, go);
                return;
            case SpecialObjectType.LabBench:
                LabBench.Save(writer, go);
                return;
            case SpecialObjectType.MetalWorkbench:
                MetalWorkbench.Save(writer, go);
                return;
            // Some enum names differ from their classes: Placeholder uses
            // ConstructionPlaceholderTrigger, Trap uses TrapTrigger and Warehouse uses
            // WarehouseTrigger.
            case SpecialObjectType.Placeholder:
                ConstructionPlaceholderTrigger.Save(writer, go);
                return;
            case SpecialObjectType.PotStill:
                PotStill.Save(writer, go);
                return;
            case SpecialObjectType.Sanctuary:
                Sanctuary.Save(writer, go);
                return;
            case SpecialObjectType.SimpleConstruction:
                SimpleConstruction.Save(writer, go);
                return;
            case SpecialObjectType.SpawnerConstruct:
                SpawnerConstruct.Save(writer, go);
                return;
            case SpecialObjectType.Stove:
                Stove.Save(writer, go);
                return;
            case SpecialObjectType.Trap:
                TrapTrigger.Save(writer, go);
                return;
            case SpecialObjectType.Turret:
                Turret.Save(writer, go);
                return;
            case SpecialObjectType.Warehouse:
                WarehouseTrigger.Save(writer, go);
                return;
            case SpecialObjectType.Workbench:
                Workbench.Save(writer, go);
                return;
            case SpecialObjectType.Campfire:
                Campfire.Save(writer, go);
                return;
            // An unlisted type is logged and writes no bytes for that object.
            default:
                Debug.LogError("Could not save object with unknown type: " + type);
                return;
        }
    }

    /// <summary>
    /// Returns whatever the matching class's Load builds from the reader.
    /// </summary>
    public static GameObject Load(SpecialObjectType type, System.IO.BinaryReader reader)
    {
        switch (type)
        {
            case SpecialObjectType.Anvil:
                return Anvil.Load(reader);
            case SpecialObjectType.ConstructionBlock:
                return ConstructionBlock.Load(reader);
            case SpecialObjectType.DemolitionCharge:
                return DemolitionCharge.Load(reader);
            case SpecialObjectType.Fireplace:
                return Fireplace.Load(reader);
            case SpecialObjectType.Fumatory:
                return Fumatory.Load(reader);
            case SpecialObjectType.HouseSpawnerTrigger:
                return HouseSpawnerTrigger.Load(reader);
            case SpecialObjectType.HouseTrapTrigger:
                return HouseTrapTrigger.Load(reader);
            case SpecialObjectType.LabBench:
                return LabBench.Load(reader);
            case SpecialObjectType.MetalWorkbench:
                return MetalWorkbench.Load(reader);
            // Must map to the same class as the Placeholder case in Save.
            case SpecialObjectType.Placeholder:
                return ConstructionPlaceholderTrigger.Load(reader);
            case SpecialObjectType.PotStill:
                return PotStill.Load(reader);
            case SpecialObjectType.Sanctuary:
                return Sanctuary.Load(reader);
            case SpecialObjectType.SimpleConstruction:
                return SimpleConstruction.Load(reader);
            case SpecialObjectType.SpawnerConstruct:
                return SpawnerConstruct.Load(reader);
            case SpecialObjectType.Stove:
                return Stove.Load(reader);
            case SpecialObjectType.Trap:
                return TrapTrigger.Load(reader);
            case SpecialObjectType.Turret:
                return Turret.Load(reader);
            case SpecialObjectType.Warehouse:
                return WarehouseTrigger.Load(reader);
            case SpecialObjectType.Workbench:
                return Workbench.Load(reader);
            case SpecialObjectType.Campfire:
                return Campfire.Load(reader);
            // An unlisted type is logged and returns null without reading, so callers must handle
            // a null object. Because Save also writes nothing for such a type, the stream stays
            // aligned.
            default:
                Debug.LogError("Could not load object with unknown type: " + type);
                return null;
        }
    }
}
