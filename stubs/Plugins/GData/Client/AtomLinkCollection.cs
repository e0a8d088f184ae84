// Stand-in for Google GData's AtomLinkCollection: an entry's links, searchable by relation and media type.
using System.Collections.Generic;

namespace Google.GData.Client
{
    public class AtomLinkCollection : List<AtomLink>
    {
        public AtomLink FindService(string service, string type)
        {
            foreach (AtomLink link in this)
            {
                if (link.Rel == service && (type == null || link.Type == type))
                {
                    return link;
                }
            }
            return null;
        }
    }
}
