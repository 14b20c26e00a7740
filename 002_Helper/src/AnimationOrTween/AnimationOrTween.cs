/*
 * Tween enums: Direction and DisableCondition use the same -1, 0, 1 scheme, with reverse at -1 and
 * forward at 1. Trigger names input events, some split into True and False variants.
 */
namespace AnimationOrTween
{
  public enum Direction
  {
    Reverse = -1,
    Toggle = 0,
    Forward = 1,
  }

  public enum DisableCondition
  {
    DisableAfterReverse = -1,
    DoNotDisable = 0,
    DisableAfterForward = 1,
  }

  public enum EnableCondition
  {
    DoNothing,
    EnableThenPlay,
  }

  public enum Trigger
  {
    OnClick,
    OnHover,
    OnPress,
    OnHoverTrue,
    OnHoverFalse,
    OnPressTrue,
    OnPressFalse,
    OnActivate,
    OnActivateTrue,
    OnActivateFalse,
    OnDoubleClick,
    OnSelect,
    OnSelectTrue,
    OnSelectFalse,
  }
}
