/*
 * Hands editor sprites to other editor code through the static current instance, loading each name
 * at most once.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LevelEditor {
    /// <summary>
    /// The editor's sprites, loaded by name from Resources/LevelEditor and kept once loaded.
    /// </summary>
    public class LEAssets : MonoBehaviour {
        private static LEAssets _current;

        public static LEAssets current {
            get {
                return _current;
            }
        }

        private Dictionary<string, Sprite> _sprites = new Dictionary<string, Sprite>();

        void Awake() {
            _current = this;
        }

        void OnDestroy() {
            _current = null;
        }

        public Sprite GetSprite(string name) {
            Sprite sprite;
            if (!_sprites.TryGetValue(name, out sprite)) {
                sprite = Resources.Load<Sprite>("LevelEditor/" + name);
                // A name with no sprite is stored as null too, so it is not looked up again and
                // GetSprite keeps returning null for it.
                _sprites[name] = sprite;
            }
            return sprite;
        }
    }
}
