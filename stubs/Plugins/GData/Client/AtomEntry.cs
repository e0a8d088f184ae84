// Stand-in for Google GData's AtomEntry: an entry of an Atom feed, with its id, title and links.
namespace Google.GData.Client
{
    public class AtomEntry
    {
        private readonly AtomLinkCollection _links = new AtomLinkCollection();

        public AtomId Id { get; set; }
        public AtomTextConstruct Title { get; set; }
        public AtomLinkCollection Links { get { return _links; } }
    }
}
