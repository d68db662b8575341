/*
 * Counts down the mini-game time from GameDataBase in FixedUpdate. It shows mm:ss, or only seconds
 * under a minute, turns red under 20 seconds, and calls the Action given to Init once at zero.
 * Init stores the callback and resets, and StartTimmer must be called to begin counting.
 */
using System;
using UnityEngine;
using Assets.Scripts.Util;

public class MiniGameTopViewContainer : MonoBehaviour
{
	public UILabel timmerLabel;
	public float currentTime;
	public bool isStartTimmer;
	
	private Action eventListenerFunction;
	
	public void Init(Action eventListenerFunction)
	{
		this.eventListenerFunction = eventListenerFunction;
		ResetTimmer();
	}
	
	public void ResetTimmer()
	{
		// Example: a miniGameTime of 125 shows "02:05".
		int miniute = Mathf.FloorToInt((GameDataBase.GetInstance().miniGameTime / 60));
		int second = Mathf.FloorToInt((GameDataBase.GetInstance().miniGameTime % 60));

		timmerLabel.text = miniute.ToString("00") + ":" + second.ToString("00");
		currentTime = GameDataBase.GetInstance().miniGameTime;
		isStartTimmer = false;

		timmerLabel.color = Color.white;
	}
	
	public void StartTimmer()
	{
		isStartTimmer = true;
	}
	
	public void PauseTimmer()
	{
		isStartTimmer = false;
	}
	
	void FixedUpdate() {
		if( isStartTimmer ){
			currentTime -= Time.deltaTime;
			if(currentTime <= 0.0f){
				currentTime = 0.0f;
			}

			int miniute = Mathf.FloorToInt((currentTime / 60));
			int second = Mathf.FloorToInt((currentTime % 60));
			
			// Under one minute only seconds show, so 59.7 seconds left gives "59".
			if( miniute > 0 ) {
				timmerLabel.text = miniute.ToString("00") + ":" + second.ToString("00");
			}
			else {
				timmerLabel.text = second.ToString("00");
			}

			// The red colour stays until ResetTimmer sets white again.
			if( currentTime < 20.0f ) {
				timmerLabel.color = Color.red;
			}
			
			if(currentTime <= 0.0f){
				// The flag is cleared before the callback, so the callback fires once per run.
				isStartTimmer = false;
				if( eventListenerFunction != null ) {
					eventListenerFunction();
				}
			}
		}
		
		
	}
}
