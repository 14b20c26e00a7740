/*
 * Measures how many whole seconds the player has stayed in the current location and passes that to
 * the base value comparison. The comparison only runs when a location is loaded and, if
 * LocationName is set, when it is that location. The name-to-ID lookup is cached once it succeeds.
 */
using System.IO;
using UnityEngine;

namespace Helper
{
    public class LocationStayCondition : ValueComparisonCondition
    {
        public string LocationName = string.Empty;
        public float StayTime;
        private Player player;
        private LocationsManager locationsManager;
        protected int LocationID = -1;
        public LocationStayCondition(HelperConditionsGroup owner, ConditionTypes type) : base(owner, type)
        {
        }
        protected override float GetCurrentValue()
        {
            // The time since entry is rounded down, so entry at 10.0 with Time.time at 15.7 gives
            // 5.
            return Mathf.Floor(Time.time - FPSPlayer.Instance.LocationEntryTime);
        }
        protected override bool Evaluate(bool bDryRun)
        {
            if (player == null)
                player = GameClient.player;
            if (locationsManager == null)
                locationsManager = LocationsManager.S;
            if (LocationName.Length == 0)
                return ((player.LoadedLocationID != -1) && base.Evaluate(bDryRun));
            // An unresolved name leaves LocationID at -1, which can never equal a loaded ID, so
            // the check fails and the lookup repeats on the next call.
            if (LocationID == -1)
            {
                LocationData locationData = locationsManager.FindLocationData(LocationName);
                if (locationData != null)
                    LocationID = locationData.ID;
            }
            return ((player.LoadedLocationID != -1) && (player.LoadedLocationID == LocationID) && base.Evaluate(bDryRun));
        }
        protected override void cloneCondition(Condition newCondition)
        {
            base.cloneCondition(newCondition);
            LocationStayCondition con = (LocationStayCondition)newCondition;
            con.LocationName = LocationName;
            con.StayTime = StayTime;
        }
        public override void Save(BinaryWriter writer)
        {
            base.Save(writer);
            writer.Write(LocationName);
            writer.Write(StayTime);
        }
        /// <summary>
        /// Reads the fields in the same order Save writes them: base data, then the name, then the
        /// stay time.
        /// </summary>
        public override void Load(BinaryReader reader)
        {
            base.Load(reader);
            LocationName = reader.ReadString();
            StayTime = reader.ReadSingle();
        }
    }
}
