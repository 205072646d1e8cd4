// Stand-in for UnityEngine's Screen: a fixed portrait phone screen (the engine is not rebuilt; see README).
namespace UnityEngine {
  public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation }

  public static class Screen {
    public static int width { get { return 1080; } }
    public static int height { get { return 1920; } }
    public static float dpi { get { return 320; } }
    public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
    public static bool autorotateToPortrait { get; set; } = true;
    public static bool autorotateToPortraitUpsideDown { get; set; } = true;
    public static bool autorotateToLandscapeLeft { get; set; } = true;
    public static bool autorotateToLandscapeRight { get; set; } = true;
  }
}
