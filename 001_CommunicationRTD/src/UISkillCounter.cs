/*
 * Shows a counter through aligned sprites whose vertical offset selects a digit, either on one
 * sprite or spread over an array of digit sprites. Init sets the mode, activates the object, plays
 * the intro clip and hides the unused mode's sprites. SetCounterNum stores the value and writes
 * the offsets. CountUp, CountDown and ChangeCounterMode all go through SetCounterNum using the
 * stored value.
 */
using UnityEngine;

public class UISkillCounter : MonoBehaviour
{
	public enum CounterMode
	{
		SINGLE_COUNTER,
		DOUBLE_COUNTER,
	}

	public UIAlignedSprite SingleCounter;
	public UIAlignedSprite[] DoubleCounter;

	private CounterMode m_Mode;
	private int m_CounterNum;

	public void Init(CounterMode mode, int num)
	{
		m_Mode = mode;

		// Activating the whole hierarchy turns on both modes' sprites; the ones for the unused
		// mode are switched off below.
		gameObject.SetActiveRecursively(true);
		animation.Play("countdown_in");

		if(m_Mode == CounterMode.SINGLE_COUNTER)
		{
			for(int i = 0; i < DoubleCounter.Length; ++i)
			{
				DoubleCounter[i].gameObject.SetActiveRecursively(false);
			}
		}
		else if(m_Mode == CounterMode.DOUBLE_COUNTER)
		{
			SingleCounter.gameObject.SetActiveRecursively(false);
		}

		SetCounterNum(num, false);
	}

	public void PlayLoopAnime()
	{
		animation.Stop();
		animation.Play("countdown_loop");
	}

	public void SetCounterNum(int num, bool effect)
	{
		m_CounterNum = num;

		if(m_Mode == CounterMode.SINGLE_COUNTER)
		{
			Vector2 offset = new Vector2(0.0f, 0.0f);
			// The offset is 10 minus the last digit, so 7 gives 3 and 0 gives 10. Only the last
			// digit is used, so 27 shows the same as 7. A negative value such as -3 yields 13.
			offset.y = 10 - (num % 10);
			SingleCounter.Offset = offset;

			if(true == effect)
			{
				SingleCounter.animation.Play("countdown_number");
			}
		}
		else if(m_Mode == CounterMode.DOUBLE_COUNTER)
		{
			// Element 0 takes the ones digit, element 1 the tens, and so on. For example, 42 with
			// two sprites gives offsets 8 and then 6. Digits beyond the array length are dropped.
			for(int i = 0; i < DoubleCounter.Length; ++i)
			{
				Vector2 offset = new Vector2(0.0f, 0.0f);
				offset.y = 10 - (num % 10);
				DoubleCounter[i].Offset = offset;
				num /= 10;

				if(true == effect)
				{
					DoubleCounter[i].animation.Play("countdown_number");
				}
			}
		}
	}

	public void ChangeCounterMode(CounterMode mode)
	{
		// If the mode is unchanged, nothing happens and the offsets stay as they are.
		if(mode == m_Mode) return;
		m_Mode = mode;

		if(mode == CounterMode.SINGLE_COUNTER)
		{
			for(int i = 0; i < DoubleCounter.Length; ++i)
			{
				DoubleCounter[i].gameObject.SetActiveRecursively(false);
			}
			SingleCounter.gameObject.SetActiveRecursively(true);
		}
		else if(mode == CounterMode.DOUBLE_COUNTER)
		{
			SingleCounter.gameObject.SetActiveRecursively(false);
			for(int i = 0; i < DoubleCounter.Length; ++i)
			{
				DoubleCounter[i].gameObject.SetActiveRecursively(true);
			}
		}

		// Redraws the stored value on the sprites of the newly active mode.
		SetCounterNum(m_CounterNum, false);
	}

	public void CountUp(bool effect)
	{
		m_CounterNum++;
		SetCounterNum(m_CounterNum, effect);
	}

	public void CountDown(bool effect)
	{
		m_CounterNum--;
		SetCounterNum(m_CounterNum, effect);
	}

	public void Exit()
	{
		animation.Play("countdown_out");
	}
}
