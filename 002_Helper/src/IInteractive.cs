/*
 * Three small interfaces: positioned entities, activatable objects with a transform, and items
 * that can be picked up.
 */
using UnityEngine;

public interface IInteractiveEntity
{
  Vector3 GetPosition();

  float GetInteractionButtonHeightOffset();

  bool IsConstructionBlock();
}

public interface IInteractiveObject
{
  Transform GetTransform();

  void Activate();
}

public interface IPickupItem
{
  void PickUpItem();
}
