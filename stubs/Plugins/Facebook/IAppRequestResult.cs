// Stand-in for the Facebook SDK's IAppRequestResult: the answer to an app request.
namespace Facebook.Unity
{
    public interface IAppRequestResult : IResult
    {
    }
}
