/*
 * Campfire contract: cached transform, TTL, efficiency, Feed by an amount, and adding craft data.
 */
using UnityEngine;

public interface ICampfireConstruction
{
  Transform CachedTransform { get; }

  float TTL { get; }

  float Efficiency { get; }

  void Feed(float amount);

  void AddCraftData(CraftedItemData craftData);
}
