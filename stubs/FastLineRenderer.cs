// Stand-in for FastLineRenderer (a line renderer, not rebuilt): a line draws nothing here, it only holds its renderers.
using System.Collections.Generic;
using UnityEngine;

namespace DigitalRuby.FastLineRenderer {

public class FastLineRenderer : MonoBehaviour {
	private List<MeshRenderer> renderers;

	public List<MeshRenderer> getRenderers() {
		if (renderers == null) renderers = new List<MeshRenderer> { gameObject.AddComponent<MeshRenderer>() };
		return renderers;
	}
}
}
