// Example: runs 003's jobs behind the licence check, at the engine each component creates in its constructor.
// Usage: mono SftpClientExample.exe ssh ...   (SshJobs.cs)
//        mono SftpClientExample.exe cert ...  (CertJobs.cs)
using System;
using System.Linq;

public static class Program
{
    public static int Main(string[] args)
    {
        string[] rest = args.Skip(1).ToArray();
        switch (args.Length > 0 ? args[0] : "")
        {
            case "ssh": return SshJobs.Run(rest);
            case "cert": return CertJobs.Run(rest);
            default:
                Console.WriteLine("usage: SftpClientExample.exe ssh ... | cert ...");
                return 2;
        }
    }
}
