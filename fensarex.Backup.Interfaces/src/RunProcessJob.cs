/*
 * Runs an external program for one job element, streams its standard output and error lines into
 * the log, waits for it to end, optionally sleeps a configured number of seconds, and reports
 * success when the exit code is 0. A missing or nonexistent file name throws to the caller, while
 * failures while starting or waiting are logged and return false.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using fensarex.Backup.Helper;
using fensarex.Backup.Objects;

namespace fensarex.Backup.Interfaces
{
    internal class RunProcessJob
    {
        public static Boolean RunJob(RunProcessElement job)
        {
            if (String.IsNullOrWhiteSpace(job.FileName))
                throw new ArgumentException("FileName is null or empty!");

            // File.Exists requires a path to an existing file, so a bare command name that only
            // the system search path could resolve is rejected here.
            if (!File.Exists(job.FileName))
                throw new FileNotFoundException(String.Format("The file '{0}' was not found", job.FileName), job.FileName);

            try
            {
                // UseShellExecute must be false for output and error redirection to work.
                var processInfo = new ProcessStartInfo()
                                      {
                                          FileName = job.FileName,
                                          Arguments = job.Arguments,
                                          CreateNoWindow = true,
                                          UseShellExecute = false,
                                          RedirectStandardOutput = true,
                                          RedirectStandardError = true
                                      };

                // EnableRaisingEvents is needed for the Exited handler to run.
                using (var process = new Process()
                                  {
                                      StartInfo = processInfo,
                                      EnableRaisingEvents = true
                                  })
                {
                    // Output and error lines are read as they come; the last call of each
                    // handler carries null when its stream ends.
                    process.ErrorDataReceived += (s, e) =>
                                                     {
                                                         if (e.Data != null)
                                                             Logging.WriteError("while executing Process '{0}': {1}",
                                                                                job.Name, e.Data);
                                                     };
                    process.OutputDataReceived += (s, e) =>
                                                      {
                                                          if (e.Data != null)
                                                              Logging.WriteInformation("Process '{0}': {1}",
                                                                                       job.Name, e.Data);
                                                      };
                    // The finished message is logged here only when no wait is configured;
                    // otherwise it is written after the sleep below, so it appears once.
                    process.Exited +=
                        (s, e) =>
                            {
                                if (job.WaitSecondsToComplete <= 0)
                                    Logging.WriteInformation("Process '{0}' has finished", job.Name);
                            };
                
                    // Run the external command
                    process.Start();
                    // Asynchronous reading can begin only after Start, and the output events fire
                    // only once it has begun.
                    process.BeginOutputReadLine();
                    process.BeginErrorReadLine();

                    // Polls in 10-second steps with no overall limit, so a program that never ends
                    // keeps the job waiting.
                    while (!process.HasExited)
                    {
                        process.WaitForExit(10 * 1000);
                    }
                    // Only the wait without a limit also waits until all output has been read.
                    process.WaitForExit();
                    if (job.WaitSecondsToComplete > 0)
                    {
                        Logging.WriteInformation("Sleep timer found: wait for '{0}' seconds", job.WaitSecondsToComplete);
                        // The sleep starts after the program has exited; for example 30 seconds
                        // becomes 30,000 ms.
                        Thread.Sleep(job.WaitSecondsToComplete * 1000);
                        Logging.WriteInformation("Process '{0}' has finished", job.Name);
                    }
                
                    // A program that ends with an exit code other than 0 has failed.
                    return process.ExitCode == 0;
                }
            }
            catch (Exception e)
            {
                Logging.WriteError("while running process '{0}': {1}\n{2}", job.Name, e.Message, e.StackTrace);
                return false;
            }
        }
    }
}
