/*
 * Tests how close the nearest active, visible mob with the selected ID is to the player. Evaluate
 * fetches the bots for ID and stores them in botsList, which GetCurrentValue then scans.
 * GetCurrentValue therefore depends on Evaluate having filled that list first. Distances are kept
 * squared, and the threshold is squared to match.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Helper
{
    public class MobVisibilityCondition : ValueComparisonConditionWithID
    {
        private MobIdentifiers mobIdentifiers;
        private Transform playerTransform;
        private List<CharacterDamage> botsList;
        public MobVisibilityCondition(HelperConditionsGroup owner, ConditionTypes type) : base(owner, type)
        {
        }
        protected override IdentifiersBase GetIdentifiers()
        {
            if (mobIdentifiers == null)
                mobIdentifiers = MobIdentifiers.S;
            return mobIdentifiers;
        }
        protected override bool Evaluate(bool bDryRun)
        {
            botsList = CharacterDamage.GetBotsByID(ID);
            if ((botsList == null) || (botsList.Count == 0))
                return false;
            float value = GetCurrentValue();
            // float.MaxValue means no bot in the list was present, active and visible, so the
            // condition fails without comparing.
            if (value == float.MaxValue)
                return false;
            // Value is a plain distance, and squaring it lets the squared distance be compared
            // directly; Value 10 tests against 100.
            return HelperData.Compare(value, Value * Value, ComparisonType);
        }
        protected override float GetCurrentValue()
        {
            float result = float.MaxValue;
            if (playerTransform == null)
                playerTransform = FPSPlayer.Instance.CachedTransform;
            for (int i = 0; i < botsList.Count; i++)
            {
                CharacterDamage characterDamage = botsList[i];
                if ((characterDamage == null) || (!characterDamage.CachedGameObject.activeInHierarchy) || (!characterDamage.IsVisibleByPlayer()))
                    continue;
                float value = (playerTransform.position - characterDamage.CachedTransform.position).sqrMagnitude;
                if (value < result)
                    result = value;
            }
            return result;
        }
    }
}
