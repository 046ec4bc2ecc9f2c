namespace Filter.Networking.Instances
{
    /// <summary>
    /// Why a listener is recreated.
    /// </summary>
    enum IRCRecon
    {
        Restart
    }
}
