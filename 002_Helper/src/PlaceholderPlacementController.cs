/*
 * Runs manual placement of a construction placeholder: an overlay with cancel, confirm, reset and
 * rotate buttons, plus snapping that moves the placeholder so one of its link points meets a link
 * point on a nearby placeholder or built block. It shares static state with
 * ConstructionPlaceholderTrigger (the placed placeholder, its initial pose and its validity flag)
 * and keeps its own static set of the objects taken as candidates in the last snap. Awake needs
 * ManuallyPlacedPlaceholder to exist, records its starting pose and sets the input and weapon
 * flags that OnDestroy clears. A drag end or a rotation runs SnapPlaceholder, which validates the
 * result and reverts it if invalid, and LateUpdate enables Confirm only while the position is
 * valid.
 */
using System.Collections.Generic;
using UnityEngine;


public class PlaceholderPlacementController : CachedMonoBehaviour
{
    public static PlaceholderPlacementController Instance { get; private set; }

    /// <summary>
    /// Objects taken as candidates by the last SnapPlaceholder; cleared on reset, on a failed or
    /// empty snap and on destroy.
    /// </summary>
    public static HashSet<GameObject> SnappaleObjectsSet = new HashSet<GameObject>();

    public UISprite Shadow;
    public UICustomButton CancelPlacementButton;
    public UICustomButton ConfirmPlacementButton;
    public UICustomButton ResetPlaceholderPositionButton;
    public UICustomButton SnapButton;
    public UICustomButton RotateLeftButton;
    public UICustomButton RotateRightButton;

    /// <summary>
    /// Base distances, scaled per construction type in SnapPlaceholder.
    /// </summary>
    public float MaxObjectsSnappingDistance = 20;
    public float MaxLinksDistance = 10;

    private BoxCollider2D BoxCollision;
    /// <summary>
    /// Each candidate's transform paired with the container holding its link points.
    /// </summary>
    private BetterList<SnappableObjectData> snappingVariants = new BetterList<SnappableObjectData>();


    public static void AddToScene()
    {
        Instance = UI.AddUIObject<PlaceholderPlacementController>(UICamera.list[0].CachedGameObject, "UI/Global/PlaceholderPlacementController");
    }

    /// <summary>
    /// SnapButton is left out; Start hides it.
    /// </summary>
    public bool Visible
    {
        set
        {
            CancelPlacementButton.Visible = value;
            ConfirmPlacementButton.Visible = value;
            ResetPlaceholderPositionButton.Visible = value;
            RotateLeftButton.Visible = value;
            RotateRightButton.Visible = value;
            Shadow.Visible = value;
        }
    }

    private void Awake()
    {
        // Both flags are set for the lifetime of this overlay and reset in OnDestroy.
        UICamera.CustomInputIgnoredGameObject = CachedGameObject;
        WeaponBehavior.HideWeapon = true;

        Shadow.width = UIRoot.Root.activeWidth;
        Shadow.height = UIRoot.Root.activeHeight;

        BoxCollision = this.GetComponent<BoxCollider2D>();
        UI.ResizeBoxCollider(BoxCollision, Shadow.width, Shadow.height);

        UICamera.onScreenResize += onScreenResize;

        // Recorded so the reset button can return the placeholder to where placement started.
        Transform manuallyPlacedPlaceholderTransform = ConstructionPlaceholderTrigger.ManuallyPlacedPlaceholder.CachedTransform;
        ConstructionPlaceholderTrigger.ManuallyPlacedPlaceholderInitialValidPosition = manuallyPlacedPlaceholderTransform.position;
        ConstructionPlaceholderTrigger.ManuallyPlacedPlaceholderInitialValidRotation = manuallyPlacedPlaceholderTransform.localRotation.eulerAngles;
    }

    private void Start()
    {
        CancelPlacementButton.Text = "Cancel";
        ConfirmPlacementButton.Text = "Confirm";
        ResetPlaceholderPositionButton.Text = "Reset";

        SnapButton.Visible = false;

        CancelPlacementButton.onClickAction = onCancelPlacementButtonClick;
        ConfirmPlacementButton.onClickAction = onConfirmPlacementButtonClick;
        ResetPlaceholderPositionButton.onClickAction = onResetPlaceholderPositionButtonClick;
        SnapButton.onClickAction = onSnapButtonClick;
        RotateLeftButton.onClickAction = onRotateLeftButtonClick;
        RotateRightButton.onClickAction = onRotateRightButtonClick;

        ConfirmPlacementButton.IsDisabled = true;
    }

    private void LateUpdate()
    {
        // Runs after the frame's updates, so the button follows the validity flag from the latest
        // validation.
        ConfirmPlacementButton.IsDisabled = !ConstructionPlaceholderTrigger.ManuallyPlacedPlaceholderPositionIsValid;
    }

    private void OnDestroy()
    {
        UICamera.CustomInputIgnoredGameObject = null;
        WeaponBehavior.HideWeapon = false;

        UICamera.onScreenResize -= onScreenResize;
        SnappaleObjectsSet.Clear();

        Instance = null;
    }

    public void OnDraggingStopped()
    {
        SnapPlaceholder();
    }

    #region Event Handlers
    private void onCancelPlacementButtonClick(UICustomButton button)
    {
        // Cancel destroys the placeholder itself; confirm keeps it where it is.
        Destroy(ConstructionPlaceholderTrigger.ManuallyPlacedPlaceholder.CachedGameObject);
        ConstructionPlaceholderTrigger.ResetDragging();
        Destroy(CachedGameObject);
    }

    private void onConfirmPlacementButtonClick(UICustomButton button)
    {
        ConstructionPlaceholderTrigger.ResetDragging();
        Destroy(CachedGameObject);
    }

    private void onSnapButtonClick(UICustomButton button)
    {
        SnapPlaceholder();
    }

    private void onRotateLeftButtonClick(UICustomButton button)
    {
        Transform manuallyPlacedPlaceholderTransform = ConstructionPlaceholderTrigger.ManuallyPlacedPlaceholder.CachedTransform;
        Vector3 rotation = manuallyPlacedPlaceholderTransform.localRotation.eulerAngles;
        // Turns the placeholder a quarter turn about Y, then snaps again from the new orientation.
        rotation.y -= 90;
        manuallyPlacedPlaceholderTransform.localRotation = Quaternion.Euler(rotation);

        SnapPlaceholder();
    }

    private void onRotateRightButtonClick(UICustomButton button)
    {
        Transform manuallyPlacedPlaceholderTransform = ConstructionPlaceholderTrigger.ManuallyPlacedPlaceholder.CachedTransform;
        Vector3 rotation = manuallyPlacedPlaceholderTransform.localRotation.eulerAngles;
        rotation.y += 90;
        manuallyPlacedPlaceholderTransform.localRotation = Quaternion.Euler(rotation);

        SnapPlaceholder();
    }

    private void onResetPlaceholderPositionButtonClick(UICustomButton button)
    {
        // Does nothing if no initial position was recorded; otherwise restores the pose, drops the
        // candidates and validates again.
        if (ConstructionPlaceholderTrigger.ManuallyPlacedPlaceholderInitialValidPosition.HasValue)
        {
            Transform manuallyPlacedPlaceholderTransform = ConstructionPlaceholderTrigger.ManuallyPlacedPlaceholder.CachedTransform;
            manuallyPlacedPlaceholderTransform.position = ConstructionPlaceholderTrigger.ManuallyPlacedPlaceholderInitialValidPosition.Value;
            manuallyPlacedPlaceholderTransform.localRotation = Quaternion.Euler(ConstructionPlaceholderTrigger.ManuallyPlacedPlaceholderInitialValidRotation);
            SnappaleObjectsSet.Clear();
            snappingVariants.Clear();
            ConstructionPlaceholderTrigger.ManuallyPlacedPlaceholder.ValidatePlacementPosition(0);
        }
    }
    #endregion

    #region Logic
    /// <summary>
    /// Finds the nearest usable pair of links and moves the placeholder onto it, then validates and
    /// undoes the move if the result is invalid.
    /// </summary>
    public void SnapPlaceholder()
    {
        float maxObjectsSnappingDistance = MaxObjectsSnappingDistance;
        float maxLinksDistance = MaxLinksDistance;
        float minLinkedObjectsDistance = ConstructionPlaceholderTrigger.ManuallyPlacedPlaceholder.MinLinkedObjectsDistance;

        ConstructionBlockItem.ConstructionTypes constructionType = ConstructionPlaceholderTrigger.ManuallyPlacedPlaceholderConstructionType;
        // Roofs use four times the base distances, fences use them unchanged, and every other type
        // uses twice: with defaults 20 and 10, a roof searches 80 and 40, a wall 40 and 20, and a
        // fence 20 and 10.
        if (constructionType == ConstructionBlockItem.ConstructionTypes.ROOF)
        {
            maxObjectsSnappingDistance *= 4;
            maxLinksDistance *= 4;
        }
        else if (constructionType != ConstructionBlockItem.ConstructionTypes.FENCE)
        {
            maxObjectsSnappingDistance *= 2;
            maxLinksDistance *= 2;
        }

        // Squared so they can be compared with sqrMagnitude without square roots; 40 becomes 1600.
        float maxObjectsSquareDistance = maxObjectsSnappingDistance * maxObjectsSnappingDistance;
        float maxLinksSquareDistance = maxLinksDistance * maxLinksDistance;
        float minLinkedObjectsSquareDistance = minLinkedObjectsDistance * minLinkedObjectsDistance;

        ConstructionPlaceholderTrigger manuallyPlacedPlaceholder = ConstructionPlaceholderTrigger.ManuallyPlacedPlaceholder;
        Vector3 manuallyPlacedPlaceholderPosition = manuallyPlacedPlaceholder.CachedTransform.position;
        HashSet<ConstructionBlock> blocks;

        // Cleared first, so the set and list describe only this snap.
        SnappaleObjectsSet.Clear();
        snappingVariants.Clear();

        Transform curLinks = manuallyPlacedPlaceholder.GetLinks(constructionType);
        // With no links for this type there is nothing to snap to, and the placeholder is neither
        // moved nor revalidated.
        if (curLinks == null)
        {
            return;
        }

        for (int i = 0; i < ConstructionPlaceholderTrigger.AllPlaceholders.Count; ++i)
        {
            ConstructionPlaceholderTrigger placeholder = ConstructionPlaceholderTrigger.AllPlaceholders[i];
            Transform placeholderTransform = placeholder.CachedTransform;
            Transform links = placeholder.GetLinks(constructionType);
            // The placeholder itself, placeholders without links for this type and those farther
            // away than the object range are skipped.
            if (placeholder == manuallyPlacedPlaceholder || links == null || (manuallyPlacedPlaceholderPosition - placeholderTransform.position).sqrMagnitude > maxObjectsSquareDistance)
            {
                continue;
            }

            snappingVariants.Add(new SnappableObjectData(placeholderTransform, links));
            SnappaleObjectsSet.Add(placeholder.CachedGameObject);
        }

        // Beams attach to foundations, roofs and walls attach to beams, and other types attach to
        // blocks of their own type.
        switch (constructionType)
        {
            case ConstructionBlockItem.ConstructionTypes.BEAM:
                blocks = ConstructionBlock.GetBlocks(ConstructionBlockItem.ConstructionTypes.FOUNDATION);
                break;
            case ConstructionBlockItem.ConstructionTypes.ROOF:
                blocks = ConstructionBlock.GetBlocks(ConstructionBlockItem.ConstructionTypes.BEAM);
                break;
            case ConstructionBlockItem.ConstructionTypes.WALL:
                blocks = ConstructionBlock.GetBlocks(ConstructionBlockItem.ConstructionTypes.BEAM);
                break;
            default:
                blocks = ConstructionBlock.GetBlocks(constructionType);
                break;
        }

        if (blocks != null)
        {
            foreach (ConstructionBlock block in blocks)
            {
                Transform blockTransform = block.CachedTransform;
                Transform links = block.GetLinks(constructionType);
                if (links == null || (manuallyPlacedPlaceholderPosition - blockTransform.position).sqrMagnitude > maxObjectsSquareDistance)
                {
                    continue;
                }

                snappingVariants.Add(new SnappableObjectData(blockTransform, links));
                SnappaleObjectsSet.Add(block.CachedGameObject);
            }
        }

        Transform nearestLink = null;
        Transform curPlaceholderLink = null;
        float nearestLinkSquareDistance = 0;

        // Each candidate is compared through the same ref variables, so the nearest pair over all
        // candidates wins.
        for (int i = 0; i < snappingVariants.Count; ++i)
        {
            processSnapping(curLinks, snappingVariants[i].Links, maxLinksSquareDistance, minLinkedObjectsSquareDistance, ref nearestLink,
                ref curPlaceholderLink, ref nearestLinkSquareDistance);
        }

        if (nearestLink != null)
        {
            // Moves the placeholder so its chosen link lands on the target link, subtracting the
            // link's localPosition turned by its rotation from the target position.
            manuallyPlacedPlaceholder.CachedTransform.position = nearestLink.position - (curPlaceholderLink.rotation * curPlaceholderLink.localPosition);
        }
        else
        {
            // Beams, roofs and walls that find no link drop their candidate set; other types keep
            // it.
            if (constructionType == ConstructionBlockItem.ConstructionTypes.BEAM || constructionType == ConstructionBlockItem.ConstructionTypes.ROOF ||
                constructionType == ConstructionBlockItem.ConstructionTypes.WALL)
            {
                SnappaleObjectsSet.Clear();
            }
        }

        manuallyPlacedPlaceholder.ValidatePlacementPosition(0);

        // An invalid snapped position is reverted to the position before snapping, with candidates
        // dropped and validation repeated.
        if (!ConstructionPlaceholderTrigger.ManuallyPlacedPlaceholderPositionIsValid)
        {
            manuallyPlacedPlaceholder.CachedTransform.position = manuallyPlacedPlaceholderPosition;
            SnappaleObjectsSet.Clear();
            snappingVariants.Clear();
            manuallyPlacedPlaceholder.ValidatePlacementPosition(0);
        }
    }

    /// <summary>
    /// Tests every pair of a placeholder link and a candidate link, updating the ref results when a
    /// pair is nearer than the current best and passes the overlap checks.
    /// </summary>
    private void processSnapping(Transform curLinks, Transform links, float maxLinksSquareDistance, float minLinkedObjectsSquareDistance, ref Transform nearestLink,
        ref Transform curPlaceholderLink, ref float nearestLinkSquareDistance)
    {
        Transform link;
        Transform snappingLink;
        Vector3 transformedLinkPosition = Vector3.zero;
        Vector3 placeholderBlockPosition = Vector3.zero;
        float squareDistance = 0;
        float snappingSquareDistance = 0;

        bool isRoofOrWall = ConstructionPlaceholderTrigger.ManuallyPlacedPlaceholderConstructionType == ConstructionBlockItem.ConstructionTypes.ROOF
            || ConstructionPlaceholderTrigger.ManuallyPlacedPlaceholderConstructionType == ConstructionBlockItem.ConstructionTypes.WALL;

        for (int i = 0; i < curLinks.childCount; ++i)
        {
            link = curLinks.GetChild(i);
            for (int k = 0; k < links.childCount; ++k)
            {
                snappingLink = links.GetChild(k);

                transformedLinkPosition = snappingLink.position;
                // The distance is horizontal, since the target takes this link's height: a link at
                // (0,2,0) and a target at (3,5,4) compare as (3,2,4), a squared distance of 25.
                transformedLinkPosition.y = link.position.y;
                squareDistance = (link.position - transformedLinkPosition).sqrMagnitude;
                snappingSquareDistance = 0;
                if (squareDistance > maxLinksSquareDistance)
                {
                    continue;
                }

                if (nearestLink == null || nearestLinkSquareDistance > squareDistance)
                {
                    // The position the placeholder would take if this pair were joined.
                    placeholderBlockPosition = snappingLink.position - (link.rotation * link.localPosition);
                    bool isMinLinkedObjectsDistanceReached = false;
                    for (int j = 0; j < snappingVariants.size; ++j)
                    {
                        // The pair is rejected if that position comes within the minimum linked
                        // distance of any candidate's origin; with a minimum of 1, a squared
                        // distance of 1 or less rejects it.
                        snappingSquareDistance = (snappingVariants[j].Trans.position - placeholderBlockPosition).sqrMagnitude;
                        if (snappingSquareDistance <= minLinkedObjectsSquareDistance)
                        {
                            isMinLinkedObjectsDistanceReached = true;
                            break;
                        }
                    }
                    if (isMinLinkedObjectsDistanceReached)
                    {
                        continue;
                    }

                    // Roofs and walls also need a later link of the placeholder, joined to some
                    // candidate link, to produce a position within the minimum linked distance of
                    // the first; the candidate link is filtered by squared height difference
                    // against the link range.
                    if (isRoofOrWall)
                    {
                        bool isFoundSameLink = false;
                        for (int j = i + 1; j < curLinks.childCount; ++j)
                        {
                            Transform curLink = curLinks.GetChild(j);
                            for (int l = 0; l < snappingVariants.Count; ++l)
                            {
                                Transform subLinks = snappingVariants[l].Links;
                                for (int a = 0; a < subLinks.childCount; ++a)
                                {
                                    Transform snappingSameLink = subLinks.GetChild(a);

                                    Vector3 transformedLinkPosition2 = snappingSameLink.position;
                                    transformedLinkPosition2.y = curLink.position.y;
                                    float squareDistance2 = (snappingSameLink.position - transformedLinkPosition2).sqrMagnitude;
                                    snappingSquareDistance = 0;
                                    if (squareDistance2 > maxLinksSquareDistance)
                                    {
                                        continue;
                                    }

                                    Vector3 placeholderBlockPosition2 = snappingSameLink.position - (curLink.rotation * curLink.localPosition);
                                    snappingSquareDistance = (placeholderBlockPosition - placeholderBlockPosition2).sqrMagnitude;
                                    if (snappingSquareDistance <= minLinkedObjectsSquareDistance)
                                    {
                                        isFoundSameLink = true;
                                        break;
                                    }
                                }
                            }
                        }
                        if (!isFoundSameLink)
                        {
                            continue;
                        }
                    }

                    nearestLink = snappingLink;
                    curPlaceholderLink = link;
                    nearestLinkSquareDistance = squareDistance;
                }
            }

            // For roofs and walls only the first placeholder link is tried as the anchor.
            if (isRoofOrWall)
            {
                break;
            }
        }
    }
    #endregion Logic

    #region Event Handlers
    private void onScreenResize()
    {
        Shadow.width = UIRoot.Root.activeWidth;
        Shadow.height = UIRoot.Root.activeHeight;

        // Fetched again before resizing the collider to the new screen size.
        BoxCollision = this.GetComponent<BoxCollider2D>();
        UI.ResizeBoxCollider(BoxCollision, Shadow.width, Shadow.height);

        UI.ForceUpdateBoxColliders(this.CachedGameObject);
    }
    #endregion Event Handlers
}
