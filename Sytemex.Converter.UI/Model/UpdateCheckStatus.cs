namespace Sytemex.Converter.UI.Model
{
  /// <summary>
  /// Result of WebManager.CheckUpdates.
  /// </summary>
  public enum UpdateCheckStatus
  {
    Unknown,
    YourVersionIsAlright,
    YourVersionIsOld,
    Except
  }
}
