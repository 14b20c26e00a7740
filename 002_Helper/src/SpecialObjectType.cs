/// <summary>
/// Special construction kinds. None is 0, the default value, and the twenty other kinds follow in
/// order from 1.
/// </summary>
public enum SpecialObjectType
{
  None,
  Campfire,
  Sanctuary,
  Anvil,
  Fireplace,
  Fumatory,
  Workbench,
  PotStill,
  DemolitionCharge,
  SpawnerConstruct,
  Trap,
  Warehouse,
  Placeholder,
  Stove,
  Turret,
  SimpleConstruction,
  MetalWorkbench,
  ConstructionBlock,
  LabBench,
  HouseTrapTrigger,
  HouseSpawnerTrigger,
}
