namespace Galsator.Common.Rest.Service
{
    /// <summary>
    /// Called when the server cannot be reached.
    /// </summary>
    public delegate void ServiceUnavailableHandler();

    /// <summary>
    /// Called on 401.
    /// </summary>
    public delegate void AuthenticationFailureHandler();

    /// <summary>
    /// Called on 405.
    /// </summary>
    public delegate void MethodNotAllowedHandler();

    /// <summary>
    /// Called on 403.
    /// </summary>
    public delegate void ForbiddenExceptionHandler();

    /// <summary>
    /// Called on 404, except where a missing resource is an expected answer (GetFile).
    /// </summary>
    public delegate void NotFoundExceptionHandler();

    /// <summary>
    /// Called on 400.
    /// </summary>
    public delegate void BadRequestExceptionHandler();
}
