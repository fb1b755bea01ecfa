/*
 * Singleton subclass whose Awake destroys its own GameObject without calling base Awake.
 */
using UnityEngine;

public class MATManager_RTD : Singleton<MATManager_RTD>
{
	protected override void Awake()
    {
        //削除
        Destroy(this.gameObject);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }
}
