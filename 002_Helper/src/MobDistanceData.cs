using UnityEngine;

/// <summary>
/// Struct is used to store mob and distance from it to player.
/// </summary>
public struct MobDistanceData
{
    public RespawnableObject Controller;
    public float SquareDistance;

    public MobDistanceData(RespawnableObject Controller, float SquareDistance)
    {
        this.Controller = Controller;
        this.SquareDistance = SquareDistance;
    }

    //Compare two mob by distance to player.
    public static int Comparator(MobDistanceData data, MobDistanceData anotherData)
    {
        if (data.SquareDistance < anotherData.SquareDistance)
        {
            return -1;
        }
        else if (data.SquareDistance > anotherData.SquareDistance)
        {
            return 1;
        }

        return 0;
    }
}
