// Stand-in for the Facebook SDK's IResult: an FB call's error (null on success), whether the user cancelled, and the reply's JSON text.
namespace Facebook.Unity
{
    public interface IResult
    {
        string Error { get; }
        bool Cancelled { get; }
        string RawResult { get; }
    }
}
