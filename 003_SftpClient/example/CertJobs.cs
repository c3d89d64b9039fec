using System;

public static class CertJobs
{
    public static int Run(string[] args)
    {
        throw new NotImplementedException();
    }
}
