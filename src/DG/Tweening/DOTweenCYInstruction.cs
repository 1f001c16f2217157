#if !DOTWEEN_NOUNITYMODULE
#pragma warning disable 1591
namespace DG.Tweening
{
	#region DOTweenCYInstruction

	/// <summary>
	/// Custom yield instructions used when waiting for tween OnComplete/OnRewind/OnKill.
	/// Returns TRUE when the required event has been dispatched
	/// </summary>
	public static class DOTweenCYInstruction
	{
		#region Curious constructions

		/// <summary>WaitForCompletion that works on older Unity versions</summary>
		public class WaitForCompletion : UnityEngine.CustomYieldInstruction
		{
			private readonly Tween t;

			public WaitForCompletion(Tween tween)
			{
				t = tween;
			}

			public override bool keepWaiting
			{
				get { return t.active && !t.IsComplete(); }
			}
		}

		/// <summary>WaitForRewind that works on older Unity versions</summary>
		public class WaitForRewind : UnityEngine.CustomYieldInstruction
		{
			private readonly Tween t;

			public WaitForRewind(Tween tween)
			{
				t = tween;
			}

			public override bool keepWaiting
			{
				get { return t.active && (!t.playedOnce || t.position * (t.CompletedLoops() + 1) > 0); }
			}
		}

		/// <summary>WaitForKill that works on older Unity versions</summary>
		public class WaitForKill : UnityEngine.CustomYieldInstruction
		{
			private readonly Tween t;

			public WaitForKill(Tween tween)
			{
				t = tween;
			}

			public override bool keepWaiting
			{
				get { return t.active; }
			}
		}

		public class WaitForElapsedLoops : UnityEngine.CustomYieldInstruction
		{
			private readonly Tween t;
			private readonly int elapsedLoops;

			public WaitForElapsedLoops(Tween tween, int elapsedLoops)
			{
				t = tween;
				this.elapsedLoops = elapsedLoops;
			}

			public override bool keepWaiting
			{
				get { return t.active && t.CompletedLoops() < elapsedLoops; }
			}
		}
		public class WaitForPosition : UnityEngine.CustomYieldInstruction
		{
			private readonly Tween t;
			private readonly float position;

			public WaitForPosition(Tween tween, float position)
			{
				t = tween;
				this.position = position;
			}

			public override bool keepWaiting
			{
				get { return t.active && t.position * (t.CompletedLoops() + 1) < position; }
			}
		}
		public class WaitForStart : UnityEngine.CustomYieldInstruction
		{
			private readonly Tween t;

			public WaitForStart(Tween tween)
			{
				t = tween;
			}

			public override bool keepWaiting
			{
				get { return t.active && !t.playedOnce; }
			}
		}
		#endregion
	}

	#endregion
}
#endif
