using UnityEngine;

namespace CinemaDirector
{
    /// <summary>
    /// A transform a cutscene item works on: set directly, or named by a path under the cutscene
    /// that Init looks up once the item is bound to its cutscene.
    /// </summary>
    public class TransformItem : MonoBehaviour
    {
        [SerializeField]
        private Transform _item;

        [SerializeField]
        private string _path = string.Empty;

        public Transform Item
        {
            get { return _item; }
            set { _item = value; }
        }

        public void Init(Cutscene cutscene)
        {
            if (!string.IsNullOrEmpty(_path))
            {
                _item = cutscene.transform.Find(_path);
            }
        }
    }
}
