/*
 * Loads the MapName scene through GameClient when a player-layer collider enters this trigger.
 */
using UnityEngine;
using Helper;

public class MapLoader : MonoBehaviour
{
    public string MapName = string.Empty;

    private void OnTriggerEnter(Collider col)
    {
        if (col.gameObject.layer == Layers.PlayerLayerIndex)
        {
            GameClient.S.LoadScene(MapName, true);
        }
    }
}
