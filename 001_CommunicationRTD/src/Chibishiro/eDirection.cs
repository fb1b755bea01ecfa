namespace Chibishiro
{
	/// <summary>
	/// ちびしろの向き。ChibiAnimator はアニメーションを向きごとに引き、向きが変わるとターンを挟む。
	/// </summary>
	public enum eDirection
	{
		FRONT,		// 正面
		LEFT,		// 左
		RIGHT,		// 右
	}
}
