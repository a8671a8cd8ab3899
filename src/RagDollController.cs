/*
 * Spawns a nation-specific ragdoll, pushes its pelvis with an explosion impulse, and destroys it
 * one physics second after Init.
 */
using game;
using UnityEngine;

public class RagDollController : MonoBehaviour
{
	private Rigidbody _rb;
	private float _initTime;
    private const float LIFE_TIME = 1;

    private void Awake()
    {
        // Runs inside Instantiate, so _rb is set before Spawn calls Init.
        _rb = transform.Find("Bip001/Bip001 Pelvis").gameObject.GetComponent<Rigidbody>();
    }

	private void FixedUpdate()
	{
		// _initTime is zero until Init, so an uninitialised ragdoll is removed once fixedTime
		// passes 1.
		if(Time.fixedTime - _initTime > LIFE_TIME)
		{
		    Destroy(gameObject);
		}
	}

	void OnDisable()
	{
		CancelInvoke ();
	}

	public static void Spawn(GameObject obj, NATION nation, int unitId)
	{
		GameObject ragDoll;
		// Nations other than USA and DEU spawn nothing.
		switch(nation)
		{
		case NATION.USA:
			ragDoll = Instantiate (Res.GetPrefab(Str.US_RagDoll), obj.transform.position, obj.transform.rotation) as GameObject;
			ragDoll.GetComponent<RagDollController> ().Init (unitId);
			break;
		case NATION.DEU:
			ragDoll = Instantiate (Res.GetPrefab(Str.German_RagDoll), obj.transform.position, obj.transform.rotation) as GameObject;
			ragDoll.GetComponent<RagDollController> ().Init (unitId);
			break;
		}
	}

	public void Init(int unitId)
	{
		var force = DiePos.Get(transform.position, unitId);
			// Impulse of 1 from the point DiePos.Get returns, with radius 25 and upward modifier
			// 10.
			_rb.AddExplosionForce(1f, force, 25, 10, ForceMode.Impulse);
		_initTime = Time.fixedTime;
	}
}
