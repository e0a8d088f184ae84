// Stand-in for Unity's AnimatorStateInfo: names the state an Animator is in by its hashes.
namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        private readonly int _fullPathHash;
        private readonly int _shortNameHash;

        internal AnimatorStateInfo(int fullPathHash, int shortNameHash)
        {
            _fullPathHash = fullPathHash;
            _shortNameHash = shortNameHash;
        }

        public int fullPathHash { get { return _fullPathHash; } }
        public int shortNameHash { get { return _shortNameHash; } }

        public bool IsName(string name)
        {
            int hash = Animator.StringToHash(name);
            return hash != 0 && (hash == _fullPathHash || hash == _shortNameHash);
        }
    }
}
