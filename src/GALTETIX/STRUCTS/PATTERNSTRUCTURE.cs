/*
 * Describes a pattern source by file name, with generated, bitmap, video and sequence subclasses
 * that each decide equality in equalTo. Each override first requires the other object to pass an
 * is test for its own class, which also makes a null argument unequal. It then compares FILENAME
 * with string ==, an ordinal, case-sensitive match.
 */
namespace GALTETIX.STRUCTS
{
    public abstract class PATTERNSTRUCTURE
    {
        public string FILENAME;

        public abstract bool equalTo(PATTERNSTRUCTURE otherStruct);
    }

    public class PATTERNSTRUCTURE_GENERATED : PATTERNSTRUCTURE
    {
        public override bool equalTo(PATTERNSTRUCTURE otherStruct)
        {
            if (otherStruct is PATTERNSTRUCTURE_GENERATED)
            {
                if (FILENAME == otherStruct.FILENAME)
                    return true;
            }
            return false;
        }

        public PATTERNSTRUCTURE_GENERATED(string file)
        {
            FILENAME = file;
        }
    }

    public class PATTERNSTRUCTURE_BITMAP : PATTERNSTRUCTURE
    {
        /// <summary>
        /// Starts true, but the constructor always overwrites it with its tiled argument.
        /// </summary>
        public bool tiled_Enabled = true;
        /// <summary>
        /// Equal only when both FILENAME and the tiled flag match.
        /// </summary>
        public override bool equalTo(PATTERNSTRUCTURE otherStruct)
        {
            if (otherStruct is PATTERNSTRUCTURE_BITMAP)
            {
                if (FILENAME == otherStruct.FILENAME)
                    if (tiled_Enabled == ((PATTERNSTRUCTURE_BITMAP)otherStruct).tiled_Enabled)
                        return true;
            }
            return false;
        }

        public PATTERNSTRUCTURE_BITMAP(string file, bool tiled)
        {
            FILENAME = file;
            this.tiled_Enabled = tiled;
        }
    }

    public class PATTERNSTRUCTURE_VIDEO : PATTERNSTRUCTURE
    {
        public override bool equalTo(PATTERNSTRUCTURE otherStruct)
        {
            if (otherStruct is PATTERNSTRUCTURE_VIDEO)
            {
                if (FILENAME == otherStruct.FILENAME)
                    return true;
            }
            return false;
        }

        public PATTERNSTRUCTURE_VIDEO(string file)
        {
            FILENAME = file;
        }
    }
    /// <summary>
    /// Declares no constructor, so FILENAME starts null and IMAGES_PER_SECOND starts at 0; two such
    /// untouched instances compare equal.
    /// </summary>
    public class PATTERNSTRUCTURE_SEQUENCE : PATTERNSTRUCTURE
    {
        public double IMAGES_PER_SECOND;
        public override bool equalTo(PATTERNSTRUCTURE otherStruct)
        {
            if (otherStruct is PATTERNSTRUCTURE_SEQUENCE)
            {
                if (FILENAME == otherStruct.FILENAME)
                    if (((PATTERNSTRUCTURE_SEQUENCE)otherStruct).IMAGES_PER_SECOND == IMAGES_PER_SECOND)
                        return true;
            }
            return false;
        }
    }
}
