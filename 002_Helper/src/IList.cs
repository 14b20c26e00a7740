/*
 * UI list contract: a Tick call, press and drag input, and a visibility flag.
 */
using UnityEngine;

public interface IList
{
  void Tick();

  void onPress(bool bPressed);

  void onDrag(GameObject draggedObject, Vector2 delta);

  bool Visible { get; set; }
}
