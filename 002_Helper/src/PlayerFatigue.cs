/*
 * Tracks a timed fatigue sleep using fields on the player's data: FatigueSleepEndTime
 * (DateTime.MinValue means no end time is set), IsFatigueState, FatigueSleepActivationsCount and
 * WasFatigueTimeReduced. Activate works out how long the sleep lasts, stores the end time, raises
 * the flag, adds the FatigueController and saves. Tick and ReduceFatigueTime ask GetTTL how much
 * time is left and call Deactivate once it reaches zero. Deactivate clears the state, saves and
 * removes the controller.
 */
using System;
using CommonNetwork;
using UnityEngine;
using System.Collections.Generic;
using Pathfinding;


public static class PlayerFatigue
{
    public static float GetNextSleepDurationInMinutes(Player player, bool bAuto)
    {
        GameSettings settings = GameSettings.S;
        float defaultSleepDuration = settings.FatigueSleepDefaultDuration;
        // The duration grows with the activation count and is kept between the default and the
        // maximum. With a default of 30 and a maximum of 120: a count of 0 gives 0, which is
        // raised to 30; a count of 1 gives 60; a count of 3 gives 180, which is capped at 120.
        float result = Mathf.Clamp(defaultSleepDuration * player.PlayerData.FatigueSleepActivationsCount * 2, defaultSleepDuration, settings.FatigueSleepMaxDuration);
        if ( bAuto )
        {
        }

        return result;
    }


    public static void Activate(Player player, bool bAuto = false)
    {
        // Leaves without doing anything if no game mode is set, or if a FatigueController already
        // exists, so a second call cannot start an overlapping sleep.
        if ( GlobalPlayerData.S.CurrentGameMode == GameModes.NONE )
            return;

        if ( FatigueController.Instance != null )
            return;

        // The duration is read before the count is incremented, so the first activation uses a
        // count of 0 and gets the default duration.
        float duration = GetNextSleepDurationInMinutes(player, bAuto);

        player.PlayerData.FatigueSleepActivationsCount++;
        player.PlayerData.WasFatigueTimeReduced = false;

        // In automatic mode the sleep also costs something: items in the inventory and in
        // DEFAULT-type warehouses lose durability, active campfires and fireplaces are put out,
        // and health is reset.
        if ( bAuto )
        {
            float time = DayController.GHoursToRSeconds(GameSettings.S.StandaloneDeathPenaltyItemsExpirationHours);
            // Converts the setting from a percentage to a fraction, so 25 becomes 0.25.
            float costPercent = GameSettings.S.StandaloneDeathPenaltyItemsDurabilityCostPercent / 100f;
            FPSPlayer fpsPlayer = FPSPlayer.Instance;

            fpsPlayer.LowerItemsDurability(player.Inventory, time, costPercent );

            for (int i = 0; i < WarehouseTrigger.AllWarehouses.size; ++i)
            {
                WarehouseTrigger item = WarehouseTrigger.AllWarehouses[i];
                ItemsStorage warehouse = item.Warehouse;
                if ( warehouse == null )
                    continue;
                if ( item.Type != WarehouseTrigger.Types.DEFAULT )
                    continue;

                fpsPlayer.LowerItemsDurability(warehouse, time, costPercent);

            }

                foreach (Campfire campfire in Campfire.AllCampfires)
                {
                    if ( campfire.IsActive )
                        campfire.Extinguish();
                }

                foreach (Fireplace fireplace in Fireplace.AllFireplaces)
                {
                    if ( fireplace.IsActive )
                        fireplace.Extinguish();
                }

                CharacterDamage.ResetHealth();
        }

        // The end time is the current UTC time plus the duration in minutes.
        player.PlayerData.FatigueSleepEndTime = CustomTime.GetCurrentUTCTime().AddMinutes(duration);
        player.PlayerData.IsFatigueState = true;

        FatigueController.AddToScene();
        GameClient.S.saveData();

    }

    public static void Deactivate(Player player)
    {
        // Sets the energy factor back to the player's stamina boost factor.
        DayController.S.SetEnergyFactor( 1f * player.PlayerData.Boosts.StaminaFactor );
        player.PlayerData.FatigueSleepEndTime = DateTime.MinValue;
        player.PlayerData.IsFatigueState = false;

        GameClient.S.saveData();

        // The state is cleared and saved before the controller is removed.
        FatigueController.Remove();
        HUD.Instance.PlayCriticalStaminaChangeAnimation();
    }

    /// <summary>
    /// A raised flag means active whatever the end time. Otherwise a set end time that has already
    /// passed is reset to MinValue here, and this change is not saved.
    /// </summary>
    public static bool IsActive(Player player)
    {
        if ( player.PlayerData.IsFatigueState )
            return true;

        if ( player.PlayerData.FatigueSleepEndTime == DateTime.MinValue )
            return false;


        TimeSpan TTL = GetTTL(player);
        if ( TTL == TimeSpan.Zero )
        {
            player.PlayerData.FatigueSleepEndTime = DateTime.MinValue;
            return false;
        }

        return true;
    }

    /// <summary>
    /// The end time is shortened only when one is set. Tick then ends the sleep if the new end time
    /// is already past. For example, with 10 minutes left, reducing by 15 puts the end 5 minutes in
    /// the past, so Deactivate runs.
    /// </summary>
    public static void ReduceFatigueTime(Player player, float minutes)
    {
        player.PlayerData.WasFatigueTimeReduced = true;

        
        if ( player.PlayerData.FatigueSleepEndTime > DateTime.MinValue )
            player.PlayerData.FatigueSleepEndTime = player.PlayerData.FatigueSleepEndTime.AddMinutes(-minutes);

        GameClient.S.saveData();

        Tick(player);
    }

    public static void Tick(Player player)
    {
        TimeSpan TTL = GetTTL(player);
        if ( TTL == TimeSpan.Zero )
            Deactivate(player);

    }

    /// <summary>
    /// Never returns a negative span. When no end time is set, or the end time has passed, it
    /// returns TimeSpan.Zero, which callers treat as expired.
    /// </summary>
    public static TimeSpan GetTTL(Player player)
    {
        TimeSpan resultTimeSpan = (player.PlayerData.FatigueSleepEndTime == DateTime.MinValue) ? TimeSpan.Zero : player.PlayerData.FatigueSleepEndTime - CustomTime.GetCurrentUTCTime();
        if ( resultTimeSpan <= TimeSpan.Zero )
            return TimeSpan.Zero;

        return resultTimeSpan;
    }

}
