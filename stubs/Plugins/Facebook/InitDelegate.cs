// Stand-in for the Facebook SDK's InitDelegate: called once FB.Init is done.
namespace Facebook.Unity
{
    public delegate void InitDelegate();
}
