/*
 * Holds the login response: access token, key, names and a business stream code. A computed
 * property maps the code to the BusinessStream enum. It is excluded from both XML and JSON
 * serialisation, so only the raw code is read or written.
 */
using Newtonsoft.Json;
using System;
using System.Xml.Serialization;

namespace ValviRel.Mobile.Models.Response;

[XmlRoot(ElementName = "ResultSet")]
public class LoginResponseSet : BaseResponseSet
{
    public Result LoginResult { get; set; }

    public class Result
    {
        public string AccessToken { get; set; }

        public string Key { get; set; }

        public string Forename { get; set; }

        public string LastName { get; set; }

        public string BusinessStreamCode { get; set; }

        [JsonIgnore]
        [XmlIgnore]
        public BusinessStream BusinessStream
        {
            get
            {
                // The comparison ignores case, so "sc" also maps to Security and "ep" maps to
                // Cleaning.
                if (string.Equals(BusinessStreamCode, "SC", StringComparison.InvariantCultureIgnoreCase))
                {
                    return BusinessStream.Security;
                }

                if (string.Equals(BusinessStreamCode, "EP", StringComparison.InvariantCultureIgnoreCase))
                {
                    return BusinessStream.Cleaning;
                }

                // Any other value, including null or an empty string, yields Unknown.
                return BusinessStream.Unknown;
            }
        }
    }
}
