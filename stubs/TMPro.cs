// Stand-in for TextMesh Pro's TextMeshPro component (the package cannot be had here), written from the
// callers: a component that holds its text.
using UnityEngine;

namespace TMPro
{
	public class TextMeshPro : MonoBehaviour
	{
		public string text;
	}
}
