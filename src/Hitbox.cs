/*
 * A UI Graphic that clears its vertex data in every mesh-building override, so it draws nothing.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Hitbox : Graphic {
  protected override void OnFillVBO(List<UIVertex> vbo) {
    vbo.Clear();
  }

  protected override void OnPopulateMesh(Mesh m) {
    m.Clear(false);
  }

	protected override void OnPopulateMesh(VertexHelper vh) {
		vh.Clear ();
	}
}
