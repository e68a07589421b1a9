using System;

namespace Microsoft
{
  /// <summary>
  /// The exception that is thrown if there is an error with the Websocket.
  /// </summary>
  public class WebsocketException : Exception
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="WebsocketException"/> class.
    /// </summary>
    public WebsocketException()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="WebsocketException"/> class.
    /// </summary>
    /// <param name="message">
    /// A <see cref="string"/> that represents the exception message.
    /// </param>
    public WebsocketException(string message)
      : base(message)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="WebsocketException"/> class.
    /// </summary>
    /// <param name="message">
    /// A <see cref="string"/> that represents the exception message.
    /// </param>
    /// <param name="inner">
    /// A <see cref="Exception"/> that represents the inner exception.
    /// </param>
    public WebsocketException(
      string    message,
      Exception inner) : base(message, inner)
    {
    }
  }
}
