// Stand-in for the Facebook SDK's IGraphResult: a Graph API reply, with the picture when one was asked for.
using UnityEngine;

namespace Facebook.Unity
{
    public interface IGraphResult : IResult
    {
        Texture2D Texture { get; }
    }
}
