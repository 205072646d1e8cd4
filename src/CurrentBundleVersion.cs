/// <summary>
/// The version of the app bundle, reported to analytics.
/// </summary>
public static class CurrentBundleVersion {
  public const string version = "1.0";
}
