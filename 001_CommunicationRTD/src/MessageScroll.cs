/*
 * Scrolls a label's transform using a per-frame state machine. Update runs whatever ExecAction
 * holds, and each state swaps ExecAction for the next one in a loop: fast slide-in, one-second
 * pause, slow crawl, then reset. Awake sets a no-op, so nothing moves until InitScroll is called.
 */
using System;
using UnityEngine;

public class MessageScroll : MonoBehaviour {
	public UILabel Message;
	private Transform mTransform;
	public Action ExecAction = () => { return; };
	private int MessageCount;
	private int MessageScrollTime = 3 * 8;

	void Awake()
	{
		ExecAction = () => { return; };
		mTransform = transform;
	}
	void Update()
	{
		if(ExecAction != null)
		{
			ExecAction();
		}
	}
	public void InitScroll()
	{
		MessageCount = Message.text.Length;
		// The crawl lasts 24 frames per character, so a 10-character message crawls for 240 frames
		// and moves 240 units left.
		MessageScrollTime = 3 * 8 * MessageCount;
		mTransform.localPosition = new Vector3(640, mTransform.localPosition.y, mTransform.localPosition.z);
		ExecAction = PlayStartScroll;
	}
	public void PlayStartScroll()
	{
		Vector3 cpos = mTransform.localPosition;
		// Starting from x = 640 and moving 24 per frame, x reaches 16 after 26 steps, which is
		// below 20, so the label snaps to 0.
		if(cpos.x >= 20)
		{
			mTransform.localPosition = new Vector3(mTransform.localPosition.x - 3 * 8, mTransform.localPosition.y, mTransform.localPosition.z);
		}
		else
		{
			mTransform.localPosition = new Vector3(0, mTransform.localPosition.y, mTransform.localPosition.z);
			float shiftTime = 1;
			ExecAction = () => {
				shiftTime -= Time.deltaTime;
				if(shiftTime <= 0)
				{
					ExecAction = PlaySlowScroll;
				}
			};
		}
	}
	public void PlaySlowScroll()
	{
		mTransform.localPosition = new Vector3(mTransform.localPosition.x - 1, mTransform.localPosition.y, mTransform.localPosition.z);
		
		MessageScrollTime--;
		if(MessageScrollTime <= 0)
		{
			ExecAction = InitScroll;
		}
	}
	
	public void StopScroll()
	{
		
	}
}
