// Stand-in for Unity's WWWForm: keeps the fields and files added to it (the Facebook stand-in's photo upload takes one).
using System.Collections.Generic;

namespace UnityEngine
{
    public class WWWForm
    {
        private readonly List<KeyValuePair<string, object>> _fields = new List<KeyValuePair<string, object>>();

        public void AddField(string fieldName, string value)
        {
            _fields.Add(new KeyValuePair<string, object>(fieldName, value));
        }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
        {
            _fields.Add(new KeyValuePair<string, object>(fieldName, contents));
        }
    }
}
