namespace ME.Misc
{
    /// <summary>
    /// Prihlasovaci udaje k serveru.
    /// </summary>
    public interface Security
    {
        string UserName { get; }
        string Password { get; }
        bool IsLoggedIn { get; }
        bool LoginIfNecessary();
    }
}
