/*
 * Holds the player's settings. The constructor picks defaults from the device and the GPU name,
 * and the data is written to a versioned binary layout. Load reads each field only if the stored
 * version includes it, so older saves keep the defaults for any fields added later. Two property
 * setters push values to other places: GlobalVisibilityDistance updates the interactive range and
 * the streaming radius, and GraphicsQuality sets the retina flag and both visibility distances
 * from the chosen quality.
 */
using System.IO;
using UnityEngine;
using System.Collections.Generic;

public class PlayerSettingsData : ISerializable
{

    public bool AllowPlayerJump = false;
    public bool AutomaticLootPickup = true;
    public bool DisableMusicPlayback = false;
    public bool IsGrassVisible = true;
    public bool MuteSound = false;
    public bool ShowStaticObjectsShadows = true;
    public bool ShowDynamicObjectsShadows = true;
    public bool IsRetinaGraphicsQuality = false;
    public bool ShowSecondaryFireButton = false;
    public bool ThrowViaDoubleTap = false;
    public bool AllowThrowablesAutoAim = true;
    public bool AutoLootPickup = true;
    public bool AllowCraftSpeedup = false;
    public bool ShowCommodityConstructionsOnMap = true;
    public bool ShowCommonConstructionsOnMap = true;
    public bool ShowHuntingConstructionsOnMap = true;
    public bool ShowIndustrialConstructionsOnMap = true;
    public bool ShowPlaceholdersOnMap = true;
    public bool ShowResourcesOnMap = true;
    public int MusicVolumePercent = 100;
    public int AmbientVolumePercent = 100;
    public int VisibilityDistance = 80;


    public bool AllowSSAO = true;
    public bool AllowEffects = true;
    public bool AllowShadows = true;
    public int MouseSensitivity = 4;



    public bool IsInCompatibilityMode = false;
    public AATypes AntiAliasingType;
    public RenderTextureQualities RenderTextureQuality;
    public int GrassVisibilityDistance = 0;
    public int VSyncCount = 0;
    public bool UseTwelveHourFormat = false;
    public bool InvertMouseXAxis = false;
    public bool InvertMouseYAxis = false;
    public bool EnableAutoAttack = false;

    /// <summary>
    /// This field is static and is not part of Save or Load.
    /// </summary>
    public static int CompatibilityModeDistance = 150;
    /// <summary>
    /// Filled with five default types by the constructor. It is saved as a count followed by one
    /// byte per type.
    /// </summary>
    public HashSet<RecipeData.PropertyTypes> ActiveRecipeFilterTypesMap = new HashSet<RecipeData.PropertyTypes>(); 

    private int globalVisibilityDistance = 80;


	/// <summary>
	/// Setting this also updates the standalone interactive-object range and VisibilityDistance.
	/// The streaming radius is updated only when GridStreaming has been initialized.
	/// </summary>
	public int GlobalVisibilityDistance
    {
        get
        {
            return globalVisibilityDistance;
        }

        set
        {
            globalVisibilityDistance      = value;
            FPSPlayer.StandaloneModeInteractiveObjectsRange = value;
            VisibilityDistance = value;


            if ( GridStreaming.IsInitialied )
                GridStreaming.S.visibilityRadius = value;
        }
    }

    private int currentQuality = -1;
    private GraphicsQualityTypes graphicsQuality = GraphicsQualityTypes.MEDIUM; 

    /// <summary>
    /// The setter derives other fields from the quality. HIGH turns on the retina flag and sets
    /// grass distance to 20. LOW uses the iPad3 visibility distance. MEDIUM and HIGH use the
    /// default visibility distance. LOW and MEDIUM set grass distance to 10.
    /// </summary>
    public GraphicsQualityTypes GraphicsQuality
    {
        get { return graphicsQuality;} 

        set
        {
            graphicsQuality = value;
            IsRetinaGraphicsQuality = graphicsQuality == GraphicsQualityTypes.HIGH;
            VisibilityDistance = graphicsQuality == GraphicsQualityTypes.LOW ? GameSettings.S.iPad3VisibilityDistance : GameSettings.S.DefaultVisibilityDistance;
            GrassVisibilityDistance = graphicsQuality == GraphicsQualityTypes.HIGH ? 20 : 10;
        }
    }

    /// <summary>
    /// Save always writes this version, and Load compares the stored version against it field by
    /// field.
    /// </summary>
    private byte version = 13;

    public PlayerSettingsData()
    {
        bool bIsPad = Useful.IsObsoleteIPad();
        bool bIsIPad3 = Useful.IsIpad3();


        IsGrassVisible = false;
        // Grass is shown unless the device is an obsolete iPad or an iPhone 4.
        if ( !bIsPad && !Useful.IsIphone4() )
            IsGrassVisible = true;


       IsRetinaGraphicsQuality = false;

       // Enables recipe filter types 0 through 4, five values in all. Load clears these only for
       // saves of version 12 or later.
       for ( int index = 0; index <= 4; ++index )
           ActiveRecipeFilterTypesMap.Add((RecipeData.PropertyTypes)index);


        IsRetinaGraphicsQuality = !UIRoot.IsHighQuality;
        // Simple check for hi-end device
        string gpuDeviceName = SystemInfo.graphicsDeviceName.ToLower().Trim();
        // The GPU name is lowercased and trimmed before it is looked up in the hi-end set. A
        // hi-end match sets only the retina flag, so graphicsQuality keeps its field default of
        // MEDIUM.
        if ( GameSettings.S.AndroidHiEndDevicesGPUNamesSet.Contains(gpuDeviceName) )
        {
            IsRetinaGraphicsQuality = true;
            Debug.Log("Hi-End device -> using high graphics quality by default");
        }
        else
        {
            IsRetinaGraphicsQuality = false;
        }
        // Simple check for low-end device
        if ( !IsRetinaGraphicsQuality )
        {
            // Check low-end devices
            bool isLowEndDevice = GameSettings.S.AndroidLowEndDevicesGPUNamesSet.Contains(gpuDeviceName);
            // Check absolute-trash devices
            bool isAbsoluteTrashDevice = !isLowEndDevice && GameSettings.S.AndroidAbsoluteGarbageDevicesGPUNamesSet.Contains(gpuDeviceName);

            // A GPU is counted as "absolute trash" only if it is not already in the low-end set.
            // Such devices also have grass hidden.
            if ( isAbsoluteTrashDevice )
            {
                IsGrassVisible = false;
            }

            if ( isLowEndDevice || isAbsoluteTrashDevice )
            {
                // Goes through the property setter, so the low visibility distance and a grass
                // distance of 10 are applied as well.
                GraphicsQuality = GraphicsQualityTypes.LOW;
                Debug.Log("Low-End device -> using low graphics quality by default");
            }
            else
            {
                GraphicsQuality = IsRetinaGraphicsQuality ? GraphicsQualityTypes.HIGH : GraphicsQualityTypes.MEDIUM;
            }
        }
        // Runs last, so it replaces any grass distance set by the GraphicsQuality setter above.
        GrassVisibilityDistance = 20;
    }

    public void SetDefaultQuality()
    {
    }

    /// <summary>
    /// The change is reported only when the mode actually changes.
    /// </summary>
    public void SetPickupMode(bool bAutomatic)
    {
        if ( AutoLootPickup != bAutomatic )
        {
            AutoLootPickup = bAutomatic;

            ReportPickupModeChange();
        }
    }

    public void ReportPickupModeChange()
    {
        string eventName = AutoLootPickup ? "Auto pickup mode set" : "Manual pickup mode set";

        AppsFlyer.TrackEvent(eventName, string.Empty);

        // The shared parameter map is cleared first so that no earlier parameters are sent with
        // this event.
        AppMetrica.TempMap.Clear();
        AppMetrica.Instance.ReportEvent(eventName, AppMetrica.TempMap);
    }

    /// <summary>
    /// The write order must match Load exactly, because Load reads the fields back in sequence and
    /// picks which ones to read by version.
    /// </summary>
    public void Save(BinaryWriter writer)
    {
        writer.Write(version);

        writer.Write(AllowPlayerJump);
        writer.Write(AutomaticLootPickup);
        writer.Write(DisableMusicPlayback);
        writer.Write(IsGrassVisible);
        writer.Write(MuteSound);
        writer.Write(ShowStaticObjectsShadows);
        writer.Write(ShowDynamicObjectsShadows);
        writer.Write(IsRetinaGraphicsQuality);
        writer.Write(ShowSecondaryFireButton);
        writer.Write(ThrowViaDoubleTap);
        writer.Write(AllowThrowablesAutoAim);
        writer.Write(AllowCraftSpeedup);
        writer.Write(AutoLootPickup);


        writer.Write(IsInCompatibilityMode);


        writer.Write(UseTwelveHourFormat);

        writer.Write(ShowCommodityConstructionsOnMap);
        writer.Write(ShowCommonConstructionsOnMap);
        writer.Write(ShowHuntingConstructionsOnMap);
        writer.Write(ShowIndustrialConstructionsOnMap);
        writer.Write(ShowPlaceholdersOnMap);
        writer.Write(ShowResourcesOnMap);
        writer.Write(InvertMouseXAxis);
        writer.Write(InvertMouseYAxis);

        writer.Write(MusicVolumePercent);
        writer.Write(AmbientVolumePercent);
        writer.Write(VisibilityDistance);
        writer.Write(AllowSSAO);
        writer.Write(AllowEffects);
        writer.Write(AllowShadows);
        writer.Write(EnableAutoAttack);
        writer.Write((byte)AntiAliasingType);

        writer.Write((byte)RenderTextureQuality);
        writer.Write(GrassVisibilityDistance);
        writer.Write(MouseSensitivity);

        writer.Write(VSyncCount);

        // Writes the backing field and not the property.
        writer.Write(globalVisibilityDistance);
        writer.Write(currentQuality);

        // Enums are written as single bytes, and Load casts them back from bytes.
        writer.Write((byte)GraphicsQuality);

        writer.Write(ActiveRecipeFilterTypesMap.Count);

        foreach (RecipeData.PropertyTypes recipeFilterType in ActiveRecipeFilterTypesMap)
        {
            writer.Write((byte)recipeFilterType);
        }
    }

    /// <summary>
    /// A field added in a later version is read only when the stored version is at least that
    /// version. Otherwise it keeps its current value. For example, a version 6 save reads
    /// MouseSensitivity but skips VSyncCount and currentQuality, which need version 8.
    /// </summary>
    public void Load(BinaryReader reader)
    {
        byte readVer = reader.ReadByte();

        AllowPlayerJump = reader.ReadBoolean();
        AutomaticLootPickup = reader.ReadBoolean();
        DisableMusicPlayback = reader.ReadBoolean();
        IsGrassVisible = reader.ReadBoolean();
        MuteSound = reader.ReadBoolean();
        ShowStaticObjectsShadows = reader.ReadBoolean();
        ShowDynamicObjectsShadows = reader.ReadBoolean();
        IsRetinaGraphicsQuality = reader.ReadBoolean();
        ShowSecondaryFireButton = reader.ReadBoolean();
        ThrowViaDoubleTap = reader.ReadBoolean();
        AllowThrowablesAutoAim = reader.ReadBoolean();
        AllowCraftSpeedup = reader.ReadBoolean();


        // AutoLootPickup and IsInCompatibilityMode follow AllowCraftSpeedup here, matching the
        // order in which Save writes them.
        if ( readVer >= 2 )
        {
            AutoLootPickup = reader.ReadBoolean();
            IsInCompatibilityMode = reader.ReadBoolean();
        }


        if ( readVer >= 7 )
        {
            UseTwelveHourFormat = reader.ReadBoolean();
        }

        ShowCommodityConstructionsOnMap = reader.ReadBoolean();
        ShowCommonConstructionsOnMap = reader.ReadBoolean();
        ShowHuntingConstructionsOnMap = reader.ReadBoolean();
        ShowIndustrialConstructionsOnMap = reader.ReadBoolean();
        ShowPlaceholdersOnMap = reader.ReadBoolean();

        if ( readVer >= 11 )
        {
            ShowResourcesOnMap = reader.ReadBoolean();
        }

        if ( readVer >= 10 )
        {
            InvertMouseXAxis = reader.ReadBoolean();
            InvertMouseYAxis = reader.ReadBoolean();
        }

        MusicVolumePercent = reader.ReadInt32();
        AmbientVolumePercent = reader.ReadInt32();
        VisibilityDistance = reader.ReadInt32();

        if ( readVer >= 3 )
        {
            AllowSSAO = reader.ReadBoolean();
        }

        if ( readVer >= 4 )
        {
            AllowEffects = reader.ReadBoolean();
            AllowShadows = reader.ReadBoolean();
        }

        if ( readVer >= 13 )
        {
            EnableAutoAttack = reader.ReadBoolean();
        }

        if ( readVer >= 3 )
        {
            AntiAliasingType = (AATypes)reader.ReadByte();
        }

        if ( readVer >= 9 )
        {
            RenderTextureQuality = (RenderTextureQualities)reader.ReadByte();
        }

        if ( readVer >= 5 )
        {
            GrassVisibilityDistance = reader.ReadInt32();
        }

        if ( readVer >= 6 )
        {
            MouseSensitivity = reader.ReadInt32();
        }

        if ( readVer >= 8 )
        {
            VSyncCount = reader.ReadInt32();
        }

        if ( readVer >= 3 )
        {
            // Assigns the backing field, so the setter does not run and the streaming radius and
            // interactive range are left unchanged.
            globalVisibilityDistance = reader.ReadInt32();

        }
        if ( readVer >= 8 )
        {
            currentQuality = reader.ReadInt32();
        }

        // This sets the backing field directly, so VisibilityDistance,
        // GrassVisibilityDistance and the retina flag that were just read are kept.
        if ( readVer >= 1 )
            graphicsQuality = (GraphicsQualityTypes)reader.ReadByte();

        // The constructor's default filters are cleared before the saved set is read. Saves older
        // than version 12 keep the five defaults.
        if ( readVer >= 12 )
        {
            ActiveRecipeFilterTypesMap.Clear();
            int filterTypesRecordsCount = reader.ReadInt32();
            for (int i = 0; i < filterTypesRecordsCount; i++)
            {
                RecipeData.PropertyTypes type = (RecipeData.PropertyTypes) reader.ReadByte();
                ActiveRecipeFilterTypesMap.Add(type);
            }
        }

    }


}
