// Stand-in for Google GData's AtomFeed: the entries a query returned.
using System.Collections.Generic;

namespace Google.GData.Client
{
    public class AtomFeed
    {
        private readonly List<AtomEntry> _entries = new List<AtomEntry>();

        public List<AtomEntry> Entries { get { return _entries; } }
    }
}
