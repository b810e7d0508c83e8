/*
 * Holds one shared tag-name string as a writable static field.
 */
namespace NovapointConnector
{
  public static class CommonStrings
  {
    public static string QTC_TAG_NAME = "QTC_TAG";
  }
}
