namespace SeldaNex
{
    /// <summary>
    /// Raised by App after it has saved its own state on deactivation, so pages can save theirs.
    /// </summary>
    public delegate void Application_DeactivatedEventHandler(object sender);
}
