/*
 * Gives the player's energy as a whole percentage for ValueComparisonCondition to compare against.
 */
using CommonNetwork;
using UnityEngine;

namespace Helper {
    public class PlayerEnergyCondition : ValueComparisonCondition {
        private Player player;
        private GlobalPlayerData globalPlayerData;
        private DayController dayController;

        public PlayerEnergyCondition(HelperConditionsGroup owner, ConditionTypes type) : base(owner, type) { }

        protected override float GetCurrentValue() {
            // The three references are looked up together once, with a null player as the signal,
            // then reused.
            if(player == null) {
                player = GameClient.player;
                globalPlayerData = GlobalPlayerData.S;
                dayController = DayController.S;
            }
            // The tutorial always reports 100; otherwise an energy factor of 0.456 becomes 45.6
            // and rounds to 46.
            float currentEnergyFactorRounded = globalPlayerData.CurrentGameMode == GameModes.TUTORIAL ? 100 : Mathf.Round(dayController.GetEnergyFactor() * 100f);
            return currentEnergyFactorRounded;
        }
    }
}
