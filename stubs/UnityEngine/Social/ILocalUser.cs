// Stand-in for Unity's SocialPlatforms.ILocalUser: the signed-in player of the platform's social service.
using System;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }

        void Authenticate(Action<bool> callback);
    }
}
