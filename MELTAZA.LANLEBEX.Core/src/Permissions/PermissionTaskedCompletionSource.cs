using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace MELTAZA.LANLEBEX.Core.Permissions
{
	/// <summary>
	/// A pending permission request: its task completes with the answer, the timer measures how
	/// fast the answer came, and the explanation function, when given, asks the user whether to
	/// open the settings for a permission the system blocks.
	/// </summary>
	public class PermissionTaskedCompletionSource<TResult> : TaskCompletionSource<TResult>
	{
		private readonly Stopwatch stopwatch = new Stopwatch();

		public PermissionTaskedCompletionSource(Func<Task<bool>> showPermissionExplanationFunction)
		{
			ShowPermissionExplanationFunction = showPermissionExplanationFunction;
		}

		/// <summary>
		/// Returns true when the user chose to go to the settings; null when there is none to show.
		/// </summary>
		public Func<Task<bool>> ShowPermissionExplanationFunction { get; }

		public long ElapsedMilliseconds => stopwatch.ElapsedMilliseconds;

		public void StartTimer() => stopwatch.Restart();

		public void StopTimer() => stopwatch.Stop();
	}
}
