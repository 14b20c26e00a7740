using UnityEngine;

public partial class HUD : CachedMonoBehaviour, ISupportGamePad
{
    /// <summary>
    /// Sprite layers of the fire button: 0 is the border, 1 the cooldown fill (see
    /// SetAttackButtonCooldown) and 2 the broken-weapon overlay (UIWeaponButton.IsBroken).
    /// </summary>
    private static class FiringButton
    {
        public enum Layer
        {
            BORDER = 0,
            COOLDOWN = 1,
            BROKEN_OVERLAY = 2,
        }
    }

    /// <summary>
    /// Bar phases of a durability progress bar: the normal bar and the empty look of a broken item
    /// (the belt buttons use the same 0 and 1).
    /// </summary>
    private static class DynamicProgressBar
    {
        public enum Phases
        {
            NORMAL = 0,
            EMPTY = 1,
        }
    }

    /// <summary>
    /// The inventory slots of the three basic armour pieces: body (10), head (helmet, 1) and the
    /// vest (4), as in InventorySlots.MainSlotGroupIDs.
    /// </summary>
    private static class BasicBodyItem
    {
        public enum SlotIDs
        {
            BodyArmor = (int)InventorySlots.MainSlotGroupIDs.Body,
            Head = (int)InventorySlots.MainSlotGroupIDs.Helmet,
            NVGArmor = (int)InventorySlots.MainSlotGroupIDs.Vest,
        }
    }

    /// <summary>
    /// Refreshes the radar strip at most once per 0.1 s. Every mob that is not idle within
    /// HUDRadarMaxTargetDistance gets a mark at its bearing, coloured by its state; marks outside
    /// ±90° are only counted per side, and each side with any gets one edge arrow. Marks left over
    /// from the previous refresh are hidden. With the radar hidden or disabled no mark is shown.
    /// </summary>
    private void updateRadar()
    {
        if (Time.time < nextRadarObjectsUpdateTime || FPSPlayer.Instance == null)
        {
            return;
        }
        curRadarObjectsIndex = 0;
        radarWestCulledObjectCount = 0;
        radarEastCulledObjectCount = 0;

        if (RadarBackground.Visible && !player.PlayerData.DisableRadar)
        {
            Transform playerTransform = FPSPlayer.Instance.CachedTransform;
            float sqrRadarMaxDistance = settings.HUDRadarMaxTargetDistance * settings.HUDRadarMaxTargetDistance;

            nearbyMobsList.Clear();
            AI.GetNPCSNearPlayer(sqrRadarMaxDistance, true, ref nearbyMobsList);
            BetterAI.GetNPCSNearPlayer(sqrRadarMaxDistance, true, ref nearbyMobsList);
            for (int i = 0; i < nearbyMobsList.size; i++)
            {
                var mobData = nearbyMobsList.buffer[i];
                if (mobData.Trans == null)
                {
                    continue;
                }
                Color color = Color.white;
                switch (mobData.State)
                {
                    case MobState.Angry:
                        color = uiColors.AngryMobStateIndicatorColor;
                        break;

                    case MobState.Attacking:
                        color = uiColors.AttackingMobStateIndicatorColor;
                        break;

                    case MobState.LookingForPlayer:
                        color = uiColors.SearchingForPlayerMobStateIndicatorColor;
                        break;
                }
                showRadarObject(playerTransform, UIRadarObject.Types.SPRITE, mobData.Trans.position, "RadarMobIndicator", color);
            }

            if (radarWestCulledObjectCount > 0)
            {
                showRadarArrow(true);
            }
            if (radarEastCulledObjectCount > 0)
            {
                showRadarArrow(false);
            }
        }

        // Hide rest radar marks:
        for (int i = curRadarObjectsIndex; i < radarObjectsList.size; i++)
        {
            radarObjectsList.buffer[i].Sprite.Visible = false;
        }
        nextRadarObjectsUpdateTime = Time.time + 0.1f;
    }
}
