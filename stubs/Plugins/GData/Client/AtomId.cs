// Stand-in for Google GData's AtomId: the id URI of an Atom entry.
namespace Google.GData.Client
{
    public class AtomId
    {
        public AtomUri Uri { get; set; }
    }
}
