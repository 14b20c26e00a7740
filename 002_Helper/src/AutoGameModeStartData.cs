/*
 * Carries the map, inventory and IAP item id mapping handed to an automatically started game mode.
 */
using System.Collections.Generic;
public class AutoGameModeStartData
{
	public MapDescription MapDescriptor = null;
	public ItemsStorage TransferedInventory = null;
	public Dictionary <int,int> SynchedIAPContainersMap = new Dictionary <int,int>(); //IAP Items Ids Mapping
}
