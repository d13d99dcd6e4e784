// Stand-in for the Facebook client package, which is not served here, and for the sign-in and
// posting service behind it. Sign-in is granted at once and posts are only given a new id.
using System;
using System.Collections.Generic;

namespace Facebook
{
    public class FacebookClient
    {
        private readonly string _accessToken;

        public FacebookClient()
        {
        }

        public FacebookClient(string accessToken)
        {
            _accessToken = accessToken;
        }

        /// <summary>
        /// Reads client_id and redirect_uri from the parameters (an ExpandoObject) and grants the
        /// sign-in at once: the answer is the redirect_uri with an access token in its fragment.
        /// </summary>
        public Uri GetLoginUrl(object parameters)
        {
            IDictionary<string, object> values = (IDictionary<string, object>)parameters;
            string clientId = (string)values["client_id"];
            string redirectUri = (string)values["redirect_uri"];
            string accessToken = Uri.EscapeDataString(clientId + "|" + Guid.NewGuid().ToString("N"));
            return new Uri(redirectUri + "#access_token=" + accessToken + "&expires_in=3600");
        }

        /// <summary>
        /// Reads access_token, error and error_description from the query and the fragment. A page
        /// that carries neither a token nor an error is not an OAuth callback.
        /// </summary>
        public bool TryParseOAuthCallbackUrl(Uri url, out FacebookOAuthResult facebookOAuthResult)
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            foreach (string pair in (url.Query.TrimStart('?') + "&" + url.Fragment.TrimStart('#')).Split('&'))
            {
                int separator = pair.IndexOf('=');
                if (separator > 0)
                {
                    values[pair.Substring(0, separator)] = Uri.UnescapeDataString(pair.Substring(separator + 1).Replace('+', ' '));
                }
            }

            string accessToken, error, errorDescription;
            values.TryGetValue("access_token", out accessToken);
            values.TryGetValue("error", out error);
            values.TryGetValue("error_description", out errorDescription);
            if (accessToken == null && error == null)
            {
                facebookOAuthResult = null;
                return false;
            }

            facebookOAuthResult = new FacebookOAuthResult(accessToken, error == null && accessToken != null, errorDescription);
            return true;
        }

        /// <summary>
        /// "me" answers the signed-in user's id and name.
        /// </summary>
        public object Get(string path)
        {
            if (path != "me")
            {
                throw new ArgumentException("Unknown path: " + path, nameof(path));
            }

            return new Dictionary<string, object>
            {
                { "id", ((uint)_accessToken.GetHashCode()).ToString() },
                { "name", "Stand-in User" },
            };
        }

        /// <summary>
        /// Answers the new object's id.
        /// </summary>
        public object Post(string path, object parameters)
        {
            return new Dictionary<string, object> { { "id", Guid.NewGuid().ToString("N") } };
        }
    }

    public class FacebookOAuthResult
    {
        internal FacebookOAuthResult(string accessToken, bool isSuccess, string errorDescription)
        {
            AccessToken = accessToken;
            IsSuccess = isSuccess;
            ErrorDescription = errorDescription;
        }

        public string AccessToken { get; private set; }
        public bool IsSuccess { get; private set; }
        public string ErrorDescription { get; private set; }
    }

    public class FacebookMediaObject
    {
        private byte[] _value;

        public string ContentType { get; set; }
        public string FileName { get; set; }

        public FacebookMediaObject SetValue(byte[] value)
        {
            _value = value;
            return this;
        }
    }
}
