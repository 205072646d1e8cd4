/// <summary>
/// Three save formats; PlainText is 0, so it is the default value.
/// </summary>
internal enum SaveFormat
{
    PlainText = 0,
    Jwt = 1,
    None = 2
}
