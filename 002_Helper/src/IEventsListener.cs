/*
 * UI input callbacks for press, click, double click, drag and drop, plus visibility, an
 * input-blocked flag and a nested listener.
 */
using UnityEngine;

public interface IEventsListener
{
  void onPress(bool bPressed);

  void onClick();

  void onDoubleClick();

  void onDrag(GameObject draggedObject, Vector2 delta);

  void onDrop(GameObject draggedObject);

  void onPressUpWhenBlocked();

  bool Visible { get; set; }

  bool IsInputBlocked { get; set; }

  IEventsListener DragAndDropEventsListener { get; set; }
}
