// Stand-in for Unity's Material: a shader and its colors; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        private readonly Dictionary<string, Color> _colors = new Dictionary<string, Color>();

        public Material() { }

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader != null ? shader.name : "";
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            foreach (var pair in source._colors)
                _colors[pair.Key] = pair.Value;
        }

        public Shader shader { get; set; }

        public Color color
        {
            get { return _colors.ContainsKey("_Color") ? _colors["_Color"] : Color.white; }
            set { _colors["_Color"] = value; }
        }

        /// <summary>
        /// Keeps nothing here, unlike Unity, which stores the value on the material for its shader.
        /// </summary>
        public void SetFloat(string name, float value) { }

        public void SetColor(string name, Color value) { _colors[name] = value; }
    }
}
