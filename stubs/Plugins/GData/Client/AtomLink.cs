// Stand-in for Google GData's AtomLink: a link of an Atom entry, with its relation, media type and target.
namespace Google.GData.Client
{
    public class AtomLink
    {
        public string Rel { get; set; }
        public string Type { get; set; }
        public AtomUri HRef { get; set; }
    }
}
