// Stand-in for the Facebook SDK's FacebookDelegate: receives the result of an FB call.
namespace Facebook.Unity
{
    public delegate void FacebookDelegate<T>(T result) where T : IResult;
}
