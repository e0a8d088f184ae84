// Stand-in for Google GData's AtomUri: a URI held as text.
namespace Google.GData.Client
{
    public class AtomUri
    {
        public string Content { get; set; }

        public override string ToString()
        {
            return Content;
        }
    }
}
