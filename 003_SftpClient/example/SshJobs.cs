using System;

public static class SshJobs
{
    public static int Run(string[] args)
    {
        throw new NotImplementedException();
    }
}
