/*
 * Collects static helpers for operating-system detection, angle conversion, parsing typed
 * distances and points, string tokenising, path splitting, and batch file handling. Distance and
 * point parsing share the decimal-separator setting from DBase's tool manager.
 */
using System;
using System.IO;
using System.Collections;

namespace lorrira
{
    public class Util
    {
        /// <summary>
        /// Returns a label only for Windows NT versions 5.1, 5.2, 6.0 and 6.1; any other platform
        /// or version yields an empty string.
        /// </summary>
        public static string GetOS()
        {
            System.OperatingSystem osInfo = System.Environment.OSVersion;

            string OSVersion = "";

            if ((osInfo.Platform == PlatformID.Win32NT) && (osInfo.Version.Major == 5) && (osInfo.Version.Minor == 1))
            {
                OSVersion = "WinXP/32";
            }
            else if ((osInfo.Platform == PlatformID.Win32NT) && (osInfo.Version.Major == 5) && (osInfo.Version.Minor == 2))
            {
                OSVersion = "WinXP/64";
            }
            else if ((osInfo.Platform == PlatformID.Win32NT) && (osInfo.Version.Major == 6) && (osInfo.Version.Minor == 0))
            {
                OSVersion = "Vista";
            }
            else if ((osInfo.Platform == PlatformID.Win32NT) && (osInfo.Version.Major == 6) && (osInfo.Version.Minor == 1))
            {
                OSVersion = "Win7";
            }

            return OSVersion;
        }

        public static double ToRad(double degAng)
        {
            return Math2D.DegToRad(degAng);
        }

        public static double ToDeg(double radAng)
        {
            return Math2D.RadToDeg(radAng);
        }

        /// <summary>
        /// When the separator flag is false, commas and periods are swapped through a '?'
        /// placeholder and spaces become commas: "1.234,5" goes to "1?234,5"… precisely "1.234?5",
        /// then "1,234?5", then "1,234.5". Any '?' already in the input also ends up as a period.
        /// With the flag true the string is left as is.
        /// </summary>
        public static void CommaToDecimalSeparator( bool DecimalSeparatorPeriod, ref string Input)
        {
            // input assumes comma separator 
            if (!DecimalSeparatorPeriod)
            {
                // first swap any decimal separators with a placeholder
                Input = Input.Replace(',', '?');
                // any . are comma separators
                Input = Input.Replace('.', ',');
                // any placeholders are decimal separator -> to '.'
                Input = Input.Replace('?', '.');
                // any spaces are comma separators
                Input = Input.Replace(' ', ',');
            }
        }

        /// <summary>
        /// When the flag is false every period becomes a comma, e.g. "2.5" becomes "2,5"; otherwise
        /// the string is unchanged.
        /// </summary>
        public static void DecimalToCommaSeparator( bool DecimalSeparatorPeriod, ref string Input)
        {
            // input assumes decimal separator 
            if (!DecimalSeparatorPeriod)
            {
                Input = Input.Replace('.', ',');
            }
        }

        /// <summary>
        /// Null or empty input reads as 0. Otherwise the string is adjusted to the separator
        /// setting and parsed with double.Parse, which uses the current culture and throws on text
        /// it cannot parse.
        /// </summary>
        public static double ReadDist(ref DBase DB, string sDist)
        {
            double dValue = 0.0;
            // reads a distance that is decimal or bar separated
            if (string.IsNullOrEmpty(sDist))
            {
                return dValue;
            }

            Util.DecimalToCommaSeparator(DB.m_ToolMgr.m_DecimalSeparatorPeriod, ref sDist );

            dValue = double.Parse(sDist);

            return dValue;
        }

        // given a string parse X,Y or a distance

        public static bool ReadPoint(ref DBase DB, string Input, out Point2D dpNew, Point2D dpDown, Point2D dpCrosshairPt, out PointInfo PtInfo)
        {
            // Input is split on commas before any separator conversion, so "2.5,3.5" with the
            // comma setting yields tokens "2.5" and "3.5", each then parsed as "2,5" and "3,5".
            PtInfo = new PointInfo();
            dpNew = new Point2D(0,0);

            string sParms = Util.GetToken(Input, ",", 0);
            string sParmsD = Util.GetToken(Input, ",", 1);

            // Empty input splits to a single empty token with no second token, so it is rejected
            // here with dpNew left at (0,0).
            if (string.IsNullOrEmpty(sParms) && string.IsNullOrEmpty(sParmsD))
            {
                return false;
            }

            // A single token is a distance: the new point is placed by Math2D from the down point
            // and crosshair point at that distance, and only X is marked present in PtInfo.
            if (!string.IsNullOrEmpty(sParms) && string.IsNullOrEmpty(sParmsD))
            {
                // Distance only
                double x = Util.ReadDist(ref DB, sParms);

                dpNew = Math2D.PolarPointFromBacksight(dpDown, dpCrosshairPt, x, 0.0); 

                PtInfo.HasX = true;
                PtInfo.HasY = false;
                PtInfo.X = x;
            }
            else
            {
                // Two tokens give absolute coordinates; an empty first token reads as 0, so ",4"
                // gives (0,4).
                dpNew.x = Util.ReadDist(ref DB, sParms);
                dpNew.y = Util.ReadDist(ref DB, sParmsD);

                PtInfo.HasX = true;
                PtInfo.HasY = true;
                PtInfo.X = dpNew.x;
                PtInfo.Y = dpNew.y;
            }
            return true;
        }

        /// <summary>
        /// Returns the token at the given zero-based index, or null when the index is past the last
        /// token; "a,b" with index 2 gives null.
        /// </summary>
        public static string GetToken( string str, string Delim, int Index)
        {
            string TokenStr = null;
            // The delimiter is first replaced by a backtick so delimiters longer than one
            // character still split; a backtick already present in str also acts as a delimiter.
            str = str.Replace(Delim, "`");

            string[] strArray = str.Split(new char[] { '`'} );

            if (Index < strArray.Length)
            {
                TokenStr = strArray[Index];
            }

            return TokenStr;

        }

        public static void MessageBeep()
        {
            System.Media.SystemSounds.Beep.Play();
        }

        public static string JustName(string str)
        {
            // Null gives an empty string rather than reaching Path.
            if (str == null)
            {
                return "";
            }
    
            string szName = Path.GetFileNameWithoutExtension(str);

            return szName;
        }

        public static string JustNameExt(string str)
        {
            if (str == null)
            {
                return "";
            }

            return Path.GetFileName(str);

        }


        public static string JustPath(string str)
        {
            if (str == null)
            {
                return "";
            }

            // A trailing backslash is always appended, so a bare name such as "a.txt" gives "\".
            return Path.GetDirectoryName(str) + @"\";
        }


        /// <summary>
        /// Returns true only when the folder was created; null or an existing folder gives false.
        /// </summary>
        public static bool CreateFolder(string Path)
        {
            if (Path == null)
            {
                return false;
            }

            if (!System.IO.Directory.Exists(Path))
            {
                System.IO.Directory.CreateDirectory(Path);
                return true;
            }

            return false;
        }

        /// <summary>
        /// ext is passed as a search pattern such as "*.dwg" and only the top folder is searched;
        /// the full paths are returned in an ArrayList.
        /// </summary>
        public static void CollectFiles(out ArrayList List, string path, string ext)
        {
            ArrayList AList = new ArrayList();

            string[] files = System.IO.Directory.GetFiles(path, ext, SearchOption.TopDirectoryOnly);

            int n = files.Length;

            for (int i = 0; i < n; i++)
            {
                string szFilename = files[i];
                AList.Add(szFilename);
            }

            List = AList;
        }

        /// <summary>
        /// Renames every matching file in the folder to the same name with a .bak extension, e.g.
        /// "C:\out\a.dwg" becomes "C:\out\a.bak".
        /// </summary>
        public static void DeleteAllFiles(string path, string ext)
        {
            ArrayList AList;
            Util.CollectFiles(out AList, path, ext);

            foreach (string szFile in AList)
            {
                string szNewName = Util.JustPath( szFile) + Util.JustName(szFile) + ".bak";

                // File.Move throws if the .bak name already exists, which stops the loop and
                // leaves the remaining files untouched.
                System.IO.File.Move(szFile, szNewName);
            }
        }
    }
}
