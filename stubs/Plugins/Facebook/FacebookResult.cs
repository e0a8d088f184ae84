// Stand-in for the Facebook SDK's result classes: one result type for every call the stand-in answers.
using UnityEngine;

namespace Facebook.Unity
{
    internal class FacebookResult : ILoginResult, IGraphResult, IAppRequestResult, IAppInviteResult
    {
        public string Error { get; set; }
        public bool Cancelled { get; set; }
        public string RawResult { get; set; }
        public Texture2D Texture { get; set; }
    }
}
