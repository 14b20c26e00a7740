/*
 * Provides a lazily created singleton that holds every skill in a list and in a map keyed by ID,
 * filled through Useful.LoadUpdatableData. The binary layout is a version byte, a count, and then
 * for each skill a group byte followed by that skill's own data. Load uses the group byte to
 * create the right skill type through the factory.
 */
using System.IO;
using System.Collections.Generic;

public class PlayerSkills : ISerializable
{
    private byte version;

    public List<Skill> SkillsList = new List<Skill>( 50 );
    private Dictionary <int,Skill> skillsMap = new Dictionary<int,Skill>();

    public PlayerSkills() { }

    private static PlayerSkills instance = null;
    public static PlayerSkills S
    {
        get
        {
            if ( instance == null )
            {
                createInstance();
            }

            return instance;
        }
    }

    public static bool IsInitialized
    {
        get
        {
            return ( instance != null );
        }
    }

    /// <summary>
    /// Clears the existing instance before loading again, because Load only appends and would
    /// otherwise add each skill twice.
    /// </summary>
    public static void Reload()
    {
        if ( IsInitialized )
        {
            instance.Clear();
            instance.LoadData();
        }
        else
        {
            createInstance();
        }
    }

    private static void createInstance()
    {
        instance = new PlayerSkills();
        instance.LoadData();
    }

    public void Clear()
    {
        SkillsList.Clear();
        skillsMap.Clear();
    }

    /// <summary>
    /// Returns null when no skill has the given ID.
    /// </summary>
    public Skill GetSkill( int id )
    {
        Skill skill = null;

        if ( skillsMap.TryGetValue( id, out skill ) )
        {
            return skill;
        }

        return null;
    }

    private bool LoadData()
    {
        return Useful.LoadUpdatableData("Skills", "Data", this, 0d);
    }

    public void Save(BinaryWriter writer)
    {
        writer.Write(version);

        writer.Write( SkillsList.Count );
        for ( int i=0; i<SkillsList.Count; i++ )
        {
            Skill skill = SkillsList[ i ];

            // The group byte comes first so that Load can create the correct skill type before the
            // skill reads its own data.
            writer.Write( (byte)skill.Group );
            skill.Save( writer );
        }
    }

    public void Load(BinaryReader reader)
    {
        byte readVer = reader.ReadByte();

        int skillsCount = reader.ReadInt32();
        for ( int i = 0; i < skillsCount; i++ )
        {
            Skill.Groups group = (Skill.Groups)reader.ReadByte();

            Skill skill = SkillsFactory.CreateSkill( group );
            skill.Load( reader );
            SkillsList.Add( skill );

            // Dictionary.Add throws if two skills have the same ID, so duplicate IDs stop the load
            // partway through.
            skillsMap.Add( skill.ID, skill );
        }
    }
}
