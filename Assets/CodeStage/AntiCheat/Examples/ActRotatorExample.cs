using UnityEngine;

namespace CodeStage.AntiCheat.Examples
{
	/// <summary>
	/// Class for cube rotatation on tests scene
	/// </summary>
	[AddComponentMenu("")]
	public class ActRotatorExample : MonoBehaviour
	{
		[Range(1, 100)] public float speed = 5f;

		private void Update()
		{
			// Degrees per second around Y; deltaTime keeps the speed independent of frame rate.
			transform.Rotate(0, speed * Time.deltaTime, 0);
		}
	}
}
