namespace DAXDesktopUI.ViewModel
{
    /// <summary>
    /// Windows' endpoint form factors; only these two are used.
    /// </summary>
    public enum EndpointFormFactor
    {
        Speakers = 1,
        Headphones = 3
    }
}
