/// <summary>
/// Jelly animation kinds numbered 0 to 9; the values are consecutive rather than powers of two, so
/// they cannot be combined as bits.
/// </summary>
public enum JellyAnimationFlag
{
  NONE = 0,
  APPEAR_WITH_DIRECTION = 1,
  APPEAR_AS_MOVED = 2,
  APPEAR_AS_NEW = 3,
  APPEAR_AS_POPUP = 4,
  APPEAR_AS_REAPPER = 5,
  APPEAR_AS_MERGE = 6,
  REMOVE_AS_PICKED_UP = 7,
  PREPARE_REMOVE = 8,
  PREPARE_REMOVE_CONNECTION = 9
}
