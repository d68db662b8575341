/*
 * Flashes three alarm meshes by blending each one's first material color toward changeColor and
 * back, then restores the colors and hides itself. StartAlarm is a coroutine, so it must be
 * started with StartCoroutine. It activates its own GameObject, records the starting colors, and
 * runs six legs, each lasting lerpDuration seconds of Time.time, sampled once per end of frame.
 * Even legs go from the start color to changeColor and odd legs go back, so the meshes finish on
 * their start colors. After a 0.1 s pause it writes back the recorded colors and deactivates the
 * GameObject.
 */
using UnityEngine;
using System.Collections;

public class BarricadeDefenseAlarmController : MonoBehaviour {

	public GameObject alarmObjectLeft;
	public GameObject alarmObjectCenter;
	public GameObject alarmObjectRight;
	public float lerpDuration = 0.5f; // is in seconds

	public Color changeColor = Color.white;
	
	public IEnumerator StartAlarm()
	{
		this.gameObject.SetActive(true);

		MeshRenderer target_MeshRender_Left = alarmObjectLeft.GetComponent<MeshRenderer>();
		// The starting color is copied so it can serve as the fixed end point of every leg and be
		// written back at the end.
		Color startLerpLeft = new Color(target_MeshRender_Left.materials[0].color.r, target_MeshRender_Left.materials[0].color.g, target_MeshRender_Left.materials[0].color.b, target_MeshRender_Left.materials[0].color.a);

		MeshRenderer target_MeshRender_Center = alarmObjectCenter.GetComponent<MeshRenderer>();
		Color startLerpCenter = new Color(target_MeshRender_Center.materials[0].color.r, target_MeshRender_Center.materials[0].color.g, target_MeshRender_Center.materials[0].color.b, target_MeshRender_Center.materials[0].color.a);

		MeshRenderer target_MeshRender_Right = alarmObjectRight.GetComponent<MeshRenderer>();
		Color startLerpRight = new Color(target_MeshRender_Right.materials[0].color.r, target_MeshRender_Right.materials[0].color.g, target_MeshRender_Right.materials[0].color.b, target_MeshRender_Right.materials[0].color.a);

		float lerpStart_Time = Time.time;
    	bool lerping = true;
    	bool isRed = true;
		int count = 0;

		// Six legs make three out-and-back flashes; with lerpDuration 0.5 the flashing lasts about
		// 3 s, plus the 0.1 s pause.
		while (count < 6)
		{
			float lerpProgress;
			while (lerping) 
			{
				// The wait comes before sampling, so each leg's first blend happens one frame
				// after lerpStart_Time and its progress is already above zero.
				yield return new WaitForEndOfFrame();
				lerpProgress = Time.time - lerpStart_Time;

				// A missing renderer ends the current leg early instead of updating it; the other
				// renderers still get this frame's blend.
				if (target_MeshRender_Left != null) 
				{
					// isRed picks the direction: true blends start to changeColor, false blends
					// changeColor back to start.
					if( isRed )
						target_MeshRender_Left.materials[0].color = Color.Lerp(startLerpLeft, changeColor, lerpProgress / lerpDuration);		
					else
						target_MeshRender_Left.materials[0].color = Color.Lerp(changeColor, startLerpLeft, lerpProgress / lerpDuration);		
				}
				else
					lerping = false;
					
					
				if (target_MeshRender_Center != null) 
				{
					if( isRed )
						target_MeshRender_Center.materials[0].color = Color.Lerp(startLerpCenter, changeColor, lerpProgress / lerpDuration);		
					else
						target_MeshRender_Center.materials[0].color = Color.Lerp(changeColor, startLerpCenter, lerpProgress / lerpDuration);		
				}
				else
					lerping = false;
					
					
				if (target_MeshRender_Right != null) 
				{
					if( isRed )
						target_MeshRender_Right.materials[0].color = Color.Lerp(startLerpRight, changeColor, lerpProgress / lerpDuration);		
					else
						target_MeshRender_Right.materials[0].color = Color.Lerp(changeColor, startLerpRight, lerpProgress / lerpDuration);		
				}
				else
					lerping = false;
					
				// Color.Lerp clamps its factor to 0..1, so the frame that overshoots lerpDuration
				// (for example 0.52 / 0.5) still lands exactly on the target color before the leg
				// ends.
				if (lerpProgress >= lerpDuration) 
				{
					lerping = false;
				}		
			}

			count++;
			if (isRed) 
			{
				isRed = false;
			}
			else 
			{
				isRed = true;
			}
			// Each leg is timed from its own start, not from the first leg.
			lerpStart_Time = Time.time;
			lerpProgress = 0.0f;
			lerping = true;
		}

		yield return new WaitForSeconds(0.1f);

		if (alarmObjectLeft != null) 
		{
			target_MeshRender_Left.materials[0].color = startLerpLeft;		
		}

		if (alarmObjectCenter != null) 
		{
			target_MeshRender_Center.materials[0].color = startLerpCenter;		
		}

		if (alarmObjectRight != null) 
		{
			target_MeshRender_Right.materials[0].color = startLerpRight;		
		}

		// Hiding the object again means it is visible only while an alarm is running.
		this.gameObject.SetActive(false);
	}
}
