/*
 * Holds an access-point response with a status, a message, host strings and a last-updated
 * timestamp string, plus constants for two status codes.
 */
namespace Jalriren.VO
{
    //
    // AccessPointVO
    //

    public class AccessPointVO
    {
        public const int MAINTENANCE = 501;
        public const int EXPIRED     = 500;

        public int status;
        public string message;
        public string api_host;
        public string asset_host;
        public string last_updated_information_at;

        /// <summary>
        /// An empty or null string gives DateTime.MinValue. Any other value goes through
        /// DateTime.Parse, which throws on text it cannot parse.
        /// </summary>
        public System.DateTime lastUpdatedInformationAt
        {
            get
            {
                if (string.IsNullOrEmpty(last_updated_information_at))
                {
                    return System.DateTime.MinValue;
                }

                return System.DateTime.Parse(last_updated_information_at);
            }
        }
    }
}
