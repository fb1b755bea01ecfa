/*
 * Shows heap usage in megabytes on a UILabel on the same GameObject. The label is only rewritten
 * when the profiler heap size or the GC total changes.
 */
using System;
using UnityEngine;

public class UIMemoryDisplay : MonoBehaviour
{
	private UILabel m_Label;

	private uint m_UsedMemory;

	private long m_ReservedMemory;

	private readonly uint SIZE_MB = 1048576u;

	private readonly uint MEM_LIMIT_2 = 209715200u;

	private void Start()
	{
		this.m_Label = base.gameObject.GetComponent<UILabel>();
		this.UpdateMemory();
		this.UpdateLabel();
	}

	private void Update()
	{
		if (!this.UpdateMemory())
		{
			return;
		}
		this.UpdateLabel();
	}

	private bool UpdateMemory()
	{
		uint usedHeapSize = Profiler.usedHeapSize;
		long totalMemory = GC.GetTotalMemory(false);
		bool flag = usedHeapSize != this.m_UsedMemory || totalMemory != this.m_ReservedMemory;
		if (flag)
		{
			this.m_UsedMemory = usedHeapSize;
			this.m_ReservedMemory = totalMemory;
		}
		return flag;
	}

	private void UpdateLabel()
	{
		if (null == this.m_Label)
		{
			return;
		}
		Color black = new Color(0.5f, 0.9f, 0.8f);
		// The colour turns red once the GC-reported total exceeds 209715200 bytes, which is 200
		// times SIZE_MB.
		if ((long)((ulong)this.MEM_LIMIT_2) < this.m_ReservedMemory)
		{
			black = Color.red;
		}
		else if ((long)((ulong)this.MEM_LIMIT_2) < this.m_ReservedMemory)
		{
			black = Color.yellow;
		}
		this.m_Label.color = black;
		// The figure shown is the profiler heap size, not the GC total that picks the colour.
		// Integer division drops the remainder, so 1.9 MB shows as 1.
		this.m_Label.text = string.Format("Mem: {0} MB", this.m_UsedMemory / this.SIZE_MB);
	}
}
