namespace DAXDesktopUI.ViewModel
{
    /// <summary>
    /// The service's profile ids.
    /// </summary>
    public enum ProfileType
    {
        Dynamic,
        Movie,
        Music,
        Game,
        Voice,
        Adv
    }
}
