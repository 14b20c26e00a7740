/*
 * Decides whether the player has a location loaded, and, when LocationName is set, whether it is
 * that location. The player and the locations manager are fetched on first use, and the name is
 * resolved to an ID once and then cached. Only the name is cloned and serialized.
 */
using System.IO;

namespace Helper
{
	public class LocationEnterCondition : Condition
	{
		public string LocationName = string.Empty;
		private Player player;
		private LocationsManager locationsManager;
		private int LocationID = -1;
		
		public LocationEnterCondition(HelperConditionsGroup owner, ConditionTypes type) : base(owner, type)
		{
		}
		protected override bool Evaluate(bool bDryRun)
		{
			if (player == null)
				player = GameClient.player;
			if (locationsManager == null)
				locationsManager = LocationsManager.S;
			// An empty name matches any loaded location; -1 means no location is loaded.
			if (LocationName.Length == 0)
				return (player.LoadedLocationID != -1);
			if (LocationID == -1 && LocationName.Length > 0)
			{
				// If the name cannot be resolved the condition fails and LocationID stays -1, so
				// the lookup is tried again on the next call.
				LocationData locationData = locationsManager.FindLocationData(LocationName);
				if (locationData != null)
					LocationID = locationData.ID;
				else
					return false;
			}
			return ((player.LoadedLocationID != -1) && (player.LoadedLocationID == LocationID));
		}
		protected override void cloneCondition(Condition newCondition)
		{
			base.cloneCondition(newCondition);
			LocationEnterCondition con = (LocationEnterCondition)newCondition;
			con.LocationName = LocationName;
		}
		public override void Save(BinaryWriter writer)
		{
			base.Save(writer);
			writer.Write(LocationName);
		}
		public override void Load(BinaryReader reader)
		{
			base.Load(reader);
			LocationName = reader.ReadString();
		}
	}
}
