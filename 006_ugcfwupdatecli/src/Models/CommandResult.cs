/*
 * Plain data types shared across the CLI: the outcome of a command, version and runtime records,
 * integer result codes and process-wide settings.
 */
using System;

namespace ugc_fwupdate_cli.Models
{
    public class CommandResult
    {
        /// <summary>
        /// Holds one of the ResultCode values; zero means OK and the failure codes are negative.
        /// </summary>
        public int ResultCode { get; set; }

        public string Message { get; set; }

        /// <summary>
        /// Untyped payload a command can attach beyond the code and message; readers must cast it
        /// to whatever type the producing command stored.
        /// </summary>
        public object ExtraData { get; set; }
    }

    public class MicroGC990VersionInfo
    {
        public string[] licenses { get; set; }


        public MicroGC990Version version { get; set; }

    }

    public class MicroGC990Version
    {
        public string ANYAPP { get; set; }

        public string channel_1 { get; set; }

        public string channel_2 { get; set; }

        public string channel_3 { get; set; }

        public string channel_4 { get; set; }

        public string field_case { get; set; }

        public string IOC { get; set; }

        public string MPU { get; set; }

        public string pump_1 { get; set; }

        public string pump_2 { get; set; }

        public string gasifier { get; set; }
    }

    public class NameValue
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }

    public class ProcessRuntime
    {
        public string Name { get; set; }

        public string TimeStamp { get; set; }

        public double MemorySize { get; set; }

        public double CPURate { get; set; }
    }

    public class ResultCode
    {
        public  static int OK = 0;

        public static int ERROR = -1;

        public static int PARAM_ERROR = -2;

        public static int NOT_IMPLEMENTED = -3;

        public static int UNKNOWN_ERROR = -4;
        public static int DUPLICATE_PROCESS = -5;
    }

    public class SystemConstants
    {
        /// <summary>
        /// Evaluated once, when SystemConstants is first touched, from the file version of the
        /// assembly that is running.
        /// </summary>
        public static string Version = System.Diagnostics.FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location).FileVersion;
        /// <summary>
        /// Settable process-wide flag that stays false until something assigns it.
        /// </summary>
        public static bool ConsoleModel = false;
    }
}
