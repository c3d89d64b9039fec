namespace ugc_fwupdate_cli
{
    public delegate void LogDelegate(object sender, string message);

    public delegate void ProgressDelegate(object sender, int progress);

    public delegate void StatusDelegate(object sender, string status);

    /// <summary>
    /// Takes the normal and the error output of one command.
    /// </summary>
    public delegate bool CommandResponseDelegate(string normalResponse, string errorResponse);

    public delegate void Tick(int seconds);
}
