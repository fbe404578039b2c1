/*
 * Output formatting choice, either None (0) or Indented (1).
 */
namespace Newtonsoft.Json
{
    public enum Formatting
    {
        None = 0,
        Indented = 1
    }
}
