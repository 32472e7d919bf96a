/*
 * Reads the SDI input and output counts and serial numbers of one or two capture cards by running
 * a card info command-line tool, then reconfigures each card by running a connector configuration
 * tool once per card. The constructor does the reading synchronously and fills the card A and card
 * B fields. PrepareCardConfiguration must be called before ApplyCardConfiguration: it finds the
 * configuration tool and builds one argument line per card. ApplyCardConfiguration runs those
 * lines on a thread-pool task, folds the tools' exit codes into one result and hands that result
 * to a caller-supplied callback.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Diagnostics;
using System.Windows;
using System.IO;
using Components.UI.Config;
using FrameWork.Win32Utilities;
using Framework.UI;
using System.Threading.Tasks;
using System.Threading;

namespace PrisaDex.XDControlPanel
{
    /// <summary>
    /// One selectable input/output split for a card, kept as a pair of counts with a display label
    /// built from them.
    /// </summary>
    public class SDIConfigEntry
    {
        string m_name;
        int m_inCount;
        int m_outCount;

        /// <summary>
        /// The label is what a list or combo box shows for this entry.
        /// </summary>
        public override String ToString()
        {
            return m_name;
        }

        public int InCount { get { return m_inCount; } }
        public int OutCount { get { return m_outCount; } }

        /// <summary>
        /// For inCount 2 and outCount 4 the label becomes "2 IN | 4 OUT".
        /// </summary>
        public SDIConfigEntry(int inCount, int outCount)
        {
            m_name = inCount + " IN | " + outCount + " OUT";
            m_inCount = inCount;
            m_outCount = outCount;
        }
    }

    public class SDIConfigHelper
    {
        /// <summary>
        /// Serials stay empty when the card info tool cannot be run or prints no matching card.
        /// </summary>
        string m_CardASerial = string.Empty;
        string m_CardBSerial = string.Empty;

        /// <summary>
        /// These counts are written only after every parsed value for the expected cards is zero or
        /// more, so a failed read leaves them at 0.
        /// </summary>
        int m_CardAInputCount;
        int m_CardAOutputCount;
        int m_CardBInputCount;
        int m_CardBOutputCount;
        
        /// <summary>
        /// Set after a configuration run reports that a reboot is needed; nothing in this class
        /// clears it, so later ApplyCardConfiguration calls skip running the tool.
        /// </summary>
        bool m_RequiresReboot = false;

        /// <summary>
        /// Tool path and argument lines are written by PrepareCardConfiguration and read by the
        /// background task in ApplyCardConfiguration.
        /// </summary>
        string m_ProcessToLaunchOnIOConfig = string.Empty;
        List<string> m_ArgumentsForIOConfig = new List<string>();
        /// <summary>
        /// Static, so each new helper's card count replaces it for every instance; both the card
        /// parse and the run-count check in ApplyCardConfiguration read it.
        /// </summary>
        static int m_TargetCardCount;

        /// <summary>
        /// Guards against starting a new preparation or run while a background run is in progress.
        /// </summary>
        bool m_UpdateRunning = false;

        /// <summary>
        /// Result codes passed to the ApplyCardConfiguration callback; a negative code reported by
        /// the configuration tool is passed through unchanged.
        /// </summary>
        public const int ExitCode_UnknownError = -1;
        public const int ExitCode_Success = 0;
        public const int ExitCode_RebootRequired = 1;
        public const int ExitCode_RunCountMismatch = 8675; // just some arbitrary number 

        public int CardAInputCount
        {
            get { return m_CardAInputCount; }
        }

        public int CardAOutputCount
        {
            get { return m_CardAOutputCount; }
        }

        public int CardBInputCount
        {
            get { return m_CardBInputCount; }
        }

        public int CardBOutputCount
        {
            get { return m_CardBOutputCount; }
        }

        /// <summary>
        /// A card counts as valid once either of its counts has been read as non-zero; a card that
        /// was never read keeps both at 0.
        /// </summary>
        public bool CardAIsValid
        {
            get { return m_CardAInputCount != 0 || m_CardAOutputCount != 0; }
        }

        public bool CardBIsValid
        {
            get { return m_CardBInputCount != 0 || m_CardBOutputCount != 0; }
        }

        public string CardASerial
        {
            get { return m_CardASerial; }
        }

        public string CardBSerial
        {
            get { return m_CardBSerial; }
        }

        public bool RequiresReboot
        {
            get { return m_RequiresReboot; }
        }

        /// <summary>
        /// Blocks until the card info tool has exited, because the card parse waits for it.
        /// </summary>
        public SDIConfigHelper(int no_cards)
        {
            m_TargetCardCount = no_cards;
            ParseMatroxCardInfo();
        }

        /// <summary>
        /// Returns false and leaves any earlier arguments untouched when the dictionary is empty, a
        /// run is in progress or the configuration tool is found in neither known location. Each
        /// key is used as a card serial number and each value supplies the counts for that card.
        /// </summary>
        public bool PrepareCardConfiguration(Dictionary<string, SDIConfigEntry> configs)
        {
            if (configs.Count == 0 || m_UpdateRunning)
                return false;

            m_ProcessToLaunchOnIOConfig = GetConnnectorConfigExePath();
            if (string.IsNullOrEmpty(m_ProcessToLaunchOnIOConfig))
                return false;

            m_ArgumentsForIOConfig.Clear();
            foreach (KeyValuePair<string, SDIConfigEntry> entry in configs)
            {
                // The counts are written after a literal 0, so 2 inputs and 4 outputs give a file
                // name ending "_8_02i04o.pin".
                string relativeExecPath = string.Format(@"Xmio5Le5ConnectorMapping\Dsxle5lp\dsxle5lp_8_0{0}i0{1}o.pin", entry.Value.InCount, entry.Value.OutCount);

                // Argument order in the format is serial first, then the file: the serial fills
                // -sn and the relative pin path fills -f.
                m_ArgumentsForIOConfig.Add(string.Format("load -f=\"{1}\" -sn={0} -ForceFpgaUpdateIfNeeded", entry.Key, relativeExecPath));
            }

            return true;
        }

        /// <summary>
        /// Returns at once; the callback receives one of the ExitCode values or a negative code
        /// from the tool.
        /// </summary>
        public void ApplyCardConfiguration(Action<int> action)
        {
            // Once a reboot has been flagged, the tool is not run again and the callback gets
            // ExitCode_RebootRequired directly.
            if (m_RequiresReboot)
            {
                try { NetUtilities.InvokeIfNecessary(action, ExitCode_RebootRequired); }
                catch (Exception ex)
                {
                    Utilities.FrameworkDebugOutput(string.Format("Exception occured {0}", ex.ToString()), "WPF");
                    Utilities.FrameworkDebugOutput("Couldn't invoke the post-IO Card update(b) delegate", "WPF");
                }

                return;
            }

            // Everything below runs on a thread-pool thread, so callers must not expect the cards
            // to be configured when this method returns.
            System.Threading.Tasks.Task.Run(() =>
            {
                int exitCode = ExitCode_Success;
                int runCount = 0;
                bool started = false;
                try
                {
                    // This return leaves the whole lambda, so the result block after the try is
                    // skipped and the callback is never invoked in this case.
                    if (m_UpdateRunning || string.IsNullOrEmpty(m_ProcessToLaunchOnIOConfig))
                        return;

                    m_UpdateRunning = true;
                    started = true;
                    Utilities.FrameworkDebugOutput("Setting up the SDI board IO configuration : " + m_ProcessToLaunchOnIOConfig, "MatroxConfig");

                    foreach (string cfgArgument in m_ArgumentsForIOConfig)
                    {
                        ProcessStartInfo startInfo = new ProcessStartInfo();
                        startInfo.FileName = m_ProcessToLaunchOnIOConfig;
                        startInfo.Arguments = cfgArgument;
                        startInfo.UseShellExecute = false;
                        startInfo.CreateNoWindow = true;
                        startInfo.RedirectStandardOutput = true;
                        startInfo.RedirectStandardInput = true;
                        // The tool runs from its own folder, so the relative pin file paths built
                        // in PrepareCardConfiguration resolve against it.
                        startInfo.WorkingDirectory = Directory.GetParent(m_ProcessToLaunchOnIOConfig).ToString();

                        Utilities.FrameworkDebugOutput("SDI board config args : " + cfgArgument, "MatroxConfig");

                        bool close = false;

                        // The using block disposes each process before the next argument line is
                        // run, so cards are configured one after another.
                        using (Process connectorConfig = new Process { StartInfo = startInfo })
                        {
                            // Attach output data handler.
                            connectorConfig.OutputDataReceived += (object sender, DataReceivedEventArgs e) => ExceptionLogger.PerformActionAndLogExceptions((string outputData) =>
                            {
                                if (!string.IsNullOrEmpty(outputData))
                                {
                                    // The prompt is answered with 'n' through redirected standard
                                    // input, which keeps the tool from rebooting the machine
                                    // itself.
                                    if (outputData.Contains("Do you want to reboot now? [Y/N]", StringComparison.OrdinalIgnoreCase))
                                        connectorConfig.StandardInput.WriteLine('n');// not ok to reboot so force the option to NO!
                                }
                            }, e.Data);

                            // The output handler is attached before Start, and BeginOutputReadLine
                            // can only follow Start, so no output line is missed.
                            connectorConfig.Start();

                            // Asynchronously read the standard output of the spawned process.
                            connectorConfig.BeginOutputReadLine();

                            // Wait for the process to finish.
                            while (!connectorConfig.HasExited && !close)
                            {
                                if (close)
                                {
                                    connectorConfig.StandardInput.WriteLine('n');// not ok to reboot so force the option to NO!
                                }
                                // Polls every 100 ms until the process exits.
                                Thread.Sleep(100); //  do not use WaitForExit cuz of blocking..
                            }

                            // Exit code 1 always wins over errors: runs ending with -3 and then 1
                            // give 1, and runs ending with -3 and -5 give -5 because the later
                            // error replaces the earlier one. Exit code 0 and other positive codes
                            // leave the result unchanged.
                            if (connectorConfig.ExitCode == ExitCode_RebootRequired)
                                exitCode = 1;
                            else if (connectorConfig.ExitCode <= ExitCode_UnknownError)
                            {
                                //only concern ourselves with other error codes [other than 'REBOOT REQUIRED'] when there's no 'REBOOT REQUIRED'.
                                if (exitCode != 1)
                                    exitCode = connectorConfig.ExitCode;
                            }

                            // Update successfully updated card count.
                            runCount++;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // An exception stops the remaining argument lines, but the result block below
                    // still runs with the count of runs finished so far.
                    Utilities.FrameworkDebugOutput(string.Format("Exception occured {0}", ex.ToString()), "WPF");
                    Utilities.FrameworkDebugOutput("Couldn't run the Configurator app", "WPF");
                }
                finally
                {
                    // The flag is only cleared by the run that set it.
                    if (started)
                        m_UpdateRunning = false;
                }

                try
                {
                    // Recorded before the count check, so a reboot is remembered even when the
                    // code handed to the callback becomes ExitCode_RunCountMismatch.
                    if (exitCode == 1)
                        m_RequiresReboot = true;

                    // Each finished process counts once, so with two target cards but one prepared
                    // argument line runCount is 1 and the callback gets ExitCode_RunCountMismatch.
                    if (runCount != m_TargetCardCount)
                        exitCode = ExitCode_RunCountMismatch;

                    // The final exit code goes to the callback through
                    // NetUtilities.InvokeIfNecessary.
                    NetUtilities.InvokeIfNecessary(action, exitCode);
                }
                catch (Exception ex)
                {
                    Utilities.FrameworkDebugOutput(string.Format("Exception occured {0}", ex.ToString()), "WPF");
                    Utilities.FrameworkDebugOutput("Couldn't invoke the post-IO Card update delegate", "WPF");
                }
            });
        }
        /// <summary>
        /// Only one fixed install path is checked; an empty string means the tool is absent.
        /// </summary>
        private string GetXinfoCLIExePath()
        {
            try
            {
                if (File.Exists(@"C:\Program Files\Matrox DSX-TopologyUtils\System64\mveXinfoCLI.exe"))
                {
                    return @"C:\Program Files\Matrox DSX-TopologyUtils\System64\mveXinfoCLI.exe";
                }
            }
            catch
            {
                return string.Empty;
            }

            return string.Empty;
        }

        /// <summary>
        /// The two install locations are checked in order and the first existing one is used; an
        /// empty string means neither exists.
        /// </summary>
        private string GetConnnectorConfigExePath()
        {
            try
            {
                if (File.Exists(@"C:\Program Files\Matrox DSX.utils\drivers\mvConnectorConfig.exe"))
                {
                    return @"C:\Program Files\Matrox DSX.utils\drivers\mvConnectorConfig.exe";
                }
                else if (File.Exists(@"C:\Program Files\Matrox DSX-TopologyUtils\drivers\mvConnectorConfig.exe"))
                {
                    return @"C:\Program Files\Matrox DSX-TopologyUtils\drivers\mvConnectorConfig.exe";
                }
            }
            catch
            {
                return string.Empty;
            }

            return string.Empty;
        }

        /// <summary>
        /// Runs the card info tool with "-r" and scans its output lines for serial, PCI bus and SDI
        /// lines. Lines for the first card are read until its SDI line, then lines for the second
        /// card. Afterwards the card with the lower bus number becomes card A.
        /// </summary>
        private void ParseMatroxCardInfo()
        {
            // When the path is empty, Start throws, the catch below logs it, and all counts stay
            // 0.
            String xinfoCLI = GetXinfoCLIExePath();
            try
            {
                Process xinfoProcess = new Process();
                xinfoProcess.StartInfo.FileName = xinfoCLI;
                xinfoProcess.StartInfo.Arguments = "-r";
                xinfoProcess.StartInfo.UseShellExecute = false;
                xinfoProcess.StartInfo.CreateNoWindow = true;
                xinfoProcess.StartInfo.RedirectStandardOutput = true;
                xinfoProcess.Start();
                if (xinfoProcess != null)
                {
                    // These locals are captured by the output handler and written on the thread
                    // that reads the output; the code below reads them after WaitForExit.
                    bool sdiFound = false;
                    bool firstCard = true;
                    int firstCardIn = 0;
                    int firstCardOut = 0;
                    string firstCardSerial = string.Empty;
                    int firstCardBus = 0;

                    int secondCardIn = 0;
                    int secondCardOut = 0;
                    string secondCardSerial = string.Empty;
                    int secondCardBus = 0;

                    List<string> outputList = new List<string>();
                    xinfoProcess.OutputDataReceived += (object sender, DataReceivedEventArgs e) => ExceptionLogger.PerformActionAndLogExceptions((string outputData) =>
                    {
                        // Once the expected number of SDI lines has been seen, later lines are
                        // neither parsed nor kept for the debug log.
                        if (!string.IsNullOrEmpty(outputData) && !sdiFound)
                        {
                            outputList.Add(outputData);

                            // Everything after the first colon, trimmed, becomes the serial of the
                            // card currently being read.
                            if (outputData.StartsWith("serial number:", StringComparison.OrdinalIgnoreCase))
                            {
                                var lines = outputData.Split(':');
                                if (firstCard)
                                {
                                    firstCardSerial = lines.Length > 1 ? lines[1].Trim() : string.Empty;
                                }
                                else
                                {
                                    secondCardSerial = lines.Length > 1 ? lines[1].Trim() : string.Empty;
                                }
                            }

                            // The third colon-separated field with " device" removed is the bus
                            // number, so for a line "pci b/d/f information: bus: 3 device: 0" the
                            // value is 3. A value that does not parse is stored as -1.
                            if (outputData.StartsWith("pci b/d/f information: bus:", StringComparison.OrdinalIgnoreCase))
                            {
                                var lines = outputData.Split(':');
                                string value = lines.Length > 1 ? lines[2].Trim() : string.Empty;
                                value = value.Replace(" device", "", StringComparison.OrdinalIgnoreCase);

                                if (firstCard)
                                {
                                    if (!int.TryParse(value, out firstCardBus))
                                        firstCardBus = -1;
                                }
                                else
                                {
                                    if (!int.TryParse(value, out secondCardBus))
                                        secondCardBus = -1;
                                }
                            }

                            // For a line such as "SDI: in: 4 out: 2" the third field " 4 out"
                            // gives 4 inputs and the fourth field gives 2 outputs.
                            if (outputData.StartsWith("SDI:", StringComparison.OrdinalIgnoreCase))
                            {
                                var lines = outputData.Split(':');
                                string inValue = lines.Length > 1 ? lines[2].Trim() : string.Empty;
                                inValue = inValue.Replace(" out", "", StringComparison.OrdinalIgnoreCase);

                                string outValue = lines.Length > 1 ? lines[3].Trim() : string.Empty;

                                if (firstCard)
                                {
                                    // A value that does not parse is stored as -42; being
                                    // negative, it fails the range checks after the process exits,
                                    // so the counts are not taken.
                                    if (!int.TryParse(inValue, out firstCardIn))
                                        firstCardIn = -42;

                                    if (!int.TryParse(outValue, out firstCardOut))
                                        firstCardOut = -42;
                                    firstCard = false;
                                    // The first SDI line ends the first card; with one target card
                                    // it also ends the scan.
                                    sdiFound = ( m_TargetCardCount == 1);
                                }
                                else
                                {
                                    if (!int.TryParse(inValue, out secondCardIn))
                                        secondCardIn = -42;

                                    if (!int.TryParse(outValue, out secondCardOut))
                                        secondCardOut = -42;
                                    
                                    sdiFound = true;
                                }
                            }
                        }
                    }, e.Data);

                    // Asynchronously read the standard output of the spawned process.
                    xinfoProcess.BeginOutputReadLine();

                    // The parameterless WaitForExit also waits for the asynchronous output reading
                    // to finish, so the captured locals are complete after this call.
                    xinfoProcess.WaitForExit();

                    if (outputList.Count > 0)
                    {
                        Utilities.FrameworkDebugOutput(string.Join("\r\n", outputList), "MXI");
                    }

                    xinfoProcess.Close();
                    xinfoProcess.Dispose();

                    // Without the expected number of SDI lines nothing is assigned. A target count
                    // other than 1 or 2 also assigns nothing.
                    if (sdiFound)
                    {
                        // In the single-card case the serial is kept even when the counts fail the
                        // range check.
                        if (m_TargetCardCount == 1)
                        {
                            m_CardASerial = firstCardSerial;
                            if (firstCardIn >= 0 && firstCardOut >= 0 && firstCardBus >= 0)
                            {
                                m_CardAInputCount = firstCardIn;
                                m_CardAOutputCount = firstCardOut;
                            }
                            else
                            {
                                Utilities.FrameworkDebugOutput("Unable to parse/read Matrox Card A info", "WPF");
                            }
                        }
                        else if (m_TargetCardCount == 2)
                        {
                            // always assume [bus:0 = cardA, bus:1 = cardB] !! must be that or else rioh will barf!!
                            if (firstCardBus < secondCardBus)
                            {
                                // The card on the lower bus becomes card A; with equal bus numbers
                                // the second card listed becomes card A.
                                m_CardASerial = firstCardSerial;
                                m_CardBSerial = secondCardSerial;
                            }
                            else
                            {
                                m_CardASerial = secondCardSerial;
                                m_CardBSerial = firstCardSerial;
                            }
                            // Counts are taken only if all six values are zero or more. A card
                            // with no bus line keeps bus 0 and still passes.
                            if (firstCardIn >= 0 && firstCardOut >= 0 && firstCardBus >= 0 && secondCardIn >= 0 && secondCardOut >= 0 && secondCardBus >= 0)
                            {
                                if (firstCardBus < secondCardBus)
                                {
                                    m_CardAInputCount = firstCardIn;
                                    m_CardAOutputCount = firstCardOut;
                                    m_CardBInputCount = secondCardIn;
                                    m_CardBOutputCount = secondCardOut;
                                }
                                else
                                {
                                    m_CardAInputCount = secondCardIn;
                                    m_CardAOutputCount = secondCardOut;
                                    m_CardBInputCount = firstCardIn;
                                    m_CardBOutputCount = firstCardOut;
                                }
                            }
                            else
                            {
                                Utilities.FrameworkDebugOutput("Unable to parse/read Matrox Card A-B info", "WPF");
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure to start or read the tool is only logged; the card fields keep
                // whatever they held.
                Utilities.FrameworkDebugOutput(string.Format("Exception occured {0}", ex.ToString()), "WPF");
                Utilities.FrameworkDebugOutput("Couldn't read from the Matrox xinfo app", "WPF");
            }
        }
    }
}
