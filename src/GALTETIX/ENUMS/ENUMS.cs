/*
 * Defines the shared vocabulary of device models, force modes, pattern modes and command words as
 * enums and string constants. The three CONSOLIDATED enums reserve NONE = -1 below their valid
 * values, and each DEPRECIATED block keeps string counterparts. COMMANDS holds the top-level
 * command words as _-prefixed constants, and its nested classes pair each command's own COMMAND
 * string with the sub-values it takes. Const strings are compiled into callers, so changing a
 * value means rebuilding every assembly that uses it.
 */
namespace GALTETIX.ENUMS
{
    public static class DEVICES
    {
#region CONSOLIDATED

        /// <summary>
        /// NONE is -1 so that it sits outside the valid model values and a cast from an unset or
        /// unrecognised integer is not mistaken for DRADARIO2100 at 0.
        /// </summary>
        public enum DEVICE
        {
            NONE = -1,
            DRADARIO2100 = 0,
            DRADARIO2200 = 1
        }
#endregion // CONSOLIDATED

#region DEPRECIATED
        /// <summary>
        /// These strings equal the DEVICE member names, so DEVICE.DRADARIO2100.ToString() gives
        /// _DRADARIO2100 and Enum.Parse maps the string back.
        /// </summary>
        public const string _DRADARIO2100 = "DRADARIO2100";
        public const string _DRADARIO2200 = "DRADARIO2200";
#endregion // DEPRECIATED
    }

    public static class FORCEMODES
    {
#region CONSOLIDATED

        public enum FORCEMODE
        { 
            /// <summary>
            /// As in DEVICE, NONE sits at -1, below the valid modes 0 to 2.
            /// </summary>
            NONE = -1,
            EDID = 0,
            DEFINED = 1,
            TIMING = 2, 
        }
#endregion // CONSOLIDATED

#region DEPRECIATED
        /// <summary>
        /// Only _TIMING matches a FORCEMODE member name; Enum.Parse on "WINDOWS" or "NVIDIA"
        /// throws, so these strings need explicit handling to convert.
        /// </summary>
        public const string _WINDOWS = "WINDOWS";
        public const string _NVIDIA = "NVIDIA";
        public const string _TIMING = "TIMING";
#endregion // DEPRECIATED
    }

    public static class PATTERNMODES
    {
#region CONSOLIDATED

        public enum PATTERNMODE
        { 
            NONE = -1,
            GENERATED = 0,
            BITMAP = 1,
            VIDEO = 2,
            SEQUENCE = 3
        }
#endregion // CONSOLIDATED

#region DEPRECIATED
        /// <summary>
        /// Each string equals its PATTERNMODE member name, so ToString and Enum.Parse convert both
        /// ways, e.g. PATTERNMODE.BITMAP gives "BITMAP".
        /// </summary>
        public const string _GENERATED = "GENERATED";
        public const string _BITMAP = "BITMAP";
        public const string _VIDEO = "VIDEO";
        public const string _SEQUENCE = "SEQUENCE";
#endregion // DEPRECIATED
    }

    /// <summary>
    /// The _AUDIO, _ENUMERATE, _SYNCHRONIZE, _UPDATE and _SYSTEM values equal the COMMAND field of
    /// the nested class with the same name.
    /// </summary>
    public static class COMMANDS
    {
        public const string _PING = "PING";
        public const string _HOTKEY = "HOTKEY";

        public const string _INITIALIZE = "INITIALIZE";
        public const string _ENUMERATE = "ENUMERATE";
        public const string _SYNCHRONIZE = "SYNCHRONIZE";
        public const string _UPDATE = "UPDATE";
        public const string _PROJECT = "PROJECT";
        public const string _FORCE = "FORCE";
        public const string _VERSION = "VERSION";

        public const string _STATUS = "STATUS";
        public const string _SYSTEM = "SYSTEM";
        public const string _AUDIO = "AUDIO";

        public static class AUDIO
        {
            public const string COMMAND = "AUDIO";

            public const string ENABLE = "ENABLE";
            public const string DISABLE = "DISABLE";
            public const string FREQUENCY = "FREQUENCY";
            public const string VOLUME = "VOLUME";
        }

        public static class ENUMERATE
        {
            public const string COMMAND = "ENUMERATE";

            public const string TYPE_DISPLAY = "DISPLAYS";
            public const string TYPE_SUPPORTED = "SUPPORTED";
            public const string TYPE_FILES = "FILES";
            public const string TYPE_EDID = "EDID";
            public const string TYPE_UPDATE = "UPDATES";

            /// <summary>
            /// The reply tag differs from the command word, unlike SYNCHRONIZE, whose COMMAND and
            /// RESPONSE share one string.
            /// </summary>
            public const string RESPOSNE = "ENUMERATIONS";

            public static class FILE_LIBRARIES
            {
                public const string LIB_ALL = "ALL";
                public const string LIB_BITMAPS = "BITMAPS";
                public const string LIB_GENERATED = "GENERATED";
                public const string LIB_VIDEOS = "VIDEOS";
                public const string LIB_SEQUENCES = "SEQUENCES";
            }
        }

        public static class SYNCHRONIZE
        {
            public const string COMMAND = "SYNCHRONIZE";
            public const string RESPONSE = "SYNCHRONIZE";

            public enum OVERWRITE
            {
                /// <summary>
                /// With no NONE member, default(OVERWRITE) is ALWAYS at 0, so an unset field means
                /// always overwrite.
                /// </summary>
                ALWAYS = 0,
                SIZE = 1,
                NEVER = 2
            }

            /// <summary>
            /// These strings match the OVERWRITE member names, so OVERWRITE.SIZE.ToString() yields
            /// OVERWRITE_SIZE.
            /// </summary>
            public const string OVERWRITE_ALWAYS = "ALWAYS";
            public const string OVERWRITE_SIZE = "SIZE";
            public const string OVERWRITE_NEVER = "NEVER";
        }

        public static class SYSTEM
        {
            public const string COMMAND = "SYSTEM";
            /// <summary>
            /// SYS_UPDATE holds the same string as UPDATE.COMMAND and _UPDATE.
            /// </summary>
            public const string SYS_UPDATE = "UPDATE";
            public const string SYS_CLIB_IMPORT = "IMPORT";
            public const string SYS_CLIB_DELETE = "DELETE";
        }

        public static class UPDATE
        {
            public const string COMMAND = "UPDATE";
            public const string VALUE_DEFINED = "DEFINED";
            /// <summary>
            /// Holds "EDID", the FORCEMODE.EDID name, while ENUMERATE.TYPE_SUPPORTED holds
            /// "SUPPORTED".
            /// </summary>
            public const string VALUE_SUPPORTED = "EDID";
            public const string VALUE_TIMING = "TIMING";
            public const string VALUE_TIMING_INDEX = "INDEX";
            public const string VALUE_ENABLED = "ENABLED";
            /// <summary>
            /// These four values equal PATTERNMODE member names, so PATTERNMODE.VIDEO.ToString()
            /// gives VALUE_VIDEO.
            /// </summary>
            public const string VALUE_GENERATED = "GENERATED";
            public const string VALUE_VIDEO = "VIDEO";
            public const string VALUE_BITMAP = "BITMAP";
            public const string VALUE_SEQUENCE = "SEQUENCE";
        }


    }
}
