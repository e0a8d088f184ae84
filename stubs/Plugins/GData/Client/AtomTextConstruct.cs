// Stand-in for Google GData's AtomTextConstruct: a text element of an Atom entry, such as its title.
namespace Google.GData.Client
{
    public class AtomTextConstruct
    {
        public string Text { get; set; }
    }
}
