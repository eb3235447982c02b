/*
 * Wraps two builds of the EPANET 2 native library behind one instance API, choosing the DLL on
 * each call from the VEPANET value given to the constructor; any value other than EPANET2_0_12
 * goes to the 2.2 library. Static helpers convert between VEPANET values, the version strings in
 * supportedEPANET and numeric codes. A run goes Open, then SolveH for hydraulics, SolveQ for water
 * quality, then Report and Close, because EPANET needs an open project before its hydraulic and
 * quality systems can open. SolveH and SolveQ drive the step loops, throttle progress callbacks to
 * about once per 100 ms, pump window messages and stop on cancel or on an error code above 100.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;
using System.Windows.Forms;

//EPANET2 DLL API

namespace RunSWMM5
{
    /// <summary>
    /// Static utility class of EPANET functions 
    /// </summary>
    public class EPANETFns
    {
        /// <summary>
        /// Constant for converting time in seconds to days.
        /// </summary>
        public const long SecondsInOneDay = 24 * 60 * 60;

        /// <summary>
        /// FirstVersion is the oldest library handled here; DefVersion is what GetVersion returns
        /// when a string matches no entry in supportedEPANET.
        /// </summary>
        public const VEPANET FirstVersion = VEPANET.EPANET2_0_12;
        public const VEPANET DefVersion = VEPANET.EPANET2_2;
        public const VEPANET CurrentVersion = VEPANET.EPANET2_2;
        /// <summary>
        /// Numeric codes returned by GetEPANETVersionNum, one for each supported library.
        /// </summary>
        public const double V20012 = 20012;
        public const double V22000 = 22000;
        /// <summary>
        /// Entries are indexed by the integer value of VEPANET, so their order has to follow the
        /// enum: GetEPANETVersion reads supportedEPANET[(int)version] and GetVersion casts the
        /// matching index back to VEPANET.
        /// </summary>
        public static readonly string[] supportedEPANET = new string[] { "2.00.12", "2.2" }; 

        /// <summary>
        /// Decides which DLL every wrapper below calls; it is set only in the constructors and
        /// stays fixed for the instance's life.
        /// </summary>
        private VEPANET EPANETVersion;
        /// <summary>
        /// Only passed through to the progress callback in SolveH and SolveQ so the caller can tell
        /// runs apart; it stays 0 with the one-argument constructor.
        /// </summary>
        private int ScenarioIndex;

        public EPANETFns(VEPANET currentVersion)
        {
            EPANETVersion = currentVersion;
        }

        /// <summary>
        /// Same as the other constructor, but also sets the index that SolveH and SolveQ hand to
        /// updateProgressDisplay.
        /// </summary>
        public EPANETFns(VEPANET currentVersion, int scenarioIndex)
        {
            this.EPANETVersion = currentVersion;
            this.ScenarioIndex = scenarioIndex;
        }

        /// <summary>
        /// Maps a version to its display string by its position in supportedEPANET; any value
        /// outside the array, such as a negative cast, yields "Unknown".
        /// </summary>
        public static string GetEPANETVersion(VEPANET version)
        {
            string ver;
            int versionInt = (int)version;
            if (versionInt >= 0 && versionInt < supportedEPANET.Length)
            {
                ver = supportedEPANET[versionInt];
            }
            else
            {
                ver = "Unknown";
            }
            return ver;
        }
        /// <summary>
        /// Returns V20012 only for EPANET2_0_12; every other value, including undefined ones, gets
        /// V22000.
        /// </summary>
        public static double GetEPANETVersionNum(VEPANET version)
        {
            double ver;
            switch (version)
            {
                case VEPANET.EPANET2_0_12:
                    ver = V20012;
                    break;
                case VEPANET.EPANET2_2:
                    ver = V22000;
                    break;
                default:
                    ver = V22000;
                    break;
            }
            return ver;
        }
        /// <summary>
        /// Takes the first exact, case-sensitive match in supportedEPANET and casts its index to
        /// VEPANET, so "2.2" gives index 1 and EPANET2_2 as long as the enum follows the array
        /// order; "2.20", null or an empty string match nothing and return DefVersion.
        /// </summary>
        public static VEPANET GetVersion(string versionStr)
        {
            VEPANET ver = DefVersion;
            for (int k = 0; k < supportedEPANET.Length; k++)
            {
                if (supportedEPANET[k] == versionStr)
                {
                    ver = (VEPANET)k;
                    break;
                }
            }
            return ver;
        }
        internal static bool IsBetaVersion(VEPANET version)
        {
            bool yes = false;
            return yes;
        }
        /// <summary>
        /// True only for EPANET2_0_12.
        /// </summary>
        internal static bool IsOlderVersion(VEPANET version)
        {
            bool yes = false;
            if (version == VEPANET.EPANET2_0_12)
            {
                yes = true;
            }
            return yes;
        }

        /// <summary>
        /// Makes the input file's folder the process working directory first, so relative report
        /// and output paths resolve against it. If the path has no folder part, SetCurrentDirectory
        /// throws; that exception is written to the console and rethrown before the DLL is called.
        /// Otherwise it returns the ENopen error code, where 0 means success.
        /// </summary>
        public int Open(string inpFile, string rptFile, string outFile)
        {
            try
            {
                System.IO.Directory.SetCurrentDirectory(System.IO.Path.GetDirectoryName(inpFile));
            }
            catch (Exception eME)
            {
                Console.Write(eME.Message);
                throw;
            }
            int err;
            // Every wrapper uses this same switch: each named version calls its own DLL, and any
            // other value falls back to the 2.2 library.
            switch (EPANETVersion)
            {
                case VEPANET.EPANET2_0_12:
                    err = EPANET2_0_12.UnsafeNativeMethods.ENopen(inpFile, rptFile, outFile);
                    break;
                case VEPANET.EPANET2_2:
                    err = EPANET2_2.UnsafeNativeMethods.ENopen(inpFile, rptFile, outFile);
                    break;
                default:
                    err = EPANET2_2.UnsafeNativeMethods.ENopen(inpFile, rptFile, outFile); //The default DLL
                    break;
            }
            return err;
        }

        /// <summary>
        /// Writes the EPANET report for the open project and returns the library's error code.
        /// </summary>
        internal int Report()
        {
            int err;
            switch (EPANETVersion)
            {
                case VEPANET.EPANET2_0_12:
                    err = EPANET2_0_12.UnsafeNativeMethods.ENreport();
                    break;
                case VEPANET.EPANET2_2:
                    err = EPANET2_2.UnsafeNativeMethods.ENreport();
                    break;
                default:
                    err = EPANET2_2.UnsafeNativeMethods.ENreport(); //The default DLL
                    break;
            }
            return err;
        }

        /// <summary>
        /// Ends the project opened by Open; the code returned by ENclose is discarded.
        /// </summary>
        internal void Close()
        {
            switch (EPANETVersion)
            {
                case VEPANET.EPANET2_0_12:
                    EPANET2_0_12.UnsafeNativeMethods.ENclose();
                    break;
                case VEPANET.EPANET2_2:
                    EPANET2_2.UnsafeNativeMethods.ENclose();
                    break;
                default:
                    EPANET2_2.UnsafeNativeMethods.ENclose(); //The default DLL
                    break;
            }
        }

        /// <summary>
        /// Opens the hydraulics analysis system.
        /// </summary>
        internal int OpenH()
        {
            int err;
            switch (EPANETVersion)
            {
                case VEPANET.EPANET2_0_12:
                    err = EPANET2_0_12.UnsafeNativeMethods.ENopenH();
                    break;
                case VEPANET.EPANET2_2:
                    err = EPANET2_2.UnsafeNativeMethods.ENopenH();
                    break;
                default:
                    err = EPANET2_2.UnsafeNativeMethods.ENopenH(); //The default DLL
                    break;
            }
            return err;
        }


        /// <summary>
        /// Call to initialize the hydraulics calculations.
        /// </summary>
        /// <returns>error code.</returns>
        internal int InitH()
        {
            int err;
            // A saveFlag of 1 asks EPANET to save the hydraulic results, which the later water
            // quality run reads.
            int saveFlag = 1;
            switch (EPANETVersion)
            {
                case VEPANET.EPANET2_0_12:
                    err = EPANET2_0_12.UnsafeNativeMethods.ENinitH(saveFlag);
                    break;
                case VEPANET.EPANET2_2:
                    err = EPANET2_2.UnsafeNativeMethods.ENinitH(saveFlag);
                    break;
                default:
                    err = EPANET2_2.UnsafeNativeMethods.ENinitH(saveFlag); //The default DLL
                    break;
            }
            return err;
        }


        /// <summary>
        /// Call to solve epanet hydraulics for given time step.
        /// </summary>
        /// <param name="currentTimeInSeconds">simulation time in seconds</param>
        /// <returns>error code.</returns>
        internal int RunH(ref long currentTimeInSeconds)
        {
            int err;
            switch (EPANETVersion)
            {
                case VEPANET.EPANET2_0_12:
                    err = EPANET2_0_12.UnsafeNativeMethods.ENrunH(ref currentTimeInSeconds);
                    break;
                case VEPANET.EPANET2_2:
                    err = EPANET2_2.UnsafeNativeMethods.ENrunH(ref currentTimeInSeconds);
                    break;
                default:
                    err = EPANET2_2.UnsafeNativeMethods.ENrunH(ref currentTimeInSeconds); //The default DLL
                    break;
            }
            return err;

        }

        /// <summary>
        /// Returns through nextTimeStep the number of seconds until the next hydraulic time; 0
        /// marks the end of the simulation period, and that is how SolveH leaves its loop.
        /// </summary>
        internal int NextH(ref long nextTimeStep)
        {
            int err;
            switch (EPANETVersion)
            {
                case VEPANET.EPANET2_0_12:
                    err = EPANET2_0_12.UnsafeNativeMethods.ENnextH(ref nextTimeStep);
                    break;
                case VEPANET.EPANET2_2:
                    err = EPANET2_2.UnsafeNativeMethods.ENnextH(ref nextTimeStep);
                    break;
                default:
                    err = EPANET2_2.UnsafeNativeMethods.ENnextH(ref nextTimeStep); //The default DLL
                    break;
            }
            return err;
        }
   

        /// <summary>
        /// Frees the hydraulics system; SolveH calls it on every path once OpenH has succeeded.
        /// </summary>
        internal int CloseH()
        {
            int err;
            switch (EPANETVersion)
            {
                case VEPANET.EPANET2_0_12:
                    err = EPANET2_0_12.UnsafeNativeMethods.ENcloseH();
                    break;
                case VEPANET.EPANET2_2:
                    err = EPANET2_2.UnsafeNativeMethods.ENcloseH();
                    break;
                default:
                    err = EPANET2_2.UnsafeNativeMethods.ENcloseH(); //The default DLL
                    break;
            }
            return err;
        }

        /// <summary>
        /// Opens the water quality analysis system.
        /// </summary>
        internal int OpenQ()
        {
            int err;
            switch (EPANETVersion)
            {
                case VEPANET.EPANET2_0_12:
                    err = EPANET2_0_12.UnsafeNativeMethods.ENopenQ();
                    break;
                case VEPANET.EPANET2_2:
                    err = EPANET2_2.UnsafeNativeMethods.ENopenQ();
                    break;
                default:
                    err = EPANET2_2.UnsafeNativeMethods.ENopenQ(); //The default DLL
                    break;
            }
            return err;


        }


        /// <summary>
        /// Call to initialize the water quality calculations.
        /// </summary>
        /// <returns>error code.</returns>
        internal int InitQ()
        {
            int err;
            // A saveFlag of 1 asks EPANET to save the water quality results to its output file.
            int saveFlag = 1;
            switch (EPANETVersion)
            {
                case VEPANET.EPANET2_0_12:
                    err = EPANET2_0_12.UnsafeNativeMethods.ENinitQ(saveFlag);
                    break;
                case VEPANET.EPANET2_2:
                    err = EPANET2_2.UnsafeNativeMethods.ENinitQ(saveFlag);
                    break;
                default:
                    err = EPANET2_2.UnsafeNativeMethods.ENinitQ(saveFlag); //The default DLL
                    break;
            }
            return err;

        }


        /// <summary>
        /// Call to solve epanet water quality for given time step.
        /// </summary>
        /// <param name="currentTimeInSeconds">simulation time in seconds</param>
        /// <returns>error code.</returns>
        internal int RunQ(ref long currentTimeInSeconds)
        {
            int err;
            switch (EPANETVersion)
            {
                case VEPANET.EPANET2_0_12:
                    err = EPANET2_0_12.UnsafeNativeMethods.ENrunQ(ref currentTimeInSeconds);
                    break;
                case VEPANET.EPANET2_2:
                    err = EPANET2_2.UnsafeNativeMethods.ENrunQ(ref currentTimeInSeconds);
                    break;
                default:
                    err = EPANET2_2.UnsafeNativeMethods.ENrunQ(ref currentTimeInSeconds); //The default DLL
                    break;
            }
            return err;

        }


        /// <summary>
        /// Like NextH, sets nextTimeStep to the seconds until the next quality step, or to 0 once
        /// the period is over.
        /// </summary>
        internal int NextQ(ref long nextTimeStep)
        {
            int err;
            switch (EPANETVersion)
            {
                case VEPANET.EPANET2_0_12:
                    err = EPANET2_0_12.UnsafeNativeMethods.ENnextQ(ref nextTimeStep);
                    break;
                case VEPANET.EPANET2_2:
                    err = EPANET2_2.UnsafeNativeMethods.ENnextQ(ref nextTimeStep);
                    break;
                default:
                    err = EPANET2_2.UnsafeNativeMethods.ENnextQ(ref nextTimeStep); //The default DLL
                    break;
            }
            return err;

        }


        /// <summary>
        /// Frees the water quality system; SolveQ calls it on every path once OpenQ has succeeded.
        /// </summary>
        internal int CloseQ()
        {
            int err;
            switch (EPANETVersion)
            {
                case VEPANET.EPANET2_0_12:
                    err = EPANET2_0_12.UnsafeNativeMethods.ENcloseQ();
                    break;
                case VEPANET.EPANET2_2:
                    err = EPANET2_2.UnsafeNativeMethods.ENcloseQ();
                    break;
                default:
                    err = EPANET2_2.UnsafeNativeMethods.ENcloseQ(); //The default DLL
                    break;
            }
            return err;

        }


        /// <summary>
        /// Solves for network hydraulics over entire simulation period.
        /// </summary>
        /// <param name="updateProgressDisplay">callback receiving elapsed days and the scenario index.</param>
        /// <param name="isCancelled">returns true when the run should stop.</param>
        /// <returns>The error code from epanet</returns>
        internal int SolveH(Action<double, int> updateProgressDisplay, Func<bool> isCancelled)
        {
            int error;
            DateTime t0;
            DateTime t1;
            long currentTimeInSeconds = 0;
            long nextTimeStep;
            // Simulated days completed so far; this is what gets reported, not wall-clock time.
            double elapsedTimeInDays = 0.0;


            // Record start time (t0) and check for error
            t0 = System.DateTime.Now;
            // An open failure returns at once with nothing to close, and here any nonzero code
            // counts; the later steps stop only on codes above 100.
            error = OpenH();
            if (error != 0)
            {
                return error;
            }

            // Initialize hyd analysis; a failure is returned as the cause
            error = InitH();
            // Codes up to 100 are warnings and let the run go on; above 100 the system is closed
            // before returning.
            if (error > 100)
            {
                CloseH();
                return error;
            }

            // Analyze hydraulics over simulation time
            do
            {
                // Reset on each pass so a failed RunH, which skips NextH, leaves 0 and ends the
                // loop.
                nextTimeStep = 0;

                error = RunH(ref currentTimeInSeconds);
                // NextH runs only when RunH returned no code above 100.
                if (error <= 100)
                {
                    error = NextH(ref nextTimeStep);
                }

                // Synchronize elapsed days value with the time step value
                t1 = System.DateTime.Now;
                TimeSpan interval = t1 - t0;
                // Throttles UI work so the callback and DoEvents run at most about once per 100 ms
                // of wall time, however many steps pass in between.
                if (interval.TotalMilliseconds > 100)
                {
                    // Pumps queued window messages so the UI keeps responding while the native
                    // loop runs.
                    Application.DoEvents();
                    // Reports the days reached before this step is added, so the display lags by
                    // at most one step.
                    updateProgressDisplay(elapsedTimeInDays, ScenarioIndex);
                    t0 = t1;
                }
                // Converts the step to days; for example, a 3600-second step adds 3600 / 86400 =
                // 0.0417 days.
                elapsedTimeInDays += ((double)nextTimeStep) / SecondsInOneDay;
            }
            while (nextTimeStep != 0 && error <= 100 && !isCancelled());

            // Close hyd analysis system
            CloseH();
            // Warnings up to 100 become success, so only codes above 100 reach the caller.
            if (error <= 100)
            {
                error = 0;
            }
            return error;
        }


        /// <summary>
        /// Solves for network water quality over entire simulation period.
        /// </summary>
        /// <param name="updateProgressDisplay">callback receiving elapsed days and the scenario index.</param>
        /// <param name="isCancelled">returns true when the run should stop.</param>
        /// <returns>The error code from epanet</returns>
        internal int SolveQ(Action<double, int> updateProgressDisplay, Func<bool> isCancelled)
        {
            int error;
            DateTime t0;
            DateTime t1;
            long currentTimeInSeconds = 0;
            long nextTimeStep;
            double elapsedTimeInDays = 0.0;


            // Record start time (t0) and check for error
            t0 = System.DateTime.Now;

            // Follows the same open, init, loop and close pattern as SolveH, but on the quality
            // system.
            error = OpenQ();
            if (error != 0)
            {
                return error;
            }

            // Initialize quality analysis; a failure is returned as the cause
            error = InitQ();
            if (error > 100)
            {
                CloseQ();
                return error;
            }

            // Analyze water quality over simulation time
            do
            {
                error = RunQ(ref currentTimeInSeconds);
                // Reset after RunQ here, with the same effect: a failed RunQ leaves 0 and ends the
                // loop.
                nextTimeStep = 0;
                if (error <= 100)
                {
                    error = NextQ(ref nextTimeStep);
                }


                // Synchronize elapsed days value with the time step value
                t1 = DateTime.Now;
                TimeSpan interval = t1 - t0;
                if (interval.TotalMilliseconds > 100)
                {
                    Application.DoEvents();
                    updateProgressDisplay(elapsedTimeInDays, ScenarioIndex);
                    t0 = t1;
                }

                elapsedTimeInDays += ((double)nextTimeStep) / SecondsInOneDay;
            }

            while (nextTimeStep != 0 && error <= 100 && !isCancelled());
            // Close quality analysis system
            CloseQ();

            // Unlike SolveH, the last code is returned unchanged, so a warning of 100 or less can
            // come back nonzero.
            return error;
        }



        /// <summary>
        /// Primitive EPANET 2.00.12 access utilizing unmanaged code.
        /// </summary>
        private class EPANET2_0_12
        {
            /// <summary>
            /// Entry points in epanet2.dll; each returns an EPANET error code, with 0 for success.
            /// The names match the 2.2 bindings, and only the DLL name tells the two apart.
            /// </summary>
            internal class UnsafeNativeMethods
            {
                [DllImport("epanet2.dll")]
                public static extern int ENopen(string inpFile, string rptFile, string outFile);


                [DllImport("epanet2.dll")]
                public static extern int ENreport();


                [DllImport("epanet2.dll")]
                public static extern int ENclose();
                [DllImport("epanet2.dll")]
                public static extern int ENopenH();
                [DllImport("epanet2.dll")]
                public static extern int ENinitH(int saveFlag);
                [DllImport("epanet2.dll")]
                public static extern int ENrunH(ref long currentTimeInSeconds);
                [DllImport("epanet2.dll")]
                public static extern int ENnextH(ref long nextTimeStep);
                [DllImport("epanet2.dll")]
                public static extern int ENcloseH();

                [DllImport("epanet2.dll")]
                public static extern int ENopenQ();
                [DllImport("epanet2.dll")]
                public static extern int ENinitQ(int saveFlag);
                [DllImport("epanet2.dll")]
                public static extern int ENrunQ(ref long currentTimeInSeconds);
                [DllImport("epanet2.dll")]
                public static extern int ENnextQ(ref long nextTimeStep);
                [DllImport("epanet2.dll")]
                public static extern int ENcloseQ();
            }
        }

        /// <summary>
        /// Primitive EPANET 2.2 access utilizing unmanaged code.
        /// </summary>
        private class EPANET2_2
        {
            /// <summary>
            /// Mirrors the 2.0.12 bindings against epanet2_2.dll, the library used for EPANET2_2
            /// and for any unlisted version.
            /// </summary>
            internal class UnsafeNativeMethods
            {
                [DllImport("epanet2_2.dll")]
                public static extern int ENopen(string inpFile, string rptFile, string outFile);


                [DllImport("epanet2_2.dll")]
                public static extern int ENreport();


                [DllImport("epanet2_2.dll")]
                public static extern int ENclose();
                [DllImport("epanet2_2.dll")]
                public static extern int ENopenH();
                [DllImport("epanet2_2.dll")]
                public static extern int ENinitH(int saveFlag);
                [DllImport("epanet2_2.dll")]
                public static extern int ENrunH(ref long currentTimeInSeconds);
                [DllImport("epanet2_2.dll")]
                public static extern int ENnextH(ref long nextTimeStep);
                [DllImport("epanet2_2.dll")]
                public static extern int ENcloseH();

                [DllImport("epanet2_2.dll")]
                public static extern int ENopenQ();
                [DllImport("epanet2_2.dll")]
                public static extern int ENinitQ(int saveFlag);
                [DllImport("epanet2_2.dll")]
                public static extern int ENrunQ(ref long currentTimeInSeconds);
                [DllImport("epanet2_2.dll")]
                public static extern int ENnextQ(ref long nextTimeStep);
                [DllImport("epanet2_2.dll")]
                public static extern int ENcloseQ();
            }
        }
    }
}
