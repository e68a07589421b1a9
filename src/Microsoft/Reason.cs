using System.Security.Principal;

namespace Microsoft
{
  /// <summary>
  /// Contains the values of close status code and reason specified for
  /// a WebSocket connection close.
  /// </summary>
  public class Reason
  {
    /// <summary>
    /// All fields start at their defaults, so code is 0, reason null and isClose false until set.
    /// </summary>
    public Reason()
    {
    }

    #region Public Fields

    public ushort code;
    public string reason;
    public bool isClose;

    #endregion
  }
}
