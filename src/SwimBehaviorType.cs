/// <summary>
/// Swim modes backed by int, where the explicit 0 and 1 continue implicitly up to ten.
/// </summary>
public enum SwimBehaviorType : int {
  SWIM_IDLE = 0,
  SWIM_SCHOOL_FOLLOW = 1,
  SWIM_TARGETED,
  SWIM_TO_POINT,
  SWIM_DISPERSE,
  SWIM_CHASE,
  SWIM_FREEFALL,
  SWIM_STRAFING,
  SWIM_PARKING,
  SWIM_FREE,
  SWIM_IDLE_BITE,
};
