/*
 * Samples CPU and virtual-memory figures for a fixed list of process names on a remote host over
 * SSH and appends them as rows to a local CSV file until Stop is set. StartSendTopCommand drives
 * the whole flow: in each pass it runs top once per observed name, splits each matching line with
 * ProcessResult and hands the parsed values to WriteProcessRuntime. That method calls
 * PrepareCSVFile before every append to create the file, rotate it or add the header.
 * currentCSVFile is the state these steps share. A failed connection leads to a console prompt
 * offering a retry with a new address or an exit.
 */
using Renci.SshNet;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using ugc_fwupdate_cli.Models;
using System.Threading;
using ugc_fwupdate_cli.Utility;

namespace ugc_fwupdate_cli.Services
{
    class ugc_performance_service
    {
        public string HostIp { get; set; }
        public int Port { get; set; } = 22;
        public string UserName { get; set; }

        public PrivateKeyFile[] PrivateKeyFileArray { get; set; }

        public event LogDelegate LogEntry;
        /// <summary>
        /// Named from a 14-digit local timestamp plus ".csv"; PrepareCSVFile replaces the name when
        /// the file is missing or too large.
        /// </summary>
        private string currentCSVFile = "";
        public List<string> ObservedProcessList { get; set; }

        /// <summary>
        /// Read by the outer loop, the sampling loop and the retry prompt; setting it ends
        /// StartSendTopCommand after the current pass.
        /// </summary>
        public bool Stop { get; set; }

        /// <summary>
        /// Written as the first line of each new or empty CSV file.
        /// </summary>
        private string headers = "Time,ProcessName,CPU%,Virtual Memory(%)";

        public ugc_performance_service()
        {
            this.Stop = false;
            ObservedProcessList = new List<string>();
            // Each name is later used as a grep pattern against top output, so partial matches
            // also produce rows.
            ObservedProcessList.Add("4900app.exe");
            ObservedProcessList.Add("webapi-streaming");
            ObservedProcessList.Add("webapi-rest");
            ObservedProcessList.Add("humblui");
            ObservedProcessList.Add("HistoryLogDaemon");
            ObservedProcessList.Add("redis-server");
            ObservedProcessList.Add("nginx: worker process");
            ObservedProcessList.Add("nginx: master process");
            ObservedProcessList.Add("990dataviewer.exe");
            currentCSVFile = DateTime.Now.ToString("yyyyMMddHHmmss")+".csv";


        }

        public void StartSendTopCommand()
        {
            // Set to false while the prompt is shown; answering R sets it back, so the next
            // failure prompts again.
            bool isFirstDisconnect = true;
            while (!Stop)
            {
                SshClient sshClient = null;
                try
                {
                    Console.WriteLine("Start to connect " + HostIp);
                    using (sshClient = new SshClient(this.HostIp, this.Port, this.UserName, PrivateKeyFileArray))
                    {
                        sshClient.HostKeyReceived += (object sender, Renci.SshNet.Common.HostKeyEventArgs e) =>
                        {
                            e.CanTrust = KnownHosts.Check(this.HostIp, this.Port, e, Console.WriteLine);
                        };
                        sshClient.Connect();
                        Console.WriteLine("Start to record performance from " + HostIp);


                        // Passes follow one another with no delay, and all rows of a pass share
                        // one timestamp taken at its start.
                        while (true && !Stop)
                        {
                            string currentTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                            for (int i = 0; i < ObservedProcessList.Count; i++)
                            {

                                var command = "top -n 1 -b";
                                var subCommand = @"grep " + ObservedProcessList[i];
                                // The name is wrapped in single quotes so that names with spaces,
                                // such as the nginx entries, reach grep as one pattern; every
                                // matching line becomes its own row.
                                StringReader tmpResultStringReader = new StringReader(sshClient.CreateCommand(command + " | grep '" + ObservedProcessList[i] + "'").Execute());

                                #region Store to CSV file
                                while (true)
                                {
                                    string result = tmpResultStringReader.ReadLine();
                                    if (result == null)
                                    {
                                        break;
                                    }

                                    // Lines containing the text "grep <name>" are skipped so that
                                    // a listed grep command is not recorded as the process.
                                    if (!result.Contains(subCommand))
                                    {

                                        // Splits the line into 9 fields; field 7 is recorded as
                                        // the CPU rate, and a missing or non-numeric field becomes
                                        // 0.
                                        List<string> tmpList = ProcessResult(result, 9);
                                        double cpuRate = 0;
                                        double memory = 0;
                                        try
                                        {
                                            // HistoryLogDaemon takes its memory figure from field
                                            // 6; every other name uses field 5.
                                            if (ObservedProcessList[i] == "HistoryLogDaemon")
                                            {
                                                memory = Convert.ToDouble(tmpList[6]);
                                            }
                                            else
                                            {
                                                memory = Convert.ToDouble(tmpList[5]);
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            memory = 0;
                                        }
                                        try
                                        {
                                            cpuRate = Convert.ToDouble(tmpList[7]);
                                        }
                                        catch (Exception ex)
                                        {
                                            cpuRate = 0;
                                        }
                                        ProcessRuntime processRuntime = new ProcessRuntime()
                                        {
                                            Name = ObservedProcessList[i],
                                            CPURate = cpuRate,
                                            TimeStamp = currentTime,
                                            MemorySize = memory

                                        };
                                        this.WriteProcessRuntime(processRuntime);
                                    }
                                }

                                #endregion
                            }


                        }
                        sshClient.Disconnect();

                    }

                }

                catch (Exception ex)
                {


                    // Errors from disconnecting are ignored; the call only releases the connection
                    // before a retry.
                    try {

                        if (sshClient!=null)
                        {
                            sshClient.Disconnect();
                        }

                    }catch(Exception ex2)
                    {

                    }
                    if (isFirstDisconnect)
                    {
                        isFirstDisconnect = false;
                        while (true && !Stop)
                        {
                            Console.WriteLine("Cann't connect to instrument with ip:" + HostIp + ", Enter R to retry, Enter X to exit progress");
                            string input = Console.ReadLine();
                            // R asks for a new address and retries, X returns from the method, and
                            // any other input repeats the prompt.
                            if (input.ToUpper() == "R")
                            {
                                Console.WriteLine("Provide instrument address:");
                                string newIp = Console.ReadLine();
                                HostIp = newIp;
                                isFirstDisconnect = true;
                                break;
                            }
                            else if (input.ToUpper() == "X")
                            {
                                return;
                            }
                            
                        }
                    }
                    // Every failure that does not end in X waits 10 seconds before the next
                    // connection attempt.
                    Thread.Sleep(10000);
                }
            }


        }

        /// <summary>
        /// Runs before every row is written. A missing file gets a fresh timestamped name and is
        /// created empty; a file over 8,000,000 bytes is left alone and a new timestamped file is
        /// started in its place.
        /// </summary>
        private void PrepareCSVFile()
        {
            if (File.Exists(currentCSVFile) == false)
            {
                currentCSVFile = DateTime.Now.ToString("yyyyMMddHHmmss") + ".csv";
                Console.WriteLine("File not exist, create a new file:" + currentCSVFile);
                File.Create(currentCSVFile).Close();
            }
            FileInfo f = new FileInfo(currentCSVFile);

            if (f.Length > 8000000)
            {
                currentCSVFile = DateTime.Now.ToString("yyyyMMddHHmmss") + ".csv";
                Console.WriteLine("File too big, create a new file:" + currentCSVFile);
                File.Create(currentCSVFile).Close();
            }
            StreamReader readFile = new StreamReader(currentCSVFile);
            string readHeader = readFile.ReadLine();
            // A null first line means the file is empty, so the header is written into it.
            if (readHeader == null)
            {
                readFile.Close();
                File.WriteAllText(currentCSVFile, headers+"\n");
            }
            else
            {
                readFile.Close();
            }


        }

        private void WriteProcessRuntime(ProcessRuntime processRuntime)
        {
            // Up to 10 attempts: success sets the counter to 0 to leave the loop, each exception
            // costs one attempt, and after ten failures the row is dropped without throwing.
            int retryCount = 10;
            while (retryCount > 0)
            {
                try
                {
                    PrepareCSVFile();
                    string content = string.Format("{0},{1},{2},{3}",
                        processRuntime.TimeStamp,
                        processRuntime.Name,
                        processRuntime.CPURate,
                        processRuntime.MemorySize);
                    File.AppendAllText(currentCSVFile, content+"\n");
                    retryCount = 0;
                }
                catch (Exception ex)
                {
                    retryCount--;
                    Console.WriteLine("Write file failed and retry:" + retryCount.ToString());
                }
            }


        }

        /// <summary>
        /// Splits a line on spaces into exactly paramCount strings: the first paramCount-1 runs of
        /// non-space characters become separate fields, and the trimmed rest of the line becomes
        /// the last field, so it may hold spaces. With 9, "1 2 3 4 5 6 7 8 nginx: worker process"
        /// gives eight single tokens followed by "nginx: worker process".
        /// </summary>
        public List<string> ProcessResult(string result, int paramCount)
        {
            bool startWorking = true;
            bool lookingForLetter = false;
            string tempSetString = "";

            int startIndex = 0;
            int endIndex = 0;
            List<string> returnList = new List<string>();
            for (int i = 0; i < result.Length; i++)
            {
                // Tested before character i is read, so once paramCount-1 fields exist, the
                // remainder from the last separator is taken whole.
                if (returnList.Count == paramCount - 1)
                {
                    tempSetString = result.Substring(endIndex, result.Length - endIndex);
                    tempSetString = tempSetString.Trim();
                    returnList.Add(tempSetString);
                    break;
                }

                // A field is closed only by a following space, so a token that runs to the end of
                // the line is not added; "a b" with 9 gives "a" followed by eight empty strings.
                if (result[i] == ' ')
                {
                    if (startWorking)
                    {
                        lookingForLetter = false;
                        startWorking = true;
                    }
                    else if (lookingForLetter)
                    {
                        startWorking = true;
                        lookingForLetter = false;
                        endIndex = i;
                        tempSetString = result.Substring(startIndex, endIndex - startIndex);
                        returnList.Add(tempSetString);
                    }
                }
                else if (startWorking)
                {

                    lookingForLetter = true;
                    startWorking = false;
                    startIndex = i;
                }
                else if (lookingForLetter)
                {
                    //don't do anything
                    startWorking = false;
                    lookingForLetter = true;

                }
            }



            // Short lines are padded with empty strings, which the caller's parsing turns into 0.
            if (returnList.Count < paramCount)
            {
                int missingCount = paramCount - returnList.Count;
                for (int j = 0; j < missingCount; j++)
                {
                    returnList.Add("");
                }
            }
            return returnList;
        }
    }
}
