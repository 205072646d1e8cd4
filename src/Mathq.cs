using UnityEngine;

/// <summary>
/// Angle helpers in degrees. Directions are measured counter-clockwise from +x; rotations turn
/// about z only, as everything on the field lies in the x/y plane.
/// </summary>
public static class Mathq {
  /// <summary>
  /// Angle of a direction in degrees, counter-clockwise from +x, in (-180, 180].
  /// </summary>
  public static float DegreesFromDirection(Vector2 direction) {
    return Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
  }

  /// <summary>
  /// Rotation that turns +x onto the direction, e.g. for a dash or arrow drawn along it.
  /// </summary>
  public static Quaternion QuaternionFromDirection(Vector2 direction) {
    return RotationZ(DegreesFromDirection(direction));
  }

  public static Quaternion QuaternionFromEuler(float x, float y, float z) {
    return Quaternion.Euler(x, y, z);
  }

  /// <summary>
  /// The same angle brought into (-180, 180], e.g. 270 gives -90 and -180 gives 180.
  /// </summary>
  public static float RotationCenteredAt0(this float degrees) {
    var a = degrees % 360f;
    if (a > 180f) {
      a -= 360f;
    } else if (a <= -180f) {
      a += 360f;
    }
    return a;
  }

  public static Quaternion RotationZ(float degrees) {
    return Quaternion.Euler(0f, 0f, degrees);
  }

  /// <summary>
  /// Turns current toward target the short way round by at most maxDelta degrees. The result is
  /// current plus the turn, so it is not wrapped.
  /// </summary>
  public static float SeekAngle(float current, float target, float maxDelta) {
    var delta = RotationCenteredAt0(target - current);
    return current + Mathf.Clamp(delta, -maxDelta, maxDelta);
  }
}
