using System;

namespace Microsoft
{
  /// <summary>
  /// Represents the event data for a received message.
  /// </summary>
  public class MessageEventArgs : System.EventArgs
  {
    #region Public Fields

    /// <summary>
    /// Gets the message data.
    /// </summary>
    /// <value>
    /// A <see cref="string"/> that represents the message data.
    /// </value>
    public readonly string Message;

    #endregion

    /// <summary>
    /// Message holds the received payload as given, with no copy or parsing.
    /// </summary>
    public MessageEventArgs(string message)
    {
      Message = message;
    }
  }

  /// <summary>
  /// Represents the event data for an error.
  /// </summary>
  public class ErrorEventArgs : System.EventArgs
  {
    #region Public Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="ErrorEventArgs"/> class.
    /// </summary>
    /// <param name="code">
    /// An <see cref="int"/> that represents the numeric code of the error.
    /// </param>
    /// <param name="errorMessage">
    /// A <see cref="string"/> that represents the error message.
    /// </param>
    public ErrorEventArgs(int code, string errorMessage)
    {
      // Code and Message are fixed at construction because both fields are readonly.
      Code     = code;
      Message = errorMessage;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ErrorEventArgs"/> class.
    /// </summary>
    /// <param name="errorMessage">
    /// A <see cref="string"/> that represents the error message.
    /// </param>
    public ErrorEventArgs(string errorMessage) : this(1, errorMessage)
    {
    }

    #endregion

    #region Public Fields

    /// <summary>
    /// Gets the error message.
    /// </summary>
    /// <value>
    /// A <see cref="string"/> that represents the error message.
    /// </value>
    public readonly string Message;

    /// <summary>
    /// Gets the numeric code of the error.
    /// </summary>
    /// <value>
    /// An <see cref="int"/> that represents the numeric code of the error.
    /// </value>
    public readonly int Code;

    #endregion
  }

  /// <summary>
  /// Represents the event data for a closed connection.
  /// </summary>
  public class CloseEventArgs : System.EventArgs
  {
    #region Public Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="CloseEventArgs"/> class.
    /// </summary>
    /// <param name="code">
    /// A <see cref="int"/> that represents the status code indicating the reason for the close.
    /// </param>
    /// <param name="reason">
    /// A <see cref="string"/> that represents the reason for the close.
    /// </param>
    public CloseEventArgs(int code, string reason)
    {
      // The code is stored as an int, so any value supplied by the caller is kept without range
      // checks.
      Code = code;
      this.Reason = reason;
    }

    #endregion

    #region Public Fields

    /// <summary>
    /// Gets the reason for the close.
    /// </summary>
    /// <value>
    /// A <see cref="string"/> that represents the reason for the close.
    /// </value>
    public readonly string Reason;

    /// <summary>
    /// Gets the status code indicating the reason for the close.
    /// </summary>
    /// <value>
    /// An <see cref="int"/> that represents the status code indicating the reason for the close.
    /// </value>
    public readonly int Code;

    #endregion
  }
}
