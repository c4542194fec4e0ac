/*
 * Holds inspector-set references: sprites, two sprite renderers, and a shining object with its
 * animator.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Assets.Script.UI
{
	public class MediaIcon : MonoBehaviour
	{
		public List<Sprite> sprites;
		public SpriteRenderer Icon;
		public SpriteRenderer Tower;
		public GameObject Shining;
		public Animator shiningAnim;
	}
}
