/// <summary>
/// Layer indices of the things triggers react to (see Layers): the player and the mobs' bodies.
/// </summary>
public enum CollisionLayer
{
	Player = 11,
	AIPlayerView = 13
}
