/*
 * Pools hit-effect objects for three hit kinds: head, body and rock, each kept in its own list and
 * reached through a lazily found or created singleton. Awake empties each list and seeds it with
 * one inactive instance of the matching prefab, parented under this object. Each On...HitEffect
 * call reuses the first inactive entry in its list, moving it to the hit position, activating it
 * and handing delayTime to its AutoDeactive component. Only when every entry is active does it
 * instantiate and append a new one, so each list grows to the largest number of effects active at
 * once. An entry rejoins the pool once it is inactive again.
 */
using UnityEngine;
using System.Collections.Generic;

public class BulletHitEffectController: MonoBehaviour
{
	private static BulletHitEffectController _instance;
	
	public List<GameObject> headHitEffects; 
	public List<GameObject> bodyHitEffects; 
	public List<GameObject> rockHitEffects; 

	/// <summary>
	/// The first access searches the scene; if no instance exists, a new GameObject carrying this
	/// component is created and kept across scene loads, and later accesses return the cached
	/// instance.
	/// </summary>
	public static BulletHitEffectController Instance
	{
		get
		{
			if(null == _instance)
			{
				_instance = (BulletHitEffectController)(GameObject.FindObjectOfType(typeof(BulletHitEffectController))); 

				if( ! _instance )
				{
					GameObject g = new GameObject(); 

					g.name = "BulletHitEffectController"; 

					_instance = g.AddComponent(typeof(BulletHitEffectController)) as BulletHitEffectController; 

					DontDestroyOnLoad(g); 
				}
			}
			return _instance;
		}
	}
	
	public void Awake()
	{
		headHitEffects.Clear();
		bodyHitEffects.Clear();
		rockHitEffects.Clear();

		GameObject headHit_Effect = (GameObject)Instantiate(Common.ResourceLoad("Prefabs/Effect/HeadHitEffect"), Vector3.zero, Quaternion.identity, this.gameObject.transform);
		// These are raw quaternion components (x, y, z, w), not Euler angles.
		Quaternion headHit_Rotation = new Quaternion(0f,180f,0.0f,0.0f);
		headHit_Effect.transform.rotation = headHit_Rotation;
		headHit_Effect.SetActive(false);
		headHitEffects.Add(headHit_Effect);

		GameObject bodyHit_Effect = (GameObject)Instantiate(Common.ResourceLoad("Prefabs/Effect/BodyHitEffect"), Vector3.zero, Quaternion.identity, this.gameObject.transform);
		Quaternion bodyHit_Rotation = new Quaternion(0f,180f,0.0f,0.0f);
		bodyHit_Effect.transform.rotation = bodyHit_Rotation;
		bodyHit_Effect.SetActive(false);
		bodyHitEffects.Add(bodyHit_Effect);

		GameObject rockHit_Effect = (GameObject)Instantiate(Common.ResourceLoad("Prefabs/Effect/BulletHit_Rock"), Vector3.zero, Quaternion.identity, this.gameObject.transform);
		Quaternion rockHit_Rotation = new Quaternion(0f,180f,0.0f,0.0f);
		rockHit_Effect.transform.rotation = rockHit_Rotation;
		rockHit_Effect.SetActive(false);
		rockHitEffects.Add(rockHit_Effect);
	}

	public void OnHeadHitEffect( float delayTime, Vector3 position )
	{
		// result stays true only if no inactive entry is found, which triggers the growth branch
		// below.
		bool result = true;
		for( int i = 0; i < headHitEffects.Count; i++ )
		{
			// activeInHierarchy also counts an entry as busy when a parent is inactive.
			if( !headHitEffects[i].activeInHierarchy )
			{
				result = false;
				headHitEffects[i].transform.position = position;
				headHitEffects[i].SetActive(true);
				headHitEffects[i].GetComponent<AutoDeactive>().delayTime = delayTime;
				break;
			}
		}
		// Pool exhausted: with one entry still playing, a second hit adds a second entry, and the
		// list keeps that size for later reuse.
		if( result )
		{
			GameObject effect = (GameObject)Instantiate(Common.ResourceLoad("Prefabs/Effect/HeadHitEffect"), Vector3.zero, Quaternion.identity, this.gameObject.transform);
			effect.transform.position = position;	
			Quaternion rotation = new Quaternion(0f,180f,0.0f,0.0f);
			effect.transform.rotation = rotation;	
			effect.SetActive(true);
			effect.GetComponent<AutoDeactive>().delayTime = delayTime;
			headHitEffects.Add(effect);
		}
	}

	/// <summary>
	/// Same reuse-or-grow pattern as OnHeadHitEffect, over bodyHitEffects and the BodyHitEffect
	/// prefab.
	/// </summary>
	public void OnBodyHitEffect( float delayTime, Vector3 position )
	{
		bool result = true;
		for( int i = 0; i < bodyHitEffects.Count; i++ )
		{
			if( !bodyHitEffects[i].activeInHierarchy )
			{
				result = false;
				bodyHitEffects[i].transform.position = position;
				bodyHitEffects[i].SetActive(true);
				bodyHitEffects[i].GetComponent<AutoDeactive>().delayTime = delayTime;
				break;
			}
		}
		if( result )
		{
			GameObject effect = (GameObject)Instantiate(Common.ResourceLoad("Prefabs/Effect/BodyHitEffect"), Vector3.zero, Quaternion.identity, this.gameObject.transform);
			effect.transform.position = position;	
			Quaternion rotation = new Quaternion(0f,180f,0.0f,0.0f);
			effect.transform.rotation = rotation;	
			effect.SetActive(true);
			effect.GetComponent<AutoDeactive>().delayTime = delayTime;
			bodyHitEffects.Add(effect);
		}
	}

	/// <summary>
	/// Same reuse-or-grow pattern as OnHeadHitEffect, over rockHitEffects and the BulletHit_Rock
	/// prefab.
	/// </summary>
	public void OnRockHitEffect( float delayTime, Vector3 position )
	{
		bool result = true;
		for( int i = 0; i < rockHitEffects.Count; i++ )
		{
			if( !rockHitEffects[i].activeInHierarchy )
			{
				result = false;
				rockHitEffects[i].transform.position = position;
				rockHitEffects[i].SetActive(true);
				rockHitEffects[i].GetComponent<AutoDeactive>().delayTime = delayTime;
				break;
			}
		}
		if( result )
		{
			GameObject effect = (GameObject)Instantiate(Common.ResourceLoad("Prefabs/Effect/BulletHit_Rock"), Vector3.zero, Quaternion.identity, this.gameObject.transform);
			effect.transform.position = position;	
			Quaternion rotation = new Quaternion(0f,180f,0.0f,0.0f);
			effect.transform.rotation = rotation;	
			effect.SetActive(true);
			effect.GetComponent<AutoDeactive>().delayTime = delayTime;
			rockHitEffects.Add(effect);
		}
	}	
	
}
