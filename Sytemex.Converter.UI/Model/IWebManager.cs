namespace Sytemex.Converter.UI.Model
{
  /// <summary>
  /// Update check, download and the product's web pages. Every caller uses WebManager itself, so
  /// no member is called through this interface.
  /// </summary>
  public interface IWebManager
  {
  }
}
