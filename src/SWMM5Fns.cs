/*
 * Drives several builds of the SWMM5 engine, each bound to its own DLL through P/Invoke, from one
 * object whose engine build is fixed when it is constructed. The version string table, the TSWMM
 * enum and the numeric release codes share one order, so an enum value doubles as an index into
 * the string table; the static helpers convert between strings, enum values and codes on that
 * basis. Each instance method forwards one engine call to the nested DllImport class for the
 * stored version, and unmatched enum values fall back to the 5.0.022 binding. A run goes through
 * the engine's sequence of open, start, repeated steps, end and close on the same instance,
 * because the engine keeps its run state inside the loaded DLL and not in this object.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.IO;


namespace RunSWMM5
{
    /// <summary>
    /// SWMM5_Fns
    /// </summary>
    public class SWMM5Fns
    {
        //----------------------------- SWMM5 Versions Supported ------------------------
        public static readonly string[] supportedSWMM = {
                                                          "5.0.013", "5.0.014", "5.0.015",
            // [3]----------------------------- SWMM5 Versions Supported ------------------------
                                                          "5.0.016", "5.0.017", "5.0.018", "5.0.021", 
                                                          "5.0.022",
            // [8]----------------------------- SWMM5 Versions Supported ------------------------
                                                          "5.1.006", "5.1.007", "5.1.009","5.1.010","5.1.011", 
                                                          "5.1.012","5.1.013", "5.1.014", "5.1.015", //16
            // [17]----------------------------- SWMM5 Versions Supported ------------------------
                                                          "5.2.2", "5.2.3", // 18
                                                          // have beta release numbers
                                                          "5.1.907", "5.1.909","5.1.910", "5.1.911", "5.1.912", "5.1.912.v1"
                                                        };
        //----------------------------- SWMM5 Versions Supported ------------------------


        // define release version numbers
        public const double V50013 = 50013;
        /// <summary>
        /// Numeric release codes are built as major times 10000 plus minor times 1000 plus patch.
        /// For example 5.0.014 gives 5×10000 + 0×1000 + 14 = 50014, so the codes of the listed
        /// releases increase with the release and can be compared as numbers.
        /// </summary>
        public const double V50014 = 50014;
        public const double V50015 = 50015;
        public const double V50016 = 50016;
        public const double V50017 = 50017;
        public const double V50018 = 50018;
        public const double V50021 = 50021;
        public const double V50022 = 50022;
        /// <summary>
        /// The 5.1 series starts here: 5.1.006 gives 5×10000 + 1×1000 + 6 = 51006, which is above
        /// every 5.0 code, the highest of which is 50022.
        /// </summary>
        public const double V51006 = 51006;
        public const double V51007 = 51007;
        public const double V51009 = 51009;
        public const double V51010 = 51010;
        public const double V51011 = 51011;
        public const double V51012 = 51012;
        public const double V51013 = 51013;
        public const double V51014 = 51014;
        /// <summary>
        /// 51015 is the highest 5.1 code; the 5.2 codes that follow are all above it.
        /// </summary>
        public const double V51015 = 51015;
        /// <summary>
        /// 5.2.2 has a one-digit patch, which still goes into the last three digits: 5×10000 +
        /// 2×1000 + 2 = 52002.
        /// </summary>
        public const double V52002 = 52002;
        /// <summary>
        /// 52003 is the highest code defined, matching DefVersion and CurrentVersion below.
        /// </summary>
        public const double V52003 = 52003;

        /// <summary>
        /// Enum value 0, which is also the index of the first string in supportedSWMM.
        /// </summary>
        public const SWMM5Fns.TSWMM FirstVersion = TSWMM.SWMM5_0_013;
        /// <summary>
        /// This is the same value that GetVersion returns when the string it is given is not in the
        /// table.
        /// </summary>
        public const SWMM5Fns.TSWMM DefVersion = TSWMM.SWMM5_2_3;
        /// <summary>
        /// This equals DefVersion, and 5.2.3 has the highest numeric code. Inside the constructor,
        /// the parameter with the same name hides this constant, so the constructor stores the
        /// argument and not this value.
        /// </summary>
        public const SWMM5Fns.TSWMM CurrentVersion = TSWMM.SWMM5_2_3;
        // Note: Version numbers need to be in the same order as VersionList items

        public const int SWMM5_2_2_Index = 17;    // Index of version 5.2.2
        /// <summary>
        /// 19 equals (int)TSWMM.SWMM5_1_907 and is the position of "5.1.907" in supportedSWMM. The
        /// beta entries fill positions 19 to 24, after the 5.2.x entries at 17 and 18. An insertion
        /// earlier in the table would shift this constant, the enum values and the range in
        /// IsBetaVersion together.
        /// </summary>
        public const int SWMM5_1_907_Index = 19;    // index of 5.1.907

        // Instance-level properties
        private SWMM5Fns.TSWMM SWMMVersion;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="CurrentVersion">std or beta version</param>

        public SWMM5Fns(SWMM5Fns.TSWMM CurrentVersion)
        { 
            // The field is set only here, so every engine call made through this instance goes to
            // the same DLL. Using another build means constructing another instance.
            this.SWMMVersion = CurrentVersion;
        }

        /// <summary>
        /// Returns true only for the two 5.1.912 builds, enum values 23 and 24. Every other value
        /// gives false through the default branch, including a number cast to TSWMM that has no
        /// named member.
        /// </summary>
        internal static bool SupportWaterAge(SWMM5Fns.TSWMM SWMM5Version)
        {
            switch (SWMM5Version)
            {
                // The two labels share one body, so 5.1.912 and 5.1.912.v1 are treated alike here.
                case TSWMM.SWMM5_1_912:
                case TSWMM.SWMM5_1_912_v1:
                    return true;

                // The default branch also handles every 5.0, 5.1.0xx, 5.2 and older beta value.
                default:
                    return false;
            }
        }// end  SupportWaterAge

        /// <summary>
        /// The range test compares the underlying integers, so it gives true for 19 through 24. For
        /// example, SWMM5_1_911 (22) gives true and SWMM5_2_3 (18) gives false. The test depends on
        /// the beta entries staying together at the end of the enum.
        /// </summary>
        internal static bool IsBetaVersion(SWMM5Fns.TSWMM SWMM5Version)
        {
            bool RetVal = false;
            // Both bounds are inclusive. A value cast from an integer above 24 gives false.
            if (SWMM5Version >= TSWMM.SWMM5_1_907 && SWMM5Version <= TSWMM.SWMM5_1_912_v1)
            { RetVal = true;}
            return RetVal;
        }
        /// <summary>
        /// This is a position test on the enum and does not compare release codes. Values 0 through
        /// 17 (5.0.013 up to 5.2.2) give true. SWMM5_2_3 (18) and the 5.1.9xx entries (19 to 24),
        /// which are numbered after SWMM5_2_2, give false.
        /// </summary>
        internal static bool IsOlderVersion(SWMM5Fns.TSWMM SWMM5Version)
        {
            bool RetVal = false;
            // A negative integer cast to TSWMM also passes this test and gives true.
            if (SWMM5Version <= TSWMM.SWMM5_2_2)
            {
                RetVal = true;
            }

            return RetVal;

        }
        #region "DLL Functions"

        /// <summary>
        /// Get the version string of a SWMM5 version.
        /// </summary>
        /// <param name="version">SWMM version enum type</param>
        /// <returns></returns>
        static public string GetSWMM5Version(SWMM5Fns.TSWMM version)
        {
            // Each case returns supportedSWMM at the index equal to the enum value, written out by
            // hand. For example, SWMM5_1_910 has value 21 and returns supportedSWMM[21], which is
            // "5.1.910". A case index that drifts from the enum value returns another build's
            // string without any error.
            switch (version)
            {
                case TSWMM.SWMM5_0_013:
                    return supportedSWMM[0];
                case TSWMM.SWMM5_0_014:
                    return supportedSWMM[1];
                case TSWMM.SWMM5_0_015:
                    return supportedSWMM[2];
                case TSWMM.SWMM5_0_016:
                    return supportedSWMM[3];
                case TSWMM.SWMM5_0_017:
                    return supportedSWMM[4];
                case TSWMM.SWMM5_0_018:
                    return supportedSWMM[5];
                case TSWMM.SWMM5_0_021:
                    return supportedSWMM[6];
                case TSWMM.SWMM5_0_022:
                    return supportedSWMM[7];
                case TSWMM.SWMM5_1_006:
                    return supportedSWMM[8];
                case TSWMM.SWMM5_1_007:
                    return supportedSWMM[9];
                case TSWMM.SWMM5_1_009:
                    return supportedSWMM[10];
                case TSWMM.SWMM5_1_010:
                    return supportedSWMM[11];
                case TSWMM.SWMM5_1_011:
                    return supportedSWMM[12];
                case TSWMM.SWMM5_1_012:
                    return supportedSWMM[13];
                case TSWMM.SWMM5_1_013:
                    return supportedSWMM[14];
                case TSWMM.SWMM5_1_014:
                    return supportedSWMM[15];
                case TSWMM.SWMM5_1_015:
                    return supportedSWMM[16];
                // The 5.2 strings have the form "5.2.2", with no zero padding, unlike the
                // three-digit patches of the 5.0 and 5.1 entries.
                case TSWMM.SWMM5_2_2:
                    return supportedSWMM[17];
                case TSWMM.SWMM5_2_3:
                    return supportedSWMM[18];
                // The beta entries come after the 5.2.x entries in the table even though their
                // release numbers are lower.
                case TSWMM.SWMM5_1_907:
                    return supportedSWMM[19];
                case TSWMM.SWMM5_1_909:
                    return supportedSWMM[20];
                case TSWMM.SWMM5_1_910:
                    return supportedSWMM[21];
                case TSWMM.SWMM5_1_911:
                    return supportedSWMM[22];
                case TSWMM.SWMM5_1_912:
                    return supportedSWMM[23];
                // Index 24 is the last table entry. Its string carries a ".v1" suffix, so
                // GetVersion finds it only when given "5.1.912.v1" exactly.
                case TSWMM.SWMM5_1_912_v1:
                    return supportedSWMM[24];
                // This branch is reached only for integers cast to TSWMM that name no member, for
                // example (TSWMM)25. The text "Unknown" is not in supportedSWMM, so passing it to
                // GetVersion gives the default version with isValid false.
                default:
                    return "Unknown";
            }
        }

        /// <summary>
        /// Maps an enum value to its release code from the constants above. The 5.0, 5.1.0xx and
        /// 5.2 cases return their own codes. The beta cases reuse the code of a 5.1.0xx release, so
        /// a numeric comparison cannot tell a beta build from that release.
        /// </summary>
        static public double GetSWMM5VersionNum(SWMM5Fns.TSWMM version)
        {
            switch (version)
            {
                case TSWMM.SWMM5_0_013:
                    return V50013;
                case TSWMM.SWMM5_0_014:
                    return V50014;
                case TSWMM.SWMM5_0_015:
                    return V50015;
                case TSWMM.SWMM5_0_016:
                    return V50016;
                case TSWMM.SWMM5_0_017:
                    return V50017;
                case TSWMM.SWMM5_0_018:
                    return V50018;
                case TSWMM.SWMM5_0_021:
                    return V50021;
                case TSWMM.SWMM5_0_022:
                    return V50022;
                case TSWMM.SWMM5_1_006:
                    return V51006;
                case TSWMM.SWMM5_1_007:
                    return V51007;
                case TSWMM.SWMM5_1_009:
                    return V51009;
                case TSWMM.SWMM5_1_010:
                    return V51010;
                case TSWMM.SWMM5_1_011:
                    return V51011;
                case TSWMM.SWMM5_1_012:
                    return V51012;
                case TSWMM.SWMM5_1_013:
                    return V51013;
                case TSWMM.SWMM5_1_014:
                    return V51014;
                case TSWMM.SWMM5_1_015:
                    return V51015;
                case TSWMM.SWMM5_2_2:
                    // 5.2.2 maps to 52002, so numeric comparisons place it above every 5.1 code.
                    return V52002;
                case TSWMM.SWMM5_2_3:
                    return V52003;

                // Each beta returns the 5.1.0xx code that has the same last two digits: 5.1.907
                // gives 51007, 909 gives 51009, 910 gives 51010 and 911 gives 51011.
                case TSWMM.SWMM5_1_907:
                    return V51007;
                case TSWMM.SWMM5_1_909:
                    return V51009;
                case TSWMM.SWMM5_1_910:
                    return V51010;
                case TSWMM.SWMM5_1_911:
                    return V51011;
                // 5.1.912 and 5.1.912.v1 both return 51012, so the numeric code cannot tell them
                // apart; the enum value or SupportWaterAge can.
                case TSWMM.SWMM5_1_912:
                    return V51012;
                case TSWMM.SWMM5_1_912_v1:
                    return V51012;
                // An enum value with no named member gives 51011 here. This differs from
                // GetSWMM5Version, which gives "Unknown", and from GetVersion, whose fallback is
                // 5.2.3.
                default:
                    return V51011;
            }
        }
        /// <summary>
        /// This overload drops the validity flag. Its caller gets SWMM5_2_3 both for "5.2.3" and
        /// for any string that is not in the table, and cannot tell the two cases apart.
        /// </summary>
        static public SWMM5Fns.TSWMM GetVersion(string versionStr)
        {
            bool isValid;
            // The discarded out variable is required only because the other overload writes its
            // flag through an out parameter.
            return GetVersion(versionStr, out isValid);
        }
        /// <summary>
        /// Searches supportedSWMM in order, using string ==, which is an exact, case-sensitive
        /// ordinal comparison. For example, "5.1.011" matches at index 12 and gives (TSWMM)12,
        /// which is SWMM5_1_011, with isValid true. "5.1.11", " 5.1.011", an empty string or null
        /// match nothing and give SWMM5_2_3 with isValid false; null does not throw.
        /// </summary>
        static public SWMM5Fns.TSWMM GetVersion(string versionStr, out bool isValid)
        {
            // This starting value is what the method returns when no entry matches.
            SWMM5Fns.TSWMM version = SWMM5Fns.TSWMM.SWMM5_2_3; // defVersion
            // The out parameter has to be assigned on every path, so it starts as false and is set
            // to true only on a match.
            isValid = false;
            for (int i = 0; i < supportedSWMM.Length; i++)
            {
                if (supportedSWMM[i] == versionStr)
                {
                    // The cast relies on the position in supportedSWMM being equal to the enum
                    // value. A table entry without a matching enum member would produce a TSWMM
                    // value with no name, which the dispatch switches send to the 5.0.022 binding.
                    version = (SWMM5Fns.TSWMM)i;
                    isValid = true;
                    // The loop stops at the first match, so if the table ever held a duplicate
                    // string, the later copy could never be returned.
                    break;
                }
            }
            return version;

        }

#region "PInvoke SWMM DLL"
        /// <summary>
        /// Open the input file and read it's contents.
        /// </summary>
        /// <param name="inpFile">Name of the input file.</param>
        /// <param name="rptFile">Name of the report file.</param>
        /// <param name="outFile">Name of the binary results file.</param>
        /// <returns>Returns an error code:
        ///    0 if no errors,
        ///    ERR_FILE_IO when input and/or report files cannot be found or opened,
        ///    ERR_RUNOFF for a surface runoff processing error,
        ///    ERR_ROUTING for a drainage system routing error,
        ///    ERR_SYSTEM for a menu action or command line system error.</returns>
        /// <remarks>
        /// Note: The parameters sent to swmm_open() are given the same names as the command line arguments of swmm5.exe for convenience.
        /// Note: For this to work, the DLL has to be added to project directory, not Debug.
        /// Note: http://stackoverflow.com/questions/857705/get-process-path-from-pid-in-c
        /// </remarks>
        public int Open(string inpFile, string rptFile, string outFile)
        {

            // Before any engine call, the process-wide current directory is changed to the folder
            // that holds the input file. Any relative file name opened afterwards in this process,
            // whether by the engine or by other code, then resolves against that folder. The
            // change affects the whole application and remains after the run.
            try
            {
                // A bare file name such as "model.inp" gives an empty directory name, and a root
                // path gives null; SetCurrentDirectory rejects both with an argument exception. A
                // folder that does not exist raises DirectoryNotFoundException. A relative folder
                // part is resolved against whatever the current directory was before this call.
                System.IO.Directory.SetCurrentDirectory(Path.GetDirectoryName(inpFile));

            }
            catch (Exception exp)
            {

                // The exception message goes only to the console, which a Windows Forms
                // application may not show.
                Console.Write(exp.Message);
                // The bare throw re-raises the original exception with its stack trace. Open
                // therefore ends without calling the engine and returns no error code, and the
                // caller has to handle the exception.
                throw;

            }


            // Every branch of the switch assigns this variable, so its starting zero is never
            // returned as it stands.
            int returnVal = 0;
            // The stored version picks the nested binding class. The runtime loads a DLL the first
            // time one of its imported methods is called, so only the chosen build's DLL has to be
            // present. A missing DLL surfaces here as a DllNotFoundException, and a DLL built for
            // the wrong process bitness as a BadImageFormatException, not as a return code.
            switch (SWMMVersion)
            {
                case TSWMM.SWMM5_0_013:
                    // With no CharSet given, DllImport marshals each string as a null-terminated
                    // ANSI char pointer, which matches swmm_open(char*, char*, char*). Characters
                    // outside the system code page do not survive the conversion, so paths
                    // containing them can fail to open.
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_13.Open(inpFile, rptFile, outFile);
                    break;
                case TSWMM.SWMM5_0_014:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_14.Open(inpFile, rptFile, outFile);

                    break;
                case TSWMM.SWMM5_0_015:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_15.Open(inpFile, rptFile, outFile);
                    break;
                case TSWMM.SWMM5_0_016:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_16.Open(inpFile, rptFile, outFile);
                    break;
                case TSWMM.SWMM5_0_017:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_17.Open(inpFile, rptFile, outFile);
                    break;
                case TSWMM.SWMM5_0_018:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_18.Open(inpFile, rptFile, outFile);
                    break;

                case TSWMM.SWMM5_0_021:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_21.Open(inpFile, rptFile, outFile);
                    break;

                case TSWMM.SWMM5_0_022:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_22.Open(inpFile, rptFile, outFile);
                    break;
                case TSWMM.SWMM5_1_006:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_1_006.Open(inpFile, rptFile, outFile);
                    break;
                case TSWMM.SWMM5_1_007:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_1_007.Open(inpFile, rptFile, outFile);
                    break;
                case TSWMM.SWMM5_1_009:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_1_009.Open(inpFile, rptFile, outFile);
                    break;
                case TSWMM.SWMM5_1_010:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_1_010.Open(inpFile, rptFile, outFile);
                    break;
                case TSWMM.SWMM5_1_011:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_1_011.Open(inpFile, rptFile, outFile);
                    break;
                case TSWMM.SWMM5_1_012:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_1_012.Open(inpFile, rptFile, outFile);
                    break;
                case TSWMM.SWMM5_1_013:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_1_013.Open(inpFile, rptFile, outFile);
                    break;
                case TSWMM.SWMM5_1_014:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_1_014.Open(inpFile, rptFile, outFile);
                    break;
                case TSWMM.SWMM5_1_015:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_1_015.Open(inpFile, rptFile, outFile);
                    break;
                case TSWMM.SWMM5_2_2:
                    // The 5.2.x bindings follow the same pattern as the older builds: the three
                    // file names are passed through unchanged.
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_2_2.Open(inpFile, rptFile, outFile);
                    break;
                case TSWMM.SWMM5_2_3:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_2_3.Open(inpFile, rptFile, outFile);
                    break;

#region "5.1.907+"

                // The beta builds are dispatched like the releases, each to its own DLL, even
                // though they share numeric codes with 5.1.0xx releases.
                case TSWMM.SWMM5_1_907:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_1_907.Open(inpFile, rptFile, outFile);
                    break;
                case TSWMM.SWMM5_1_909:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_1_909.Open(inpFile, rptFile, outFile);
                    break;
                case TSWMM.SWMM5_1_910:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_1_910.Open(inpFile, rptFile, outFile);

                    break;
                case TSWMM.SWMM5_1_911:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_1_911.Open(inpFile, rptFile, outFile);

                    break;
                case TSWMM.SWMM5_1_912:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_1_912.Open(inpFile, rptFile, outFile);
                    break;
                case TSWMM.SWMM5_1_912_v1:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_1_912_v1.Open(inpFile, rptFile, outFile);
                    break;
#endregion

                // Every named TSWMM member has its own case, so only an integer cast to TSWMM with
                // no member reaches this branch. That run goes to the 5.0.022 DLL.
                default:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_22.Open(inpFile, rptFile, outFile);
                    break;
            }

            // The engine's error code is returned unchanged, with no mapping or exception, so the
            // caller has to check for a nonzero value before calling Start.
            return returnVal;
        }



        /// <summary>
        /// Builds the full path of "vc_redist.x86.exe" in the folder of the running executable,
        /// taken from the Windows Forms Application class. It only combines strings, so it returns
        /// the path whether or not the file exists.
        /// </summary>
        internal static string GetVC2015InstallerPath()
        {
            return Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "vc_redist.x86.exe");
        }

        /// <summary>
        /// Analyze the system.
        /// </summary>
        /// <param name="saveFlag">provided for compatibility (not used)</param>
        /// <returns>error code
        /// 0 if no errors,
        ///ERR_MEMORY for a memory allocation error,
        /// ERR_RUNOFF for a surface runoff processing error,
        /// ERR_ROUTING for a drainage system routing error,
        /// ERR_SYSTEM for a menu action or command line system error.</returns>
        public int Start(int saveFlag)
        {
            // Start has to be called on the instance that ran Open. Each build keeps its run state
            // inside its own DLL, so an instance for another version would reach a DLL that has no
            // open project.
            int returnVal = 0;
            // The switch has the same shape as the one in Open. A version added to one dispatch
            // method has to be added to all six, or calls for that version fall through to the
            // 5.0.022 default.
            switch (SWMMVersion)
            {
                case TSWMM.SWMM5_0_013:
                    // saveFlag is passed to the engine as a plain int without being checked or
                    // changed.
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_13.Start(saveFlag);
                    break;
                case TSWMM.SWMM5_0_014:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_14.Start(saveFlag);
                    break;
                case TSWMM.SWMM5_0_015:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_15.Start(saveFlag);
                    break;
                case TSWMM.SWMM5_0_016:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_16.Start(saveFlag);
                    break;
                case TSWMM.SWMM5_0_017:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_17.Start(saveFlag);
                    break;
                case TSWMM.SWMM5_0_018:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_18.Start(saveFlag);
                    break;
                case TSWMM.SWMM5_0_021:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_21.Start(saveFlag);
                    break;
                case TSWMM.SWMM5_0_022:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_22.Start(saveFlag);
                    break;
                case TSWMM.SWMM5_1_006:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_1_006.Start(saveFlag);
                    break;
                case TSWMM.SWMM5_1_007:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_1_007.Start(saveFlag);
                    break;
                case TSWMM.SWMM5_1_009:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_1_009.Start(saveFlag);
                    break;
                case TSWMM.SWMM5_1_010:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_1_010.Start(saveFlag);
                    break;
                case TSWMM.SWMM5_1_011:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_1_011.Start(saveFlag);
                    break;
                case TSWMM.SWMM5_1_012:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_1_012.Start(saveFlag);
                    break;
                case TSWMM.SWMM5_1_013:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_1_013.Start(saveFlag);
                    break;
                case TSWMM.SWMM5_1_014:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_1_014.Start(saveFlag);
                    break;
                case TSWMM.SWMM5_1_015:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_1_015.Start(saveFlag);
                    break;
                case TSWMM.SWMM5_2_2:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_2_2.Start(saveFlag);
                    break;
                case TSWMM.SWMM5_2_3:
                    // The 5.2.3 build is also DefVersion, so an instance built from a string
                    // GetVersion could not find starts this DLL.
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_2_3.Start(saveFlag);
                    break;

#region "5.1.907+"
                case TSWMM.SWMM5_1_907:
                    // Beta builds start through their own DLLs, exactly as the releases do.
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_1_907.Start(saveFlag);
                    break;
                case TSWMM.SWMM5_1_909:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_1_909.Start(saveFlag);
                    break;
                case TSWMM.SWMM5_1_910:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_1_910.Start(saveFlag);
                    break;

                case TSWMM.SWMM5_1_911:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_1_911.Start(saveFlag);
                    break;
                case TSWMM.SWMM5_1_912:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_1_912.Start(saveFlag);
                    break;
                case TSWMM.SWMM5_1_912_v1:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_1_912_v1.Start(saveFlag);
                    break;
#endregion

                default:
                    // An unnamed enum value reaches the 5.0.022 engine here too, the same build
                    // its Open call used, so a run stays on one DLL.
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_22.Start(saveFlag);
                    break;
            }


            // A nonzero code means the engine did not start, and stepping should not begin.
            return returnVal;
        }


        /// <summary>
        /// Step to the next time
        /// </summary>
        /// <param name="elapsedTime">Elapsed time.</param>
        /// <returns>0 if no errors,
        /// ERR_RUNOFF for a surface runoff processing error,
        /// ERR_ROUTING for a drainage system routing error.</returns>
        public int Step(ref double elapsedTime)
        {
            // Step advances the engine by one routing step. elapsedTime is passed by reference and
            // marshalled as a pointer to a double, so the value the engine writes comes back to
            // the caller's variable. The engine sets it to zero when the simulation period has
            // ended, which is how a step loop knows to stop.
            int returnVal = 0;
            // The loop that calls Step runs many times per simulation, and each call goes through
            // this switch before reaching the DLL.
            switch (SWMMVersion)
            {
                case TSWMM.SWMM5_0_013:
                    // The ref argument keeps the caller's variable tied to the engine's output for
                    // the length of the call.
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_13.Step(ref elapsedTime);
                    break;
                case TSWMM.SWMM5_0_014:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_14.Step(ref elapsedTime);
                    break;
                case TSWMM.SWMM5_0_015:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_15.Step(ref elapsedTime);
                    break;
                case TSWMM.SWMM5_0_016:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_16.Step(ref elapsedTime);
                    break;
                case TSWMM.SWMM5_0_017:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_17.Step(ref elapsedTime);
                    break;
                case TSWMM.SWMM5_0_018:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_18.Step(ref elapsedTime);
                    break;
                case TSWMM.SWMM5_0_021:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_21.Step(ref elapsedTime);
                    break;
                case TSWMM.SWMM5_0_022:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_22.Step(ref elapsedTime);
                    break;
                case TSWMM.SWMM5_1_006:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_1_006.Step(ref elapsedTime);
                    break;
                case TSWMM.SWMM5_1_007:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_1_007.Step(ref elapsedTime);
                    break;
                case TSWMM.SWMM5_1_009:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_1_009.Step(ref elapsedTime);
                    break;
                case TSWMM.SWMM5_1_010:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_1_010.Step(ref elapsedTime);
                    break;
                case TSWMM.SWMM5_1_011:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_1_011.Step(ref elapsedTime);
                    break;
                case TSWMM.SWMM5_1_012:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_1_012.Step(ref elapsedTime);
                    break;
                case TSWMM.SWMM5_1_013:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_1_013.Step(ref elapsedTime);
                    break;
                case TSWMM.SWMM5_1_014:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_1_014.Step(ref elapsedTime);
                    break;
                case TSWMM.SWMM5_1_015:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_1_015.Step(ref elapsedTime);
                    break;
                case TSWMM.SWMM5_2_2:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_2_2.Step(ref elapsedTime);
                    break;
                case TSWMM.SWMM5_2_3:
                    // For the default 5.2.3 build, elapsed time is reported the same way as for
                    // the older builds.
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_2_3.Step(ref elapsedTime);
                    break;

#region "5.1.907+"
                case TSWMM.SWMM5_1_907:
                    // The beta bindings declare the same step signature, ref double to double
                    // pointer, as the releases.
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_1_907.Step(ref elapsedTime);
                    break;
                case TSWMM.SWMM5_1_909:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_1_909.Step(ref elapsedTime);
                    break;
                case TSWMM.SWMM5_1_910:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_1_910.Step(ref elapsedTime);
                    break;

                case TSWMM.SWMM5_1_911:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_1_911.Step(ref elapsedTime);
                    break;
                case TSWMM.SWMM5_1_912:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_1_912.Step(ref elapsedTime);
                    break;
                case TSWMM.SWMM5_1_912_v1:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_1_912_v1.Step(ref elapsedTime);
                    break;
                #endregion

                default:
                    // The default stays on the 5.0.022 DLL, the same one its Open and Start used,
                    // so an unnamed enum value still drives a single engine.
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_22.Step(ref elapsedTime);
                    break;
            }

            // The caller has to check both this code and the elapsed time that was written back. A
            // nonzero code means the step failed, whatever time was reported.
            return returnVal;
        }

        /// <summary>
        /// Close the SWMM engine
        /// </summary>
        /// <returns>error code
        /// 0 if no errors,
        /// ERR_RUNOFF for a surface runoff processing error,
        /// ERR_ROUTING for a drainage system routing error,
        /// ERR_MEMORY for a memory allocation error.</returns>
        public int End()
        {
            // End finishes the simulation inside the engine that the same instance opened and
            // started.
            int returnVal = 0;
            // The switch has the same shape as the other dispatch methods, so the same version
            // reaches the same DLL.
            switch (SWMMVersion)
            {
                case TSWMM.SWMM5_0_013:
                    // End takes no arguments. The engine works on the run state held in its DLL,
                    // not on anything passed from here.
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_13.End();
                    break;
                case TSWMM.SWMM5_0_014:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_14.End();
                    break;
                case TSWMM.SWMM5_0_015:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_15.End();
                    break;
                case TSWMM.SWMM5_0_016:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_16.End();
                    break;
                case TSWMM.SWMM5_0_017:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_17.End();
                    break;
                case TSWMM.SWMM5_0_018:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_18.End();
                    break;
                case TSWMM.SWMM5_0_021:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_21.End();
                    break;
                case TSWMM.SWMM5_0_022:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_22.End();
                    break;
                case TSWMM.SWMM5_1_006:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_1_006.End();
                    break;
                case TSWMM.SWMM5_1_007:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_1_007.End();
                    break;
                case TSWMM.SWMM5_1_009:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_1_009.End();
                    break;
                case TSWMM.SWMM5_1_010:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_1_010.End();
                    break;
                case TSWMM.SWMM5_1_011:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_1_011.End();
                    break;
                case TSWMM.SWMM5_1_012:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_1_012.End();
                    break;
                case TSWMM.SWMM5_1_013:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_1_013.End();
                    break;
                case TSWMM.SWMM5_1_014:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_1_014.End();
                    break;
                case TSWMM.SWMM5_1_015:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_1_015.End();
                    break;
                case TSWMM.SWMM5_2_2:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_2_2.End();
                    break;
                case TSWMM.SWMM5_2_3:
                    // The default build's end call, reached for SWMM5_2_3 and for anything
                    // GetVersion did not recognise.
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_2_3.End();
                    break;

                #region "5.1.907+"
                case TSWMM.SWMM5_1_907:
                    // Beta builds end through their own DLLs.
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_1_907.End();
                    break;
                case TSWMM.SWMM5_1_909:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_1_909.End();
                    break;
                case TSWMM.SWMM5_1_910:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_1_910.End();
                    break;

                case TSWMM.SWMM5_1_911:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_1_911.End();
                    break;
                case TSWMM.SWMM5_1_912:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_1_912.End();
                    break;
                case TSWMM.SWMM5_1_912_v1:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_1_912_v1.End();
                    break;
                #endregion

                default:
                    // This fallback matches the fallback in every other dispatch method, so an
                    // unnamed enum value ends the run it began on 5.0.022.
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_22.End();
                    break;
            }


            // The engine's code is returned unchanged. End does not close the files; Close does
            // that afterwards.
            return returnVal;
        }

        /// <summary>
        /// Retrieves mass balance errors.
        /// </summary>
        /// <param name="runoffErr">Runof mass error.</param>
        /// <param name="flowErr">Flow routing mass error.</param>
        /// <param name="qualErr">Quality mass error.</param>
        /// <returns></returns>
        public int GetMassBalErr(ref float runoffErr, ref float flowErr, ref float qualErr)
        {
            // The three mass balance figures come back through ref parameters marshalled as
            // pointers to float, matching swmm_getMassBalErr(float*, float*, float*). The engine
            // writes them into the caller's variables, and the int result is the engine's own
            // return code.
            int returnVal = 0;
            // The switch reads from the DLL that ran the simulation, so the figures belong to that
            // run only if this is the instance that stepped it.
            switch (SWMMVersion)
            {
                case TSWMM.SWMM5_0_013:
                    // The three ref arguments are passed in the order runoff, flow routing,
                    // quality. The native function receives them in that order, so swapping two of
                    // them would swap the reported figures.
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_13.GetMassBalErr(ref runoffErr, ref flowErr, ref qualErr);
                    break;
                case TSWMM.SWMM5_0_014:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_14.GetMassBalErr(ref runoffErr, ref flowErr, ref qualErr);
                    break;
                case TSWMM.SWMM5_0_015:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_15.GetMassBalErr(ref runoffErr, ref flowErr, ref qualErr);
                    break;
                case TSWMM.SWMM5_0_016:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_16.GetMassBalErr(ref runoffErr, ref flowErr, ref qualErr);
                    break;
                case TSWMM.SWMM5_0_017:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_17.GetMassBalErr(ref runoffErr, ref flowErr, ref qualErr);
                    break;
                case TSWMM.SWMM5_0_018:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_18.GetMassBalErr(ref runoffErr, ref flowErr, ref qualErr);
                    break;
                case TSWMM.SWMM5_0_021:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_21.GetMassBalErr(ref runoffErr, ref flowErr, ref qualErr);
                    break;
                case TSWMM.SWMM5_0_022:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_22.GetMassBalErr(ref runoffErr, ref flowErr, ref qualErr);
                    break;
                case TSWMM.SWMM5_1_006:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_1_006.GetMassBalErr(ref runoffErr, ref flowErr, ref qualErr);
                    break;
                case TSWMM.SWMM5_1_007:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_1_007.GetMassBalErr(ref runoffErr, ref flowErr, ref qualErr);
                    break;
                case TSWMM.SWMM5_1_009:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_1_009.GetMassBalErr(ref runoffErr, ref flowErr, ref qualErr);
                    break;
                case TSWMM.SWMM5_1_010:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_1_010.GetMassBalErr(ref runoffErr, ref flowErr, ref qualErr);
                    break;
                case TSWMM.SWMM5_1_011:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_1_011.GetMassBalErr(ref runoffErr, ref flowErr, ref qualErr);
                    break;
                case TSWMM.SWMM5_1_012:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_1_012.GetMassBalErr(ref runoffErr, ref flowErr, ref qualErr);
                    break;
                case TSWMM.SWMM5_1_013:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_1_013.GetMassBalErr(ref runoffErr, ref flowErr, ref qualErr);
                    break;
                case TSWMM.SWMM5_1_014:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_1_014.GetMassBalErr(ref runoffErr, ref flowErr, ref qualErr);
                    break;
                case TSWMM.SWMM5_1_015:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_1_015.GetMassBalErr(ref runoffErr, ref flowErr, ref qualErr);
                    break;
                case TSWMM.SWMM5_2_2:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_2_2.GetMassBalErr(ref runoffErr, ref flowErr, ref qualErr);
                    break;
                case TSWMM.SWMM5_2_3:
                    // The default 5.2.3 build reports mass balance through the same three float
                    // pointers.
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_2_3.GetMassBalErr(ref runoffErr, ref flowErr, ref qualErr);
                    break;

#region "5.1.907+"

                case TSWMM.SWMM5_1_907:
                    // The beta builds share the same mass balance signature.
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_1_907.GetMassBalErr(ref runoffErr, ref flowErr, ref qualErr);
                    break;
                case TSWMM.SWMM5_1_909:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_1_909.GetMassBalErr(ref runoffErr, ref flowErr, ref qualErr);
                    break;
                case TSWMM.SWMM5_1_910:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_1_910.GetMassBalErr(ref runoffErr, ref flowErr, ref qualErr);
                    break;

                case TSWMM.SWMM5_1_911:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_1_911.GetMassBalErr(ref runoffErr, ref flowErr, ref qualErr);
                    break;
                case TSWMM.SWMM5_1_912:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_1_912.GetMassBalErr(ref runoffErr, ref flowErr, ref qualErr);
                    break;
                case TSWMM.SWMM5_1_912_v1:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_1_912_v1.GetMassBalErr(ref runoffErr, ref flowErr, ref qualErr);
                    break;
                #endregion


                default:
                    // An unnamed enum value reads mass balance from the 5.0.022 DLL, matching
                    // where its run went.
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_22.GetMassBalErr(ref runoffErr, ref flowErr, ref qualErr);
                    break;
            }


            // The figures are only in the ref arguments; the return value is just the engine's
            // status code.
            return returnVal;

        }

        /// <summary>
        /// Close the engine and input/report/output files.
        /// </summary>
        /// <returns>Error code
        /// 0 if no errors,
        ///ERR_MEMORY for a memory allocation error,
        ///ERR_FILE_IO when output file cannot be saved.</returns>
        public int Close()
        {
            // Close is the last call in the sequence. It releases the engine and its input, report
            // and output files for this instance's build.
            int returnVal = 0;
            // The switch routes Close to the DLL whose files were opened, which is why the version
            // cannot change between Open and Close.
            switch (SWMMVersion)
            {
                case TSWMM.SWMM5_0_013:
                    // Close takes no arguments and acts on whatever the DLL has open.
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_13.Close();
                    break;
                case TSWMM.SWMM5_0_014:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_14.Close();
                    break;
                case TSWMM.SWMM5_0_015:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_15.Close();
                    break;
                case TSWMM.SWMM5_0_016:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_16.Close();
                    break;
                case TSWMM.SWMM5_0_017:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_17.Close();
                    break;
                case TSWMM.SWMM5_0_018:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_18.Close();
                    break;
                case TSWMM.SWMM5_0_021:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_21.Close();
                    break;
                case TSWMM.SWMM5_0_022:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_22.Close();
                    break;
                case TSWMM.SWMM5_1_006:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_1_006.Close();
                    break;
                case TSWMM.SWMM5_1_007:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_1_007.Close();
                    break;
                case TSWMM.SWMM5_1_009:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_1_009.Close();
                    break;
                case TSWMM.SWMM5_1_010:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_1_010.Close();
                    break;
                case TSWMM.SWMM5_1_011:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_1_011.Close();
                    break;
                case TSWMM.SWMM5_1_012:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_1_012.Close();
                    break;
                case TSWMM.SWMM5_1_013:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_1_013.Close();
                    break;
                case TSWMM.SWMM5_1_014:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_1_014.Close();
                    break;
                case TSWMM.SWMM5_1_015:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_1_015.Close();
                    break;
                case TSWMM.SWMM5_2_2:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_2_2.Close();
                    break;
                case TSWMM.SWMM5_2_3:
                    // For the default build, the output file is written out and closed here.
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_2_3.Close();
                    break;

                #region "5.1.907+"

                case TSWMM.SWMM5_1_907:
                    // Beta builds close through their own DLLs.
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_1_907.Close();
                    break;
                case TSWMM.SWMM5_1_909:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_1_909.Close();
                    break;
                case TSWMM.SWMM5_1_910:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_1_910.Close();
                    break;

                case TSWMM.SWMM5_1_911:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_1_911.Close();
                    break;
                case TSWMM.SWMM5_1_912:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_1_912.Close();
                    break;
                case TSWMM.SWMM5_1_912_v1:
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_1_912_v1.Close();
                    break;
                    # endregion


                default:
                    // An unnamed enum value closes the 5.0.022 engine that its Open used.
                    returnVal = RunSWMM5.SWMM5Fns.SWMM5_22.Close();
                    break;
            }


            // A nonzero code is returned as a plain value and raises no exception, so the caller
            // decides whether to report it.
            return returnVal;
        }

         /* Just to know list of functions implemented in the swmm5*.dll or DLL_Entry_func.c  
          * DllExport int  swmm_open(char *f1, char *f2, char *f3)  
          * DllExport int  swmm_start(int saveFlag)
          * DllExport int  swmm_step(double *elapsedTime)
          * DllExport int  swmm_end()
          * DllExport int  swmm_close()
          * DllExport int  swmm_getMassBalErr(float *runoffErr, float *flowErr, float *qualErr)
          */

#endregion
#endregion


        /// <summary>
        /// SWMM5 version 5.0.013
        /// </summary>
        class SWMM5_13
        {
            /// <summary>
            /// Each nested class binds the six exported engine functions of one DLL. EntryPoint
            /// gives the exported C name, so the C# method names can differ from it. Every class
            /// uses the same entry names and differs only in the DLL file name, which is resolved
            /// by the standard Windows DLL search when a method is first called.
            /// </summary>
            [DllImport("swmm5_0_013.dll", EntryPoint = "swmm_open")]
            internal static extern int Open(string inpFile, string rptFile, string outFile);

            /// <summary>
            /// Maps to swmm_start(int saveFlag); the int is passed by value.
            /// </summary>
            [DllImport("swmm5_0_013.dll", EntryPoint = "swmm_start")]
            internal static extern int Start(int saveFlag);

            /// <summary>
            /// The ref double becomes the double pointer that swmm_step expects.
            /// </summary>
            [DllImport("swmm5_0_013.dll", EntryPoint = "swmm_step")]
            internal static extern int Step(ref double elapsedTime);

            /// <summary>
            /// swmm_end takes no parameters.
            /// </summary>
            [DllImport("swmm5_0_013.dll", EntryPoint = "swmm_end")]
            internal static extern int End();
            
            /// <summary>
            /// The three ref float parameters become the three float pointers of
            /// swmm_getMassBalErr.
            /// </summary>
            [DllImport("swmm5_0_013.dll", EntryPoint = "swmm_getMassBalErr")]
            internal static extern int GetMassBalErr(ref float runoffErr, ref float flowErr, ref float qualErr);

            /// <summary>
            /// swmm_close takes no parameters and returns the engine's int code.
            /// </summary>
            [DllImport("swmm5_0_013.dll", EntryPoint = "swmm_close")]
            internal static extern int Close();
        }

        /// <summary>
        /// SWMM5 version 5.0.014
        /// </summary>
        class SWMM5_14
        {
            /// <summary>
            /// The same six bindings for the 5.0.014 DLL. Only the file name differs from the
            /// 5.0.013 class.
            /// </summary>
            [DllImport("swmm5_0_014.dll", EntryPoint = "swmm_open")]
            internal static extern int Open(string inpFile, string rptFile, string outFile);

            [DllImport("swmm5_0_014.dll", EntryPoint = "swmm_start")]
            internal static extern int Start(int saveFlag);

            [DllImport("swmm5_0_014.dll", EntryPoint = "swmm_step")]
            internal static extern int Step(ref double elapsedTime);

            [DllImport("swmm5_0_014.dll", EntryPoint = "swmm_end")]
            internal static extern int End();

            [DllImport("swmm5_0_014.dll", EntryPoint = "swmm_getMassBalErr")]
            internal static extern int GetMassBalErr(ref float runoffErr, ref float flowErr, ref float qualErr);

            [DllImport("swmm5_0_014.dll", EntryPoint = "swmm_close")]
            internal static extern int Close();
        }

        /// <summary>
        /// SWMM5 version 5.0.015
        /// </summary>
        class SWMM5_15
        {
            /// <summary>
            /// Bindings for the 5.0.015 DLL, reached when the stored version is SWMM5_0_015.
            /// </summary>
            [DllImport("swmm5_0_015.dll", EntryPoint = "swmm_open")]
            internal static extern int Open(string inpFile, string rptFile, string outFile);

            [DllImport("swmm5_0_015.dll", EntryPoint = "swmm_start")]
            internal static extern int Start(int saveFlag);

            [DllImport("swmm5_0_015.dll", EntryPoint = "swmm_step")]
            internal static extern int Step(ref double elapsedTime);

            [DllImport("swmm5_0_015.dll", EntryPoint = "swmm_end")]
            internal static extern int End();

            [DllImport("swmm5_0_015.dll", EntryPoint = "swmm_getMassBalErr")]
            internal static extern int GetMassBalErr(ref float runoffErr, ref float flowErr, ref float qualErr);

            [DllImport("swmm5_0_015.dll", EntryPoint = "swmm_close")]
            internal static extern int Close();
        }

        /// <summary>
        /// SWMM5 version 5.0.016
        /// </summary>
        class SWMM5_16
        {
            /// <summary>
            /// Bindings for the 5.0.016 DLL, which is index 3 in supportedSWMM.
            /// </summary>
            [DllImport("swmm5_0_016.dll", EntryPoint = "swmm_open")]
            internal static extern int Open(string inpFile, string rptFile, string outFile);

            [DllImport("swmm5_0_016.dll", EntryPoint = "swmm_start")]
            internal static extern int Start(int saveFlag);

            [DllImport("swmm5_0_016.dll", EntryPoint = "swmm_step")]
            internal static extern int Step(ref double elapsedTime);

            [DllImport("swmm5_0_016.dll", EntryPoint = "swmm_end")]
            internal static extern int End();

            [DllImport("swmm5_0_016.dll", EntryPoint = "swmm_getMassBalErr")]
            internal static extern int GetMassBalErr(ref float runoffErr, ref float flowErr, ref float qualErr);

            [DllImport("swmm5_0_016.dll", EntryPoint = "swmm_close")]
            internal static extern int Close();
        }

        /// <summary>
        /// SWMM5 version 5.0.017
        /// </summary>
        class SWMM5_17
        {
            /// <summary>
            /// Bindings for the 5.0.017 DLL. Their signatures have to match the native exports,
            /// because P/Invoke does not check them.
            /// </summary>
            [DllImport("swmm5_0_017.dll", EntryPoint = "swmm_open")]
            internal static extern int Open(string inpFile, string rptFile, string outFile);

            [DllImport("swmm5_0_017.dll", EntryPoint = "swmm_start")]
            internal static extern int Start(int saveFlag);

            [DllImport("swmm5_0_017.dll", EntryPoint = "swmm_step")]
            internal static extern int Step(ref double elapsedTime);

            [DllImport("swmm5_0_017.dll", EntryPoint = "swmm_end")]
            internal static extern int End();

            [DllImport("swmm5_0_017.dll", EntryPoint = "swmm_getMassBalErr")]
            internal static extern int GetMassBalErr(ref float runoffErr, ref float flowErr, ref float qualErr);

            [DllImport("swmm5_0_017.dll", EntryPoint = "swmm_close")]
            internal static extern int Close();
        }

        /// <summary>
        /// SWMM5 version 5.0.018
        /// </summary>
        class SWMM5_18
        {
            /// <summary>
            /// Bindings for the 5.0.018 DLL, the last of the 5.0.01x group.
            /// </summary>
            [DllImport("swmm5_0_018.dll", EntryPoint = "swmm_open")]
            internal static extern int Open(string inpFile, string rptFile, string outFile);

            [DllImport("swmm5_0_018.dll", EntryPoint = "swmm_start")]
            internal static extern int Start(int saveFlag);

            [DllImport("swmm5_0_018.dll", EntryPoint = "swmm_step")]
            internal static extern int Step(ref double elapsedTime);

            [DllImport("swmm5_0_018.dll", EntryPoint = "swmm_end")]
            internal static extern int End();

            [DllImport("swmm5_0_018.dll", EntryPoint = "swmm_getMassBalErr")]
            internal static extern int GetMassBalErr(ref float runoffErr, ref float flowErr, ref float qualErr);

            [DllImport("swmm5_0_018.dll", EntryPoint = "swmm_close")]
            internal static extern int Close();
        }

        /// <summary>
        /// SWMM5 version 5.0.021
        /// </summary>
        class SWMM5_21
        {
            /// <summary>
            /// Bindings for the 5.0.021 DLL, enum value 6.
            /// </summary>
            [DllImport("swmm5_0_021.dll", EntryPoint = "swmm_open")]
            internal static extern int Open(string inpFile, string rptFile, string outFile);

            [DllImport("swmm5_0_021.dll", EntryPoint = "swmm_start")]
            internal static extern int Start(int saveFlag);

            [DllImport("swmm5_0_021.dll", EntryPoint = "swmm_step")]
            internal static extern int Step(ref double elapsedTime);

            [DllImport("swmm5_0_021.dll", EntryPoint = "swmm_end")]
            internal static extern int End();

            [DllImport("swmm5_0_021.dll", EntryPoint = "swmm_getMassBalErr")]
            internal static extern int GetMassBalErr(ref float runoffErr, ref float flowErr, ref float qualErr);

            [DllImport("swmm5_0_021.dll", EntryPoint = "swmm_close")]
            internal static extern int Close();
        }
        /// <summary>
        /// SWMM5 version 5.0.022
        /// </summary>
        class SWMM5_22
        {
            /// <summary>
            /// Besides SWMM5_0_022, every dispatch method uses this class as its default. Any enum
            /// value with no named member is therefore run on this DLL, so this file has to be
            /// present whenever such a value can occur.
            /// </summary>
            [DllImport("swmm5_0_022.dll", EntryPoint = "swmm_open")]
            internal static extern int Open(string inpFile, string rptFile, string outFile);

            [DllImport("swmm5_0_022.dll", EntryPoint = "swmm_start")]
            internal static extern int Start(int saveFlag);

            [DllImport("swmm5_0_022.dll", EntryPoint = "swmm_step")]
            internal static extern int Step(ref double elapsedTime);

            [DllImport("swmm5_0_022.dll", EntryPoint = "swmm_end")]
            internal static extern int End();

            [DllImport("swmm5_0_022.dll", EntryPoint = "swmm_getMassBalErr")]
            internal static extern int GetMassBalErr(ref float runoffErr, ref float flowErr, ref float qualErr);

            [DllImport("swmm5_0_022.dll", EntryPoint = "swmm_close")]
            internal static extern int Close();
        }

        // 5.1.00X+

        /// <summary>
        /// SWMM5 version 5.1.006
        /// </summary>
        class SWMM5_1_006
        {
            /// <summary>
            /// First of the 5.1 bindings, for the 5.1.006 DLL at enum value 8.
            /// </summary>
            [DllImport("swmm5_1_006.dll", EntryPoint = "swmm_open")]
            internal static extern int Open(string inpFile, string rptFile, string outFile);

            [DllImport("swmm5_1_006.dll", EntryPoint = "swmm_start")]
            internal static extern int Start(int saveFlag);

            [DllImport("swmm5_1_006.dll", EntryPoint = "swmm_step")]
            internal static extern int Step(ref double elapsedTime);

            [DllImport("swmm5_1_006.dll", EntryPoint = "swmm_end")]
            internal static extern int End();

            [DllImport("swmm5_1_006.dll", EntryPoint = "swmm_getMassBalErr")]
            internal static extern int GetMassBalErr(ref float runoffErr, ref float flowErr, ref float qualErr);

            [DllImport("swmm5_1_006.dll", EntryPoint = "swmm_close")]
            internal static extern int Close();
        }

        /// <summary>
        /// SWMM5 version 5.1.007
        /// </summary>
        class SWMM5_1_007
        {
            /// <summary>
            /// Bindings for the 5.1.007 DLL. The 5.1.907 beta reports the same numeric code, 51007,
            /// but loads a separate DLL.
            /// </summary>
            [DllImport("swmm5_1_007.dll", EntryPoint = "swmm_open")]
            internal static extern int Open(string inpFile, string rptFile, string outFile);

            [DllImport("swmm5_1_007.dll", EntryPoint = "swmm_start")]
            internal static extern int Start(int saveFlag);

            [DllImport("swmm5_1_007.dll", EntryPoint = "swmm_step")]
            internal static extern int Step(ref double elapsedTime);

            [DllImport("swmm5_1_007.dll", EntryPoint = "swmm_end")]
            internal static extern int End();

            [DllImport("swmm5_1_007.dll", EntryPoint = "swmm_getMassBalErr")]
            internal static extern int GetMassBalErr(ref float runoffErr, ref float flowErr, ref float qualErr);

            [DllImport("swmm5_1_007.dll", EntryPoint = "swmm_close")]
            internal static extern int Close();
        }

        /// <summary>
        /// SWMM5 version 5.1.009
        /// </summary>
        class SWMM5_1_009
        {
            /// <summary>
            /// Bindings for the 5.1.009 DLL, which shares code 51009 with the 5.1.909 beta.
            /// </summary>
            [DllImport("swmm5_1_009.dll", EntryPoint = "swmm_open")]
            internal static extern int Open(string inpFile, string rptFile, string outFile);

            [DllImport("swmm5_1_009.dll", EntryPoint = "swmm_start")]
            internal static extern int Start(int saveFlag);

            [DllImport("swmm5_1_009.dll", EntryPoint = "swmm_step")]
            internal static extern int Step(ref double elapsedTime);

            [DllImport("swmm5_1_009.dll", EntryPoint = "swmm_end")]
            internal static extern int End();

            [DllImport("swmm5_1_009.dll", EntryPoint = "swmm_getMassBalErr")]
            internal static extern int GetMassBalErr(ref float runoffErr, ref float flowErr, ref float qualErr);

            [DllImport("swmm5_1_009.dll", EntryPoint = "swmm_close")]
            internal static extern int Close();
        }

        /// <summary>
        /// SWMM5 version 5.1.010
        /// </summary>
        class SWMM5_1_010
        {
            /// <summary>
            /// Bindings for the 5.1.010 DLL, which shares code 51010 with the 5.1.910 beta.
            /// </summary>
            [DllImport("swmm5_1_010.dll", EntryPoint = "swmm_open")]
            internal static extern int Open(string inpFile, string rptFile, string outFile);

            [DllImport("swmm5_1_010.dll", EntryPoint = "swmm_start")]
            internal static extern int Start(int saveFlag);

            [DllImport("swmm5_1_010.dll", EntryPoint = "swmm_step")]
            internal static extern int Step(ref double elapsedTime);

            [DllImport("swmm5_1_010.dll", EntryPoint = "swmm_end")]
            internal static extern int End();

            [DllImport("swmm5_1_010.dll", EntryPoint = "swmm_getMassBalErr")]
            internal static extern int GetMassBalErr(ref float runoffErr, ref float flowErr, ref float qualErr);

            [DllImport("swmm5_1_010.dll", EntryPoint = "swmm_close")]
            internal static extern int Close();
        }

        /// <summary>
        /// SWMM5 version 5.1.011
        /// </summary>
        class SWMM5_1_011
        {
            /// <summary>
            /// Bindings for the 5.1.011 DLL. 51011 is also the code GetSWMM5VersionNum gives an
            /// unnamed enum value.
            /// </summary>
            [DllImport("swmm5_1_011.dll", EntryPoint = "swmm_open")]
            internal static extern int Open(string inpFile, string rptFile, string outFile);

            [DllImport("swmm5_1_011.dll", EntryPoint = "swmm_start")]
            internal static extern int Start(int saveFlag);

            [DllImport("swmm5_1_011.dll", EntryPoint = "swmm_step")]
            internal static extern int Step(ref double elapsedTime);

            [DllImport("swmm5_1_011.dll", EntryPoint = "swmm_end")]
            internal static extern int End();

            [DllImport("swmm5_1_011.dll", EntryPoint = "swmm_getMassBalErr")]
            internal static extern int GetMassBalErr(ref float runoffErr, ref float flowErr, ref float qualErr);

            [DllImport("swmm5_1_011.dll", EntryPoint = "swmm_close")]
            internal static extern int Close();
        }

        /// <summary>
        /// SWMM5 version 5.1.012
        /// </summary>
        class SWMM5_1_012
        {
            /// <summary>
            /// Bindings for the 5.1.012 DLL, which shares code 51012 with both 5.1.912 builds.
            /// </summary>
            [DllImport("swmm5_1_012.dll", EntryPoint = "swmm_open")]
            internal static extern int Open(string inpFile, string rptFile, string outFile);

            [DllImport("swmm5_1_012.dll", EntryPoint = "swmm_start")]
            internal static extern int Start(int saveFlag);

            [DllImport("swmm5_1_012.dll", EntryPoint = "swmm_step")]
            internal static extern int Step(ref double elapsedTime);

            [DllImport("swmm5_1_012.dll", EntryPoint = "swmm_end")]
            internal static extern int End();

            [DllImport("swmm5_1_012.dll", EntryPoint = "swmm_getMassBalErr")]
            internal static extern int GetMassBalErr(ref float runoffErr, ref float flowErr, ref float qualErr);

            [DllImport("swmm5_1_012.dll", EntryPoint = "swmm_close")]
            internal static extern int Close();
        }

        /// <summary>
        /// SWMM5 version 5.1.013
        /// </summary>
        internal class SWMM5_1_013
        {
            /// <summary>
            /// This class is declared internal, while its siblings use the default private nesting.
            /// The outer class can call it either way; other types in the assembly can also reach
            /// this one.
            /// </summary>
            [DllImport("swmm5_1_013.dll", EntryPoint = "swmm_open")]
            internal static extern int Open(string inpFile, string rptFile, string outFile);

            [DllImport("swmm5_1_013.dll", EntryPoint = "swmm_start")]
            internal static extern int Start(int saveFlag);

            [DllImport("swmm5_1_013.dll", EntryPoint = "swmm_step")]
            internal static extern int Step(ref double elapsedTime);

            [DllImport("swmm5_1_013.dll", EntryPoint = "swmm_end")]
            internal static extern int End();

            [DllImport("swmm5_1_013.dll", EntryPoint = "swmm_getMassBalErr")]
            internal static extern int GetMassBalErr(ref float runoffErr, ref float flowErr, ref float qualErr);

            [DllImport("swmm5_1_013.dll", EntryPoint = "swmm_close")]
            internal static extern int Close();
        }

        /// <summary>
        /// SWMM5 version 5.1.014
        /// </summary>
        class SWMM5_1_014
        {
            /// <summary>
            /// Bindings for the 5.1.014 DLL, enum value 15.
            /// </summary>
            [DllImport("swmm5_1_014.dll", EntryPoint = "swmm_open")]
            internal static extern int Open(string inpFile, string rptFile, string outFile);

            [DllImport("swmm5_1_014.dll", EntryPoint = "swmm_start")]
            internal static extern int Start(int saveFlag);

            [DllImport("swmm5_1_014.dll", EntryPoint = "swmm_step")]
            internal static extern int Step(ref double elapsedTime);

            [DllImport("swmm5_1_014.dll", EntryPoint = "swmm_end")]
            internal static extern int End();

            [DllImport("swmm5_1_014.dll", EntryPoint = "swmm_getMassBalErr")]
            internal static extern int GetMassBalErr(ref float runoffErr, ref float flowErr, ref float qualErr);

            [DllImport("swmm5_1_014.dll", EntryPoint = "swmm_close")]
            internal static extern int Close();
        }

        /// <summary>
        /// SWMM5 version 5.1.015
        /// </summary>
        class SWMM5_1_015
        {
            /// <summary>
            /// Bindings for the 5.1.015 DLL, the last 5.1.0xx release in the table, at enum value
            /// 16.
            /// </summary>
            [DllImport("swmm5_1_015.dll", EntryPoint = "swmm_open")]
            internal static extern int Open(string inpFile, string rptFile, string outFile);

            [DllImport("swmm5_1_015.dll", EntryPoint = "swmm_start")]
            internal static extern int Start(int saveFlag);

            [DllImport("swmm5_1_015.dll", EntryPoint = "swmm_step")]
            internal static extern int Step(ref double elapsedTime);

            [DllImport("swmm5_1_015.dll", EntryPoint = "swmm_end")]
            internal static extern int End();

            [DllImport("swmm5_1_015.dll", EntryPoint = "swmm_getMassBalErr")]
            internal static extern int GetMassBalErr(ref float runoffErr, ref float flowErr, ref float qualErr);

            [DllImport("swmm5_1_015.dll", EntryPoint = "swmm_close")]
            internal static extern int Close();
        }

        /// <summary>
        /// SWMM5 version 5.2.2
        /// </summary>
        class SWMM5_2_2
        {
            /// <summary>
            /// Bindings for the 5.2.2 DLL, enum value 17, the highest value IsOlderVersion still
            /// treats as older.
            /// </summary>
            [DllImport("swmm5_2_2.dll", EntryPoint = "swmm_open")]
            internal static extern int Open(string inpFile, string rptFile, string outFile);

            [DllImport("swmm5_2_2.dll", EntryPoint = "swmm_start")]
            internal static extern int Start(int saveFlag);

            [DllImport("swmm5_2_2.dll", EntryPoint = "swmm_step")]
            internal static extern int Step(ref double elapsedTime);

            [DllImport("swmm5_2_2.dll", EntryPoint = "swmm_end")]
            internal static extern int End();

            [DllImport("swmm5_2_2.dll", EntryPoint = "swmm_getMassBalErr")]
            internal static extern int GetMassBalErr(ref float runoffErr, ref float flowErr, ref float qualErr);

            [DllImport("swmm5_2_2.dll", EntryPoint = "swmm_close")]
            internal static extern int Close();
        }

        /// <summary>
        /// SWMM5 version 5.2.3
        /// </summary>
        class SWMM5_2_3
        {
            /// <summary>
            /// Bindings for the 5.2.3 DLL, DefVersion and CurrentVersion, and the version
            /// GetVersion falls back to.
            /// </summary>
            [DllImport("swmm5_2_3.dll", EntryPoint = "swmm_open")]
            internal static extern int Open(string inpFile, string rptFile, string outFile);

            [DllImport("swmm5_2_3.dll", EntryPoint = "swmm_start")]
            internal static extern int Start(int saveFlag);

            [DllImport("swmm5_2_3.dll", EntryPoint = "swmm_step")]
            internal static extern int Step(ref double elapsedTime);

            [DllImport("swmm5_2_3.dll", EntryPoint = "swmm_end")]
            internal static extern int End();

            [DllImport("swmm5_2_3.dll", EntryPoint = "swmm_getMassBalErr")]
            internal static extern int GetMassBalErr(ref float runoffErr, ref float flowErr, ref float qualErr);

            [DllImport("swmm5_2_3.dll", EntryPoint = "swmm_close")]
            internal static extern int Close();
        }

        #region "5.1.907+ (date ranges between march - sep. each year)"

        /// <summary>
        ///  SWMM5 version 5.1.912.v1 
        /// </summary>
        class SWMM5_1_912_v1
        {
            /// <summary>
            /// Bindings for the 5.1.912.v1 DLL, whose file name uses an underscore where the
            /// version string has a dot. SupportWaterAge returns true for this build.
            /// </summary>
            [DllImport("swmm5_1_912_v1.dll", EntryPoint = "swmm_open")]
            internal static extern int Open(string inpFile, string rptFile, string outFile);

            [DllImport("swmm5_1_912_v1.dll", EntryPoint = "swmm_start")]
            internal static extern int Start(int saveFlag);

            [DllImport("swmm5_1_912_v1.dll", EntryPoint = "swmm_step")]
            internal static extern int Step(ref double elapsedTime);

            [DllImport("swmm5_1_912_v1.dll", EntryPoint = "swmm_end")]
            internal static extern int End();

            [DllImport("swmm5_1_912_v1.dll", EntryPoint = "swmm_getMassBalErr")]
            internal static extern int GetMassBalErr(ref float runoffErr, ref float flowErr, ref float qualErr);

            [DllImport("swmm5_1_912_v1.dll", EntryPoint = "swmm_close")]
            internal static extern int Close();
        }

        /// <summary>
        ///  SWMM5 version 5.1.912  
        /// </summary>
        class SWMM5_1_912
        {
            /// <summary>
            /// Bindings for the 5.1.912 DLL. It shares its numeric code with the v1 build but loads
            /// a different file.
            /// </summary>
            [DllImport("swmm5_1_912.dll", EntryPoint = "swmm_open")]
            internal static extern int Open(string inpFile, string rptFile, string outFile);

            [DllImport("swmm5_1_912.dll", EntryPoint = "swmm_start")]
            internal static extern int Start(int saveFlag);

            [DllImport("swmm5_1_912.dll", EntryPoint = "swmm_step")]
            internal static extern int Step(ref double elapsedTime);

            [DllImport("swmm5_1_912.dll", EntryPoint = "swmm_end")]
            internal static extern int End();

            [DllImport("swmm5_1_912.dll", EntryPoint = "swmm_getMassBalErr")]
            internal static extern int GetMassBalErr(ref float runoffErr, ref float flowErr, ref float qualErr);

            [DllImport("swmm5_1_912.dll", EntryPoint = "swmm_close")]
            internal static extern int Close();
        }

        /// <summary>
        /// SWMM5 version 5.1.911
        /// </summary>
        class SWMM5_1_911
        {
            /// <summary>
            /// Bindings for the 5.1.911 DLL, enum value 22, inside the IsBetaVersion range.
            /// </summary>
            [DllImport("swmm5_1_911.dll", EntryPoint = "swmm_open")]
            internal static extern int Open(string inpFile, string rptFile, string outFile);

            [DllImport("swmm5_1_911.dll", EntryPoint = "swmm_start")]
            internal static extern int Start(int saveFlag);

            [DllImport("swmm5_1_911.dll", EntryPoint = "swmm_step")]
            internal static extern int Step(ref double elapsedTime);

            [DllImport("swmm5_1_911.dll", EntryPoint = "swmm_end")]
            internal static extern int End();

            [DllImport("swmm5_1_911.dll", EntryPoint = "swmm_getMassBalErr")]
            internal static extern int GetMassBalErr(ref float runoffErr, ref float flowErr, ref float qualErr);

            [DllImport("swmm5_1_911.dll", EntryPoint = "swmm_close")]
            internal static extern int Close();
        }


        /// <summary>
        /// SWMM5 version 5.1.910
        /// </summary>
        class SWMM5_1_910
        {
            /// <summary>
            /// Bindings for the 5.1.910 DLL, enum value 21.
            /// </summary>
            [DllImport("swmm5_1_910.dll", EntryPoint = "swmm_open")]
            internal static extern int Open(string inpFile, string rptFile, string outFile);

            [DllImport("swmm5_1_910.dll", EntryPoint = "swmm_start")]
            internal static extern int Start(int saveFlag);

            [DllImport("swmm5_1_910.dll", EntryPoint = "swmm_step")]
            internal static extern int Step(ref double elapsedTime);

            [DllImport("swmm5_1_910.dll", EntryPoint = "swmm_end")]
            internal static extern int End();

            [DllImport("swmm5_1_910.dll", EntryPoint = "swmm_getMassBalErr")]
            internal static extern int GetMassBalErr(ref float runoffErr, ref float flowErr, ref float qualErr);

            [DllImport("swmm5_1_910.dll", EntryPoint = "swmm_close")]
            internal static extern int Close();
        }

        /// <summary>
        /// SWMM5 version 5.1.909
        /// </summary>
        class SWMM5_1_909
        {
            /// <summary>
            /// Bindings for the 5.1.909 DLL, enum value 20.
            /// </summary>
            [DllImport("swmm5_1_909.dll", EntryPoint = "swmm_open")]
            internal static extern int Open(string inpFile, string rptFile, string outFile);

            [DllImport("swmm5_1_909.dll", EntryPoint = "swmm_start")]
            internal static extern int Start(int saveFlag);

            [DllImport("swmm5_1_909.dll", EntryPoint = "swmm_step")]
            internal static extern int Step(ref double elapsedTime);

            [DllImport("swmm5_1_909.dll", EntryPoint = "swmm_end")]
            internal static extern int End();

            [DllImport("swmm5_1_909.dll", EntryPoint = "swmm_getMassBalErr")]
            internal static extern int GetMassBalErr(ref float runoffErr, ref float flowErr, ref float qualErr);

            [DllImport("swmm5_1_909.dll", EntryPoint = "swmm_close")]
            internal static extern int Close();
        }

        /// <summary>
        /// SWMM5 version 5.1.907
        /// </summary>
        class SWMM5_1_907
        {
            /// <summary>
            /// Bindings for the 5.1.907 DLL, enum value 19, the lower bound of IsBetaVersion and
            /// the value of SWMM5_1_907_Index.
            /// </summary>
            [DllImport("swmm5_1_907.dll", EntryPoint = "swmm_open")]
            internal static extern int Open(string inpFile, string rptFile, string outFile);

            [DllImport("swmm5_1_907.dll", EntryPoint = "swmm_start")]
            internal static extern int Start(int saveFlag);

            [DllImport("swmm5_1_907.dll", EntryPoint = "swmm_step")]
            internal static extern int Step(ref double elapsedTime);

            [DllImport("swmm5_1_907.dll", EntryPoint = "swmm_end")]
            internal static extern int End();

            [DllImport("swmm5_1_907.dll", EntryPoint = "swmm_getMassBalErr")]
            internal static extern int GetMassBalErr(ref float runoffErr, ref float flowErr, ref float qualErr);

            [DllImport("swmm5_1_907.dll", EntryPoint = "swmm_close")]
            internal static extern int Close();
        }

        #endregion

        /// <summary>
        /// Supported SWMM5 versions, in the same order as supportedSWMM
        /// </summary>
        public enum TSWMM : int
        {
            /// <summary>
            /// The values start at zero and rise by one, so each member equals the index of its
            /// string in supportedSWMM. GetVersion's cast and GetSWMM5Version's indices both depend
            /// on this.
            /// </summary>
            SWMM5_0_013 = 0,
            SWMM5_0_014 = 1,
            SWMM5_0_015 = 2,
            SWMM5_0_016 = 3,
            SWMM5_0_017 = 4,
            SWMM5_0_018 = 5,
            SWMM5_0_021 = 6,
            SWMM5_0_022 = 7,
            /// <summary>
            /// The 5.1 releases continue the count at 8 with no gap after the 5.0 entries.
            /// </summary>
            SWMM5_1_006 = 8,
            SWMM5_1_007 = 9,
            SWMM5_1_009 = 10,
            SWMM5_1_010 = 11,
            SWMM5_1_011 = 12,
            SWMM5_1_012 = 13,
            SWMM5_1_013 = 14,
            SWMM5_1_014 = 15,
            SWMM5_1_015 = 16,
            /// <summary>
            /// Value 17 is the upper bound used by IsOlderVersion.
            /// </summary>
            SWMM5_2_2 = 17,
            /// <summary>
            /// Value 18 is the only member above 17 that falls outside the beta range.
            /// </summary>
            SWMM5_2_3 = 18,
            /// <summary>
            /// The betas start at 19, after both 5.2 entries, which is why IsBetaVersion can use a
            /// contiguous range.
            /// </summary>
            SWMM5_1_907 = 19,
            SWMM5_1_909 = 20,
            SWMM5_1_910 = 21,
            SWMM5_1_911 = 22,
            /// <summary>
            /// Value 23 is one of the two members SupportWaterAge accepts.
            /// </summary>
            SWMM5_1_912 = 23,
            /// <summary>
            /// 24 is the last value and equals supportedSWMM.Length minus one. A new member would
            /// need a matching string at index 25 and a case in every switch.
            /// </summary>
            SWMM5_1_912_v1 = 24
        }
    }



}
