/*
 * Holds an authentication type, key and name as public fields, starting as NONE with empty
 * strings.
 */
namespace GALTETIX.AUTH
{
    public class AUTHENTICATION
    {
        public enum AuthenticationType
        {
            NONE = -1,
            /// <summary>
            /// INVALID is 0, so default(AuthenticationType) yields INVALID rather than NONE.
            /// </summary>
            INVALID,
            ADVANCED,
            LOCKAVAILABLE
        };

        public AuthenticationType authType = AuthenticationType.NONE;

        public string authKey = "";
        public string authName = "";


        public AUTHENTICATION()
        {

        }
    }
}
