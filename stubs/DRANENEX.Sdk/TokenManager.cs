// Stand-in for the outside SDK's OAuth token client: asks the token endpoint of the
// anti-counterfeit service (here the stand-in in stubs/AcService) for an access token.
using System.Net;
using RestSharp;

namespace DRANENEX.Sup8.OAuth.ClientSdk
{
    public class TokenManager
    {
        private readonly string tokenUrl;
        private readonly string accessKey;
        private readonly string accessSecret;

        public TokenManager(string tokenUrl, string accessKey, string accessSecret)
        {
            this.tokenUrl = tokenUrl;
            this.accessKey = accessKey;
            this.accessSecret = accessSecret;
        }

        /// <summary>Why the last GetToken() gave no token.</summary>
        public string Message { get; private set; }

        /// <summary>A new access token, or null with Message saying why.</summary>
        public string GetToken()
        {
            var request = new RestRequest(Method.POST);
            request.AddParameter("accessKey", accessKey);
            request.AddParameter("accessSecret", accessSecret);
            var response = new RestClient(tokenUrl).Execute(request);
            if (response.StatusCode == HttpStatusCode.OK && !string.IsNullOrEmpty(response.Content))
            {
                Message = null;
                return response.Content;
            }
            Message = response.ErrorException != null ? response.ErrorMessage : (int)response.StatusCode + " " + response.Content;
            return null;
        }
    }
}
