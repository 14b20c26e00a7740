/*
 * Drives the HUD's direction cues: the quest and construction-placeholder arrows, construction
 * markers projected onto the screen, mob threat markers placed around a circle, the horizontal
 * radar strip, and notifications that occupy free debuff-button slots. Arrow and radar targets in
 * another map zone first go through clampObjectPosition, which swaps them for a zone passage
 * marker so the cue points along a walkable route. Sprite-based indicators are pooled: callers
 * pass a running index, and sprites below it are reused before new ones are created from a prefab.
 * The quest-arrow code keeps the id of the icon it last loaded, so textures reload only when the
 * target changes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public partial class HUD : CachedMonoBehaviour, ISupportGamePad
{
    /// <summary>
    /// Decides whether the quest arrow and the placeholder arrow are visible, points each at its
    /// target, and spreads them apart when both show. It runs at most once per 0.1 seconds of game
    /// time.
    /// </summary>
    private void updateArrowIndicators()
    {
        // The time gate and the player check come first, because every branch below reads the
        // player's transform.
        if (Time.time < nextArrowIndicatorsUpdateTime || FPSPlayer.Instance == null)
        {
            return;
        }
        // Both candidate lists start as null here. A task type that reads them therefore gets no
        // positions to point at.
        List<Vector3> bossMobsPositions = null;
        List<Vector3> itemLocationsPositions = null;
        
        // A completed but undelivered task that has a completion zone (id 0 or above) points the
        // arrow at that zone instead of at the task target.
        bool shouldShowQuestIndicatorAtCompletionZone = this.activeTask != null && this.activeTask.CompletionZoneID >= 0 && this.activeTask.State == BaseTaskData.States.COMPLETED && !this.activeTask.IsDelivered;
        // The quest arrow is a candidate only while the outburst countdown is hidden and the task
        // allows indication. The task must also be active, or be completed and waiting at its
        // completion zone.
        bool shouldShowQuestIndicator = this.activeTask != null && !this.OutburstCountdownLabel.Visible && !this.activeTask.IsIndicationForbidden && (this.activeTask.State == BaseTaskData.States.ACTIVE || shouldShowQuestIndicatorAtCompletionZone);
        bool shouldShowPlaceholderIndicator = false;

        ConstructionPlaceholderTrigger placeholder = ConstructionPlaceholderTrigger.LastPlacedPlaceholder;
        var playerTransform = FPSPlayer.Instance.CachedTransform;
        // The placeholder arrow only appears when no craft, placement or fatigue controller is
        // open, the map setting allows it, and the placeholder's own label is not already showing.
        if (placeholder != null 
            && CraftController.Instance == null
            && PlaceholderPlacementController.Instance == null
            && FatigueController.Instance == null 
            && globalPlayerData.Settings.ShowPlaceholdersOnMap 
            && !placeholder.IsLabelVisible())
        {
            var placeholderPos = placeholder.CachedTransform.position;
            // The target may be swapped for a zone passage marker. It is then moved to the
            // player's height so the angle is measured in the horizontal plane only.
            this.clampObjectPosition(ref placeholderPos);
            placeholderPos.y = playerTransform.position.y;
            var angle = Useful.GetAngleBetweenTwoObjects(playerTransform, placeholderPos);
            // The arrow sprite is rotated by the negated angle so it points toward the target,
            // while Rotate places the indicator on its ring using the unnegated angle and radius.
            Useful.SetRotationZ(this.PlaceholderIndicator.ArrowIndicator.cachedTransform, -angle);
            shouldShowPlaceholderIndicator = true;
            int itemID = placeholder.Placeholder.Recipe.ResultingItemID;
            this.PlaceholderIndicator.Rotate(angle, ArrowIndicatorsRadius);
            // curPlaceholderIconID caches the item whose icon is loaded, so the texture loads only
            // when the last placed placeholder's resulting item changes.
            if (this.curPlaceholderIconID != itemID)
            {
                Item item = this.shopManager.GetAnyShopItem(itemID);
                UI.LoadDynamicTexture(this.PlaceholderIndicator.DynamicTexture, "/Items/" + item.IconName);
                this.curPlaceholderIconID = itemID;
            }
        }
        if (shouldShowQuestIndicator)
        {
            List<Vector3> indPos = null;

            switch (this.activeTask.Type)
            {
                case TaskTypes.FIND_ITEM:
                    indPos = itemLocationsPositions;
                    break;

                case TaskTypes.KILL_MOB:
                    indPos = bossMobsPositions;
                    break;
            }

            // No positions means nothing to point at. The flag is cleared here, and the later
            // type-specific branches set it again when they find a target.
            if (indPos == null || indPos.Count == 0)
            {
                shouldShowQuestIndicator = false;
            }

            // The completion-zone case takes priority over every task-type branch below. The arrow
            // stays visible until the player has entered that zone, and it is hidden if the zone
            // id is not found.
            if (shouldShowQuestIndicatorAtCompletionZone)
            {
                var zone = QuestZoneTrigger.GetZone(this.activeTask.CompletionZoneID);
                if (zone != null)
                {
                    shouldShowQuestIndicator = !QuestZoneTrigger.HasPlayerEnteredZone(zone.ID);
                    if (shouldShowQuestIndicator)
                    {
                        var zonePos = zone.CachedTransform.position;
                        this.clampObjectPosition(ref zonePos);
                        zonePos.y = playerTransform.position.y;
                        var angle = Useful.GetAngleBetweenTwoObjects(playerTransform, zonePos);
                        Useful.SetRotationZ(this.QuestIndicator.ArrowIndicator.cachedTransform, -angle);
                        this.QuestIndicator.Rotate(angle, ArrowIndicatorsRadius);
                        // The value -13 is stored whenever the generic quest icon is loaded.
                        // Repeated calls that point at a zone therefore skip reloading the
                        // texture, shader and colors.
                        if (cutQuestIndicatorItemID != -13)
                        {
                            UI.LoadDynamicTexture(this.QuestIndicator.DynamicTexture, "/Info/QuestIcon");
                            this.QuestIndicator.Circle.color = this.uiColors.QuestIndicatorColor;
                            this.QuestIndicator.DynamicTexture.shader = this.defaultQuestIndicatorTextureShader;
                            this.QuestIndicator.DynamicTexture.color = Color.white;
                            cutQuestIndicatorItemID = -13;
                        }
                    }
                }
                else
                {
                    shouldShowQuestIndicator = false;
                }
            }
            else if (shouldShowQuestIndicator)
            {
                // The nearest candidate is found by squared distance, which orders the same as
                // true distance without a square root. The player's height is zeroed first, so
                // candidates are expected at y = 0.
                Vector3 playerPos = playerTransform.position;
                playerPos.y = 0f;
                Vector3 closestBossMobPos = indPos[0];
                float minSqrDistance = float.PositiveInfinity;
                for (int pos = 0; pos < indPos.Count; ++pos)
                {
                    Vector3 trPos = indPos[pos];
                    float sqrDistance = (trPos - playerPos).sqrMagnitude;
                    if (sqrDistance < minSqrDistance)
                    {
                        closestBossMobPos = trPos;
                        minSqrDistance = sqrDistance;
                    }
                }
                // A nearest candidate already inside the sphere radius hides the arrow, since the
                // player is effectively on top of it.
                if (minSqrDistance < sqrSphereRadius)
                {
                    shouldShowQuestIndicator = false;
                }
                else
                {
                    var angle = Useful.GetAngleBetweenTwoObjects(playerTransform, closestBossMobPos);
                    Useful.SetRotationZ(this.QuestIndicator.ArrowIndicator.cachedTransform, -angle);
                    this.QuestIndicator.Rotate(angle, ArrowIndicatorsRadius);
                }
            }
            else if (activeTask.Type == TaskTypes.BLOW_ITEM 
                || activeTask.Type == TaskTypes.SLEEP
                || (activeTask.Type == TaskTypes.USE_ITEM && !activeTask.IsIndicationForbidden))
            {
                // For these task types, TargetID is an item id. Its shop item decides whether to
                // look for a matching sanctuary or a simple construction. When neither yields a
                // target, unbuilt placeholders are tried.
                int itemId = this.activeTask.TargetID;
                Item item = this.shopManager.GetAnyShopItem(itemId);

                // For a sleep task whose item is a sanctuary, the arrow points at the first
                // sanctuary in the list carrying that item id, not the nearest one.
                if (activeTask.Type == TaskTypes.SLEEP
                    && item != null && item.Type == Item.Types.SANCTUARY)
                {
                    foreach (var sanct in Sanctuary.AllSanctuaries)
                    {
                        if (sanct.ItemID == itemId)
                        {
                            var sanctPos = sanct.CachedTransform.position;
                            this.clampObjectPosition(ref sanctPos);
                            sanctPos.y = playerTransform.position.y;
                            var angle = Useful.GetAngleBetweenTwoObjects(playerTransform, sanctPos);
                            Useful.SetRotationZ(this.QuestIndicator.ArrowIndicator.cachedTransform, -angle);
                            this.QuestIndicator.Rotate(angle, ArrowIndicatorsRadius);
                            if (cutQuestIndicatorItemID != itemId)
                            {
                                Item indicatorItem = this.shopManager.GetAnyShopItem(itemId);
                                UI.LoadDynamicTexture(this.QuestIndicator.DynamicTexture, "/Items/" + indicatorItem.IconName);
                                this.QuestIndicator.Circle.color = this.uiColors.QuestIndicatorColor;
                                this.QuestIndicator.DynamicTexture.shader = this.defaultQuestIndicatorTextureShader;
                                this.QuestIndicator.DynamicTexture.color = Color.white;
                                cutQuestIndicatorItemID = activeTask.TargetID;
                            }
                            shouldShowQuestIndicator = true;
                            break;
                        }
                    }
                }
                else if ((item != null) && (item.Type == Item.Types.SIMPLE_CONSTRUCTION))
                {
                    // Only constructions that need activation time, are not yet activated and do
                    // not contain the player qualify. The first such construction with the target
                    // item id wins.
                    foreach (var cons in SimpleConstruction.AllSimpleConstructions)
                    {
                        if ((cons.ActivationTime > 0) && (!cons.IsActivated) && (!cons.HasPlayerInside) && (cons.ItemID == itemId))
                        {
                            var consPos = cons.CachedTransform.position;
                            this.clampObjectPosition(ref consPos);
                            consPos.y = playerTransform.position.y;
                            var angle = Useful.GetAngleBetweenTwoObjects(playerTransform, consPos);
                            Useful.SetRotationZ(this.QuestIndicator.ArrowIndicator.cachedTransform, -angle);
                            this.QuestIndicator.Rotate(angle, ArrowIndicatorsRadius);
                            if (cutQuestIndicatorItemID != itemId)
                            {
                                Item indicatorItem = this.shopManager.GetAnyShopItem(itemId);
                                UI.LoadDynamicTexture(this.QuestIndicator.DynamicTexture, "/Items/" + indicatorItem.IconName);
                                this.QuestIndicator.Circle.color = this.uiColors.QuestIndicatorColor;
                                this.QuestIndicator.DynamicTexture.shader = this.defaultQuestIndicatorTextureShader;
                                this.QuestIndicator.DynamicTexture.color = Color.white;
                                cutQuestIndicatorItemID = activeTask.TargetID;
                            }
                            shouldShowQuestIndicator = true;
                            break;
                        }
                    }
                }
                // The fallback runs only when no sanctuary or construction was found. It is
                // skipped if the placeholder arrow already points at a placeholder for this same
                // item, which avoids two arrows to one target.
                if (!shouldShowQuestIndicator)
                {
                    if((!shouldShowPlaceholderIndicator) || (this.curPlaceholderIconID != itemId))
                    {
                        for(int ind = 0; ind < ConstructionPlaceholderTrigger.AllPlaceholders.Count; ++ind)
                        {
                            // Each placeholder's recipe is looked up to compare its resulting item
                            // with the task item. Placeholders whose label is already on screen
                            // are passed over.
                            var pl = ConstructionPlaceholderTrigger.AllPlaceholders[ind];
                            var rcp = recipesManager[pl.Placeholder.RecipeID];
                            if((rcp.ResultingItemID == itemId) && (!pl.IsLabelVisible()))
                            {
                                var plPos = pl.CachedTransform.position;
                                this.clampObjectPosition(ref plPos);
                                plPos.y = playerTransform.position.y;
                                var angle = Useful.GetAngleBetweenTwoObjects(playerTransform, plPos);
                                Useful.SetRotationZ(this.QuestIndicator.ArrowIndicator.cachedTransform, -angle);
                                this.QuestIndicator.Rotate(angle, ArrowIndicatorsRadius);
                                if(cutQuestIndicatorItemID != itemId)
                                {
                                    Item indicatorItem = this.shopManager.GetAnyShopItem(itemId);
                                    UI.LoadDynamicTexture(this.QuestIndicator.DynamicTexture, "/Items/" + indicatorItem.IconName);
                                    this.QuestIndicator.Circle.color = this.uiColors.QuestIndicatorColor;
                                    // In this branch the quest icon takes the placeholder arrow's
                                    // shader and color instead of the default ones. This visually
                                    // marks the target as an unbuilt placeholder.
                                    this.QuestIndicator.DynamicTexture.shader = this.PlaceholderIndicator.DynamicTexture.shader;
                                    this.QuestIndicator.DynamicTexture.color = this.PlaceholderIndicator.DynamicTexture.color;
                                    cutQuestIndicatorItemID = itemId;
                                }
                                shouldShowQuestIndicator = true;
                                break;
                            }
                        }
                    }
                }
            }
            else if(activeTask.Type == TaskTypes.REACH_ZONE)
            {
                // A zone task points at its target zone by id, using the same clamp, flatten and
                // rotate steps as the completion zone. The arrow hides once the player has entered
                // the zone or if the zone is not found.
                var zone = QuestZoneTrigger.GetZone(this.activeTask.TargetID);
                if(zone != null)
                {
                    shouldShowQuestIndicator = !QuestZoneTrigger.HasPlayerEnteredZone(zone.ID);
                    if (shouldShowQuestIndicator)
                    {
                        var zonePos = zone.CachedTransform.position;
                        this.clampObjectPosition(ref zonePos);
                        zonePos.y = playerTransform.position.y;
                        var angle = Useful.GetAngleBetweenTwoObjects(playerTransform, zonePos);
                        Useful.SetRotationZ(this.QuestIndicator.ArrowIndicator.cachedTransform, -angle);
                        this.QuestIndicator.Rotate(angle, ArrowIndicatorsRadius);
                        if (cutQuestIndicatorItemID != -13)
                        {
                            UI.LoadDynamicTexture(this.QuestIndicator.DynamicTexture, "/Info/QuestIcon");
                            this.QuestIndicator.Circle.color = this.uiColors.QuestIndicatorColor;
                            this.QuestIndicator.DynamicTexture.shader = this.defaultQuestIndicatorTextureShader;
                            this.QuestIndicator.DynamicTexture.color = Color.white;
                            cutQuestIndicatorItemID = -13;
                        }
                    }
                }
            }
            else if (activeTask.Type == TaskTypes.FIND_ITEM && !activeTask.IsIndicationForbidden)
            {
                // Marked item transforms can be destroyed while still listed, so stale entries are
                // pruned while this list is scanned.
                var allMarked = SpawnRandomizerServer.MarkeredItems;
                if (allMarked.size > 0)
                {
                    var pos = playerTransform.position;
                    // Leading null entries are removed first, so the first entry can seed the
                    // nearest-distance search without a null check.
                    while (allMarked.size > 0 && allMarked[0] == null)
                    {
                        allMarked.RemoveAt(0);
                    }
                    if (allMarked.size > 0)
                    {
                        Transform tr = SpawnRandomizerServer.MarkeredItems[0];
                        float dist = float.MaxValue;
                        Vector3 vecTemp = Vector3.zero;
                        vecTemp = tr.position;
                        dist = (pos - tr.position).sqrMagnitude;
                        // The scan starts at index 1 because entry 0 already seeded dist and
                        // vecTemp. A null entry is removed and i is stepped back, so the element
                        // that shifts into its place is still examined.
                        for (int i = 1; i < allMarked.size; ++i)
                        {
                            tr = allMarked[i];
                            if (tr != null)
                            {
                                var tempDist = (pos - tr.position).sqrMagnitude;
                                if (tempDist < dist)
                                {
                                    vecTemp = tr.position;
                                    dist = tempDist;
                                }
                            }
                            else
                            {
                                allMarked.RemoveAt(i);
                                --i;
                            }
                        }

                        this.clampObjectPosition(ref vecTemp);
                        vecTemp.y = playerTransform.position.y;
                        var angle = Useful.GetAngleBetweenTwoObjects(playerTransform, vecTemp);

                        Useful.SetRotationZ(this.QuestIndicator.ArrowIndicator.cachedTransform, -angle);
                        this.QuestIndicator.Rotate(angle, ArrowIndicatorsRadius);
                        // The icon is reloaded only when the target item changes. Items missing
                        // from the shop are looked up in the artifact descriptions instead.
                        if (cutQuestIndicatorItemID != activeTask.TargetID)
                        {
                            Item indItem = shopManager.GetAnyShopItem(activeTask.TargetID);
                            if (indItem == null)
                            {
                                indItem = artifactsDescriptions.GetItemByID(activeTask.TargetID);
                            }
                            UI.LoadDynamicTexture(this.QuestIndicator.DynamicTexture, "/Items/" + indItem.IconName);
                            this.QuestIndicator.Circle.color = this.uiColors.QuestIndicatorColor;
                            this.QuestIndicator.DynamicTexture.shader = this.defaultQuestIndicatorTextureShader;
                            this.QuestIndicator.DynamicTexture.color = Color.white;
                            cutQuestIndicatorItemID = activeTask.TargetID;
                        }

                        shouldShowQuestIndicator = true;
                    }
                }
            }
        }

        // Visibility is assigned on every non-throttled call, so an arrow hides as soon as no
        // branch sets its flag.
        this.QuestIndicator.Visible = shouldShowQuestIndicator;
        this.PlaceholderIndicator.Visible = shouldShowPlaceholderIndicator;
        // A lone arrow is centered at x = 0. When both show, the quest arrow shifts left and the
        // placeholder arrow shifts right by ArrowIndicatorsXOffset, so they do not overlap.
        if (shouldShowQuestIndicator && !shouldShowPlaceholderIndicator)
        {
            Useful.RepositionX(this.QuestIndicator.CachedTransform, 0f);
        }
        else if (shouldShowPlaceholderIndicator && !shouldShowQuestIndicator)
        {
            Useful.RepositionX(this.PlaceholderIndicator.CachedTransform, 0f);
        }
        else if (shouldShowQuestIndicator && shouldShowPlaceholderIndicator)
        {
            Useful.RepositionX(this.QuestIndicator.CachedTransform, -ArrowIndicatorsXOffset);
            Useful.RepositionX(this.PlaceholderIndicator.CachedTransform, ArrowIndicatorsXOffset);
        }
        // This schedules the next refresh. Calls within the next 0.1 seconds return immediately
        // and leave the arrows as they are.
        nextArrowIndicatorsUpdateTime = Time.time + 0.1f;
    }

    /// <summary>
    /// Replaces objectPosition with a zone passage marker when the object lies in a different map
    /// zone from the player. The position is left unchanged when the player's zone is unknown (-1),
    /// when no marker is found, or when the player already stands close to the marker.
    /// </summary>
    private void clampObjectPosition(ref Vector3 objectPosition)
    {
        bool bPrimary = Useful.GetCurrentMapType() == MapTypes.SECONDARY;
        Vector3 playerPosition = FPSPlayer.Instance.CachedTransform.position;
        int playerZoneIndex = -1;
        int objectZoneIndex = -1;
        // Both positions are mapped to zone indices through the minimap data. The returned map
        // data itself is not used here.
        MiniMapWindow.GetCurrentMapData(objectPosition, out objectZoneIndex);
        MiniMapWindow.GetCurrentMapData(playerPosition, out playerZoneIndex);

        if ((playerZoneIndex != -1) && (playerZoneIndex != objectZoneIndex))
        {
            // The marker index is the player's zone minus one when moving toward a lower zone, and
            // the player's own zone when moving toward a higher one. For example, a player in zone
            // 2 with the object in zone 0 uses marker 1.
            int newZone = playerZoneIndex > objectZoneIndex ? playerZoneIndex - 1 : playerZoneIndex;
            // When bPrimary is false and the object is in zone 2, the marker choice for players in
            // zones 0 and 1 is overridden to marker 1 and marker 0.
            if(!bPrimary && (objectZoneIndex == 2))
            {
                if (playerZoneIndex == 0)
                {
                    newZone = 1;
                }
                else if (playerZoneIndex == 1)
                {
                    newZone = 0;
                }
            }                
            ZonesPassageMarker marker = ZonesPassageMarker.GetMarkerByIndex(newZone);

            if (marker != null)
            {
                Vector3 diff = playerPosition - marker.CachedTransform.position;
                float smallDist = 20f;
                float sqrDist = diff.sqrMagnitude;

                // The player must be more than 20 units from the marker (the squared distance is
                // compared with 400) for the marker to become the target. Once the player reaches
                // it, pointing there would be useless.
                if (sqrDist > smallDist * smallDist)
                {
                    objectPosition = marker.CachedTransform.position;
                }
                else if (Mathf.Abs(playerZoneIndex - objectZoneIndex) > 1)
                {
                    // When the player stands at the first marker and the zones are more than one
                    // apart, the next marker along the way is tried. For example, a player in zone
                    // 2 and an object in zone 0 step from marker 1 to marker 0.
                    newZone = playerZoneIndex > objectZoneIndex ? newZone - 1 : newZone + 1;
                    if(!bPrimary && (playerZoneIndex == 0) && (objectZoneIndex == 2))
                    {
                        newZone = 1;
                    }
                    marker = ZonesPassageMarker.GetMarkerByIndex(newZone);
                    sqrDist = (playerPosition - marker.CachedTransform.position).sqrMagnitude;

                    if (sqrDist > smallDist * smallDist)
                    {
                        objectPosition = marker.CachedTransform.position;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Projects a world point through the player camera into HUD coordinates around center, scaled
    /// to the viewport render. The result is clamped to a box of half-size radius. It returns
    /// false, with x and y possibly left at 0, when the point lies outside the field of view.
    /// </summary>
    public bool GetScreenCordinates(Vector3 trgPos, Vector2 center, Vector2 radius, out float x, out float y)
    {
        Camera wpCam = G.S.ViewPortCamera;
        MeshRenderer rend = G.S.ViewRenderedTextureMeshRenderer;

        // The renderer's bounds are multiplied by its local scale on x and y. This gives the
        // on-screen size used to convert the player camera's field of view into the viewport's.
        Vector3 rendSize = rend.bounds.size;
        Vector3 rendScale = rend.transform.localScale;

        x = y = 0;

        rendSize.y *= rendScale.y;
        rendSize.x *= rendScale.x;

        Camera playerCamera = FPSPlayer.Instance.mainCamera;
        Transform playerCamTrans = FPSPlayer.Instance.mainCamTransform;
        

        // The target is moved into player-camera local space, so x is sideways, y is up and z is
        // forward.
        Vector3 loc = playerCamTrans.InverseTransformPoint(trgPos);

        // The vertical half-angle is rescaled by the ratio of the viewport camera's orthographic
        // height to the rendered height. The horizontal half-angle is then derived through the
        // aspect ratio.
        float fovVert = playerCamera.fieldOfView * Mathf.Deg2Rad / 2f;
        float fovVertGun = Mathf.Atan(Mathf.Tan(fovVert) * wpCam.orthographicSize * 2f / rendSize.y);
        float fovHorizGun = Mathf.Atan(Mathf.Tan(fovVertGun) * wpCam.aspect);

        float angleHoriz = Mathf.Atan2(loc.x, loc.z);
        float absHorzAngle = Mathf.Abs(angleHoriz);
        float angleVert = Mathf.Atan2(loc.y, loc.z);
        float absVertAngle = Mathf.Abs(angleVert);

        // A point behind the camera has negative z, so its angle from atan2 exceeds 90 degrees and
        // always fails this test. Both half-angles come from atan and stay below 90 degrees.
        if (absHorzAngle > fovHorizGun)
        {
            return false;
        }
        else
        {
            // The ratio of tangents maps the visible range to -1 through 1. For example, a target
            // at the right edge gives 1, and x becomes center.x plus half the active UI width.
            x = Mathf.Clamp(Mathf.Tan(angleHoriz) / Mathf.Tan(fovHorizGun), -1, 1);
            x = center.x + x * UIRoot.Root.activeWidth * 0.5f;
        }

        if (absVertAngle > fovVertGun)
        {
            return false;
        }
        else
        {
            y = Mathf.Clamp(Mathf.Tan(angleVert) / Mathf.Tan(fovVertGun), -1f, 1f);
        }
         
        if (absHorzAngle <= fovHorizGun)
        {
            y = center.y + y * UIRoot.Root.activeHeight * 0.5f;
        }
        else
        {
            return false;
        }

        // The final clamp keeps the marker within radius of center even when the field of view
        // spans wider than the allowed box.
        x = Mathf.Min(Mathf.Max(x, center.x - radius.x), center.x + radius.x);
        y = Mathf.Min(Mathf.Max(y, center.y - radius.y), center.y + radius.y);

        
        return true;
    }

    /// <summary>
    /// Places one pooled construction marker over a construction, sized by distance and tinted by
    /// state, and advances index only when a marker was placed. Off-screen constructions consume no
    /// sprite.
    /// </summary>
    private void showConstructionIndicator(ConstructionData data, ref int index)
    {
        float x, y;
        // The projected point is one unit above the construction's origin.
        bool bResult = GetScreenCordinates(data.Trans.position + Vector3.up, ConstructionIndicatorsCenterPoint, constructionIndicatorsCircleRadius, out x, out y);
        if (!bResult)
        {
            return;
        }
                        
        UISprite sprite = null;
        // Sprites below constructionIndicatorsList.size are reused, and a new one is created only
        // when index reaches the end of the pool. The caller has to reset index for each pass.
        if (index < constructionIndicatorsList.size)
        {
            sprite = constructionIndicatorsList.buffer[index];
            sprite.Visible = true;
        }
        else
        {
            sprite = UI.AddUIObject<UISprite>(ConstructionIndicatorsPanel.cachedGameObject, ConstructionIndicatorPrefab);
            constructionIndicatorsList.Add(sprite);
        }
        // The size shrinks linearly between the min and max squared distances. For example, with
        // min 100, max 400 and a squared distance of 250, size is 1 - 150/300 = 0.5, then 0.6
        // after the +0.1 boost. At 500 it goes below zero and is clamped to 0.
        float size = 1f - Mathf.Abs((data.SquareDistanceToPlayer - sqrConstructionIndicatorMinDistance) / (sqrConstructionIndicatorMaxDistance - sqrConstructionIndicatorMinDistance));
        size = Mathf.Clamp01(Mathf.Min(size + 0.1f, 1f));
        sprite.width = Mathf.RoundToInt(DefaultConstructionIndicatorWidth * size);
        sprite.height = Mathf.RoundToInt(DefaultConstructionIndicatorHeight * size);        
        
        // Inactive constructions show white at half alpha. Active ones use the construction's own
        // arrow color, fully opaque.
        Color color = data.IsActive ? data.GetArrowColor() : Color.white;
        color.a = data.IsActive ? 1f : 0.5f;

        sprite.Phase = (int)data.Type;
        sprite.color = color;
        Useful.RepositionXY(sprite.cachedTransform, x, y);

        // The index is advanced only after a sprite has been used, so the next call fills the next
        // pool slot.
        index++;
    }

    /// <summary>
    /// Adds a persistent marker for a ranged mob only once. rangedMobsMap guards against
    /// duplicates, and rangedMobIndicatorsList keeps the sprite paired with its mob.
    /// </summary>
    public void ShowRangedMobIndicator(Transform mob)
    {
        if (!this.rangedMobsMap.Contains(mob))
        {
            UISprite indicator = getRangedMobIndicator();
            indicator.alpha = 1f;
            // The ranged path in showMobIndicator never touches the index, so a throwaway local is
            // passed.
            int index = 0;
            showMobIndicator(indicator, mob, MobState.Attacking, 0f, true, ref index);
            rangedMobIndicatorsList.Add(new RangedMobData(indicator, mob));
            rangedMobsMap.Add(mob);
        }
    }

    /// <summary>
    /// Places a mob marker on a ring around MobIndicatorsCenterPoint at the mob's bearing from the
    /// player. Ranged markers use the sprite passed in. Others take a pooled sprite from
    /// mobIndicatorsList at index and advance index only when shown.
    /// </summary>
    private void showMobIndicator(UISprite mobIndicator, Transform mob, MobState mobState, float squareDistance, bool bRangedIndicator, ref int index)
    {
        float angle = Useful.GetAngleBetweenTwoObjects(FPSPlayer.Instance.CachedTransform, mob.position);
        float fov = FPSPlayer.Instance.mainCamera.fieldOfView;
        // The bearing is compared with the whole field-of-view value on each side, not half of it.
        bool bInRange = angle >= -fov && angle <= fov;

        // An ordinary mob inside that range gets no marker. Ranged mobs keep theirs and only
        // switch appearance.
        if (bInRange && !bRangedIndicator)
        {
            return;
        }

        // Idle and undefined mobs are skipped before a pool sprite is claimed, so they use no
        // slot.
        if (!bRangedIndicator)
        {
            if (mobState == MobState.Idle || mobState == MobState.Undefined)
            {
                return;
            }

            if (index < mobIndicatorsList.size)
            {
                mobIndicator = mobIndicatorsList.buffer[index];
                mobIndicator.Visible = true;
            }
            else
            {
                mobIndicator = UI.AddUIObject<UISprite>(MobIndicatorsPanel.cachedGameObject, MobIndicatorPrefab);
                mobIndicatorsList.Add(mobIndicator);
            }
        }

        float radiusDelta = 0f;
        if (bRangedIndicator)
        {
            // A ranged marker switches sprite phase and color depending on whether the mob is in
            // view, and is pushed in or out from the ring by a radius delta for each state.
            mobIndicator.Phase = bInRange ? 1 : 0;
            Color colorTemp = bInRange ? Color.white : uiColors.AttackingMobStateIndicatorColor;
            colorTemp.a = 0.5f;
            mobIndicator.color = colorTemp;
            radiusDelta = bInRange ? VisibleRangedMobsRadiusDelta : InvisibleRangedMobsRadiusDelta;
        }
        else
        {
            Color newColor = Color.white;
            switch (mobState)
            {
                case MobState.Angry:
                    newColor = uiColors.AngryMobStateIndicatorColor;
                    break;

                case MobState.Attacking:
                    newColor = uiColors.AttackingMobStateIndicatorColor;
                    break;

                case MobState.LookingForPlayer:
                    newColor = uiColors.SearchingForPlayerMobStateIndicatorColor;
                    break;
            }
            // Alpha fades with squared distance from 0.5 at the minimum distance. For example,
            // with min 100 and max 900, a squared distance of 500 gives 0.5 - 400/800 = 0, and
            // values beyond that go negative.
            newColor.a = 0.5f - (squareDistance - sqrMobIndicatorMinDistance) / (sqrMobIndicatorMaxDistance - sqrMobIndicatorMinDistance);
            mobIndicator.color = newColor;
        }

        // The angle is converted so that a mob straight ahead (angle 0) gets 180 degrees. With the
        // sine and minus-cosine below, that places it at the top of the ring. An angle of 90 gives
        // 90 degrees and places the marker at the ring's right.
        float degs = 180f - angle;
        if (!bRangedIndicator)
        {
            // A new ordinary marker closer than MaxMobIndicatorsAngleDelta degrees to any other
            // visible one is hidden instead. Index is not advanced, so the same pool sprite is
            // reused by the next call.
            for (int ind = 0; ind < mobIndicatorsList.size; ++ind)
            {
                UISprite s = mobIndicatorsList[ind];
                if ((!s.Visible) || (s == mobIndicator))
                {
                    continue;
                }
                float diffAngle = Mathf.Abs(Mathf.DeltaAngle(s.OriginalAngle, degs));

                if (diffAngle <= MaxMobIndicatorsAngleDelta)
                {
                    mobIndicator.Visible = false;
                    return;
                }
            }
        }

        mobIndicator.OriginalAngle = degs;

        // The marker sits on the ring at center plus radius times (sin, -cos) of the converted
        // angle. Its rotation adds 180 degrees so it faces along the ring's radius.
        float x = MobIndicatorsCenterPoint.x + (mobIndicatorsCircleRadius + radiusDelta) * Mathf.Sin(degs * Mathf.Deg2Rad);
        float y = MobIndicatorsCenterPoint.y - (mobIndicatorsCircleRadius + radiusDelta) * Mathf.Cos(degs * Mathf.Deg2Rad);

        UI.RepositionXY(mobIndicator, x, y, true);
        Useful.SetRotationZ(mobIndicator.cachedTransform, degs + 180f);

        if (!bRangedIndicator)
        {
            ++index;
        }
    }

    /// <summary>
    /// Pops a recycled ranged-mob sprite and makes it visible, or creates one from the prefab when
    /// the cache is empty.
    /// </summary>
    UISprite getRangedMobIndicator()
    {
        UISprite indicator = null;
        if (this.cachedRangedMobIndicatorsList.size > 0)
        {
            indicator = this.cachedRangedMobIndicatorsList.Pop();
            indicator.Visible = true;
        }
        else
        {
            indicator = UI.AddUIObject<UISprite>(MobIndicatorsPanel.cachedGameObject, RangedMobIndicatorPrefab);
        }
        return indicator;
    }

    /// <summary>
    /// Keeps anomaly indication in step with reacting artifacts in inventory slots 40 through 46.
    /// Indicators whose artifact is no longer reacting in one of those slots are stopped.
    /// </summary>
    private void updateAnomalyIndicators()
    {
        // Every existing indicator starts as a candidate for removal. Each one still backed by a
        // reacting artifact is struck off the set below.
        this.tempArtifactIndicatorsSet.Clear();
        foreach (var kvp in this.artifactIndicatorsMap)
        {
            this.tempArtifactIndicatorsSet.Add(kvp.Value);
        }
        for (int i = 40; i < 47; ++i) 
        {
            Item selectedArtifact = player.InventorySlots.GetItemForSlot(i);
            if ((selectedArtifact != null) && (selectedArtifact.Type == Item.Types.ARTIFACT))
            {
                ArtifactItem artifact = (ArtifactItem)selectedArtifact;
                if (artifact.CurrentReactionState > 0)
                {
                    var art = this.indicateAnomaly(artifact);
                    if (art != null)
                    {
                        this.tempArtifactIndicatorsSet.Remove(art);
                    }
                }
            }
        }
        // Whatever remains in the set had no reacting artifact in the scanned slots this pass, so
        // its indication is stopped.
        foreach (var art in this.tempArtifactIndicatorsSet)
        {
            this.stopAnomalyIndication(art.Artifact);
        }
    }

    /// <summary>
    /// Fades the clicker notifications over their sound period and releases each one whose elapsed
    /// time is zero or less. Other code is told when a debuff slot frees up.
    /// </summary>
    private void updateClickerNotifications()
    {
        bool bChanged = false;
        for (int ind = 0; ind < clickerNotificationsList.size; ++ind)
        {
            UIDebuffButton notification = clickerNotificationsList.buffer[ind];
            // Elapsed time since the clicker sound start. A start time at or after the current
            // time counts as finished here.
            float workTime = Time.time - notification.ClickerSoundStartTime;
            if (workTime <= 0f)
            {
                notification.MobController = null;
                notification.Alpha = 1f;
                notification.Visible = false;
                DebuffsGroup.Reposition(true);
                bChanged = true;
                // After removing at ind, the index steps back so the element that shifted into
                // this position is not skipped.
                clickerNotificationsList.RemoveAt(ind);
                --ind;
            }
            else
            {
                // Alpha falls linearly with elapsed time. For example, with a period of 2 seconds
                // and 0.5 seconds elapsed, alpha is 0.75.
                notification.Alpha = 1f - workTime / notification.ClickerSoundPeriod;
            }
        }
        // The availability callback fires once per pass, however many notifications were released.
        if (bChanged)
        {
            onDebuffControlBecameAvailable();
        }
    }

    /// <summary>
    /// Shows one enemy-alert notification in the first hidden debuff button while any mob is
    /// counted in state 3 or state 2, across both AI counters. It releases the slot when neither
    /// count is positive.
    /// </summary>
    private void updateEnemyAlertNotifications()
    {
        // State 3 takes priority. A mob in that state sets bChased and suppresses bSearching,
        // which only affects the alpha below.
        bool bChased = (AI.MobStatesCounter[3] + BetterAI.MobStatesCounter[3]) > 0;
        bool bSearching = !bChased && ((AI.MobStatesCounter[2] + BetterAI.MobStatesCounter[2]) > 0);
        if (bChased || bSearching)
        {
            // If no debuff button is hidden, the notificator stays null and a slot is tried again
            // on the next call.
            if (enemyAlertNotificator == null)
            {
                for (int ind = 0; ind < debuffButtonsList.size; ++ind)
                {
                    UIDebuffButton debuffButton = debuffButtonsList.buffer[ind];
                    if (!debuffButton.Visible)
                    {
                        enemyAlertNotificator = debuffButton;
                        enemyAlertNotificator.Count = 1;
                        enemyAlertNotificator.SetCustomTexture("MonsterAlertIndicator");
                        enemyAlertNotificator.Visible = true;
                        DebuffsGroup.Reposition(true);
                        break;
                    }
                }
            }
            if (enemyAlertNotificator != null)
            {
                // Full alpha marks the state-3 alert, and half alpha marks the state-2 alert.
                enemyAlertNotificator.Alpha = bChased ? 1f : 0.5f;
            }
        }
        else
        {
            // Alpha is reset before the button is hidden and released, so the next owner of the
            // slot does not inherit the faded look.
            if (enemyAlertNotificator != null)
            {
                enemyAlertNotificator.Alpha = 1f;
                enemyAlertNotificator.Visible = false;
                enemyAlertNotificator = null;
                onDebuffControlBecameAvailable();
                DebuffsGroup.Reposition(true);
            }
        }
    }

    /// <summary>
    /// Measures the target's bearing in the horizontal plane after the same zone-marker clamping as
    /// the arrows, then places it on the radar through the angle overload.
    /// </summary>
    private void showRadarObject(Transform playerTransform, UIRadarObject.Types type, Vector3 position, string data, Color color, bool bAllowCulling = true)
    {
        this.clampObjectPosition(ref position);
        position.y = playerTransform.position.y;
        float angle = Useful.GetAngleBetweenTwoObjects(playerTransform, position);
        showRadarObject(angle, type, data, color, bAllowCulling);
    }

    /// <summary>
    /// Maps a bearing from -90 to 90 degrees onto the radar strip. Bearings outside that range are
    /// counted as culled west (below -90) or east (above 90) when culling is allowed, and are not
    /// drawn.
    /// </summary>
    private void showRadarObject(float angle, UIRadarObject.Types type, string data, Color color, bool bAllowCulling = true)
    {
        if (angle < -90f || angle > 90f)
        {
            if (bAllowCulling)
            {
                if (angle < -90f)
                {                    
                    ++radarWestCulledObjectCount;
                }
                else
                {
                    ++radarEastCulledObjectCount;
                }
            }
            return;
        }
        color.a = 0.5f;
        // Radar entries are reused from curRadarObjectsIndex upward, and the list grows by one
        // only when that index reaches its end. The index has to be reset before each fresh pass
        // of radar drawing.
        if (curRadarObjectsIndex >= radarObjectsList.size)
        {
            radarObjectsList.Add(UI.AddUIObject<UIRadarObject>(RadarObjects, RadarObjectPrefab));
        }
        UIRadarObject obj = radarObjectsList[curRadarObjectsIndex];
        obj.SetData(type, data, color);
        // The strip keeps a 10-unit margin on each side. For example, with a 220-wide background
        // and a 45-degree bearing, the offset is 100 × 0.5 = 50 to the right of the background's
        // center.
        float offset = (RadarBackground.width - 20f) * 0.5f * (angle / 90f);
        int posX = Mathf.RoundToInt(RadarBackground.cachedTransform.localPosition.x + offset);
        Useful.RepositionX(obj.CachedTransform, posX);
        ++curRadarObjectsIndex;
    }

    /// <summary>
    /// Places the yellow arrow sprite at the west or east end of the radar strip, using the same
    /// pooled entries and index as showRadarObject.
    /// </summary>
    private void showRadarArrow(bool bWest)
    {
        Color color = Color.white;
        color.a = 0.5f;
        if (curRadarObjectsIndex >= radarObjectsList.size)
        {
            radarObjectsList.Add(UI.AddUIObject<UIRadarObject>(RadarObjects, RadarObjectPrefab));
        }
        UIRadarObject obj = radarObjectsList[curRadarObjectsIndex];
        obj.SetData(UIRadarObject.Types.SPRITE, "YellowArrowIndicator", color);
        // The 16-unit margin is narrower than the 20 used for objects, so the arrow sits slightly
        // beyond the outermost object position.
        float offset = (RadarBackground.width - 16f) * 0.5f;
        if (bWest)
        {
            offset *= -1f;
        }
        int posX = Mathf.RoundToInt(RadarBackground.cachedTransform.localPosition.x + offset);
        Useful.RepositionX(obj.CachedTransform, posX);
        ++curRadarObjectsIndex;
    }

    /// <summary>
    /// Shows a notification in the first hidden debuff button while the player's radiation
    /// modificator differs from exactly 1, and releases it when the modificator returns to 1.
    /// </summary>
    private void updateRadiationShelterNotifications()
    {
        bool bUnderRadiation = player.PlayerData.RadiationModificator != 1f;
        if (bUnderRadiation)
        {
            // With no hidden debuff button, nothing is shown and a slot is tried again on the next
            // call.
            if (radiationShelterNotificator == null)
            {
                for (int ind = 0; ind < debuffButtonsList.size; ++ind)
                {
                    UIDebuffButton debuffButton = debuffButtonsList.buffer[ind];
                    if (!debuffButton.Visible)
                    {
                        radiationShelterNotificator = debuffButton;
                        radiationShelterNotificator.Count = 1;
                        radiationShelterNotificator.SetCustomBuffTexture("virusProtection");
                        radiationShelterNotificator.Visible = true;
                        DebuffsGroup.Reposition(true);
                        break;
                    }
                }
            }
        }
        else
        {
            if (radiationShelterNotificator != null)
            {
                radiationShelterNotificator.Visible = false;
                radiationShelterNotificator = null;
                onDebuffControlBecameAvailable();
                DebuffsGroup.Reposition(true);
            }
        }
    }

    /// <summary>
    /// Looks for a recipe that checkRecipe accepts, favourites first and then all known recipes.
    /// After a hit the next check waits 5 seconds, and after a miss it can run again on the next
    /// call.
    /// </summary>
    private void checkRecipes()
    {
        // A nextRecipesCheckTime of 0 or less disables the time gate. Any open QTE, craft,
        // placement or fatigue controller skips the check entirely.
        if ((nextRecipesCheckTime > 0 && Time.time < nextRecipesCheckTime)
            || QTEController.Instance != null
            || CraftController.Instance != null
            || PlaceholderPlacementController.Instance != null
            || FatigueController.Instance != null)
        {
            return;
        }
        float nextTimeCheck = 0f;
        bool bFoundRecipe = false;
        // The search stops at the first accepted recipe, so favourites win over the rest. The full
        // recipe map is scanned only when no favourite matched.
        foreach (int recipeID in player.PlayerData.FavouriteRecipeIDs)
        {
            bFoundRecipe = checkRecipe(recipesManager[recipeID]);
            if (bFoundRecipe)
            {
                nextTimeCheck = 5f;
                break;
            }
        }

        if (!bFoundRecipe)
        {
            foreach (var recipeIDToRecipe in recipesManager.RecipesMap)
            {
                bFoundRecipe = checkRecipe(recipeIDToRecipe.Value);
                if (bFoundRecipe)
                {
                    nextTimeCheck = 5f;
                    break;
                }
            }
        }
        // In construction mode the schedule is not advanced, so the previously stored check time
        // stays in effect.
        if(!player.PlayerData.IsConstructionMode)
        {
          nextRecipesCheckTime = Time.time + nextTimeCheck;
        }
    }
}
